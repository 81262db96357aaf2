/*
 * Defines serializable records for web-site settings and converts them between delimited strings,
 * Hashtables and objects. HostHeaderInfo, MimeTypeInfo and CustomErrorInfo each parse a delimited
 * string in a constructor and build one again in ToString. SubDomainInfo, HostHeaderInfo,
 * MimeTypeInfo and VirtualDirectoryInfo copy their fields into a new Hashtable keyed by field
 * name. Parsing expects the string to already hold enough fields. Missing parts raise
 * IndexOutOfRangeException, except the CustomErrorInfo description, which falls back to empty.
 */
using System;
using System.Collections;

namespace Minonex.Services.w3svc
{
	/// <summary>
	/// Represents SubDomainInfo data
	/// </summary>
	[Serializable]
	public class SubDomainInfo
	{
		public string MetaIndex;
		public string Name;
		public string HomeDir;
		
		/// <summary>
		/// Copies only Name and HomeDir, so MetaIndex is not in the table.
		/// </summary>
		public Hashtable ToHashtable()
		{
			Hashtable ht= new Hashtable();
			
			ht.Add("Name", Name);
			ht.Add("HomeDir", HomeDir);

			return ht;	
		}
		
	}
	
	[Serializable]
	public class HostHeaderInfo
	{
		public string  Name;
		public string Port;
		public string IP;
		
		public HostHeaderInfo(){}
		
		public HostHeaderInfo (string hhstr)
		{
			string h_str = hhstr;
			char[] sepr = { ':'};
			// The limit of 3 keeps any colons after the second one inside Name: "ip:80:a:b" gives
			// IP "ip", Port "80" and Name "a:b". A string with fewer than two colons has too few
			// parts, and the index reads below throw IndexOutOfRangeException.
			string[] sub_strs = h_str.Split(sepr, 3);            
			
			IP=sub_strs[0];
			Port=sub_strs[1];
			Name=sub_strs[2];
		}
		
		public override string ToString()
		{
			
			// Writes IP:Port:Name, the order the string constructor reads, so parsing this result
			// gives back the same three fields.
			return string.Format("{0}:{1}:{2}",IP, Port, Name);			
		}
		
		/// <summary>
		/// Reads the same keys that ToHashtable writes. A missing key yields null, and the ToString
		/// call on it throws NullReferenceException.
		/// </summary>
		public HostHeaderInfo(System.Collections.Hashtable ht)
		{
			IP=ht["IP"].ToString();
			Port=ht["Port"].ToString();
			Name=ht["Name"].ToString();
		}
		
		public Hashtable ToHashtable()
		{
			Hashtable ht= new Hashtable();
			
			ht.Add("Name", Name);
			ht.Add("Port", Port);
			ht.Add("IP", IP);

			return ht;	
		}
	}
	
	[Serializable]
	public class MimeTypeInfo
	{
		public string Extension;
		public string Mimetype;

		public MimeTypeInfo(){}
		
		public MimeTypeInfo (string mtstr)
		{
			string m_str = mtstr;
			char[] sepr ={ ','};
			// The limit of 2 keeps later commas inside Mimetype: ".htm,text/html" gives Extension
			// ".htm" and Mimetype "text/html". A string with no comma throws on sub_strs[1].
			string[] sub_strs = m_str.Split(sepr, 2);            
			
			Extension=sub_strs[0];
			Mimetype=sub_strs[1];
		}

		public override string ToString()
		{
			
			return string.Format("{0},{1}",Extension, Mimetype);			
		}

		public Hashtable ToHashtable()
		{
			Hashtable ht= new Hashtable();
			
			ht.Add("Extension", Extension);
			ht.Add("Mimetype", Mimetype);

			return ht;	
		}
	}
	




	
	[Serializable]
	public enum ErrorMessageType { Default, FILE, URL};

	[Serializable]
	public class ErrorClass
	{
		public string ErrorCode;
		public string Message;
		public int MessageType;
		
	}

	[Serializable]
	public class ParkedDomainInfo
	{
		public string name;
		public string target;
		/// <summary>
		/// Only the three-argument constructor sets this, so it otherwise stays 0. ToString leaves
		/// it out.
		/// </summary>
		public int targetIndex;

		public ParkedDomainInfo() {}
		public ParkedDomainInfo(string name, string target)
		{
			this.name = name;
			this.target = target;
		}
		public ParkedDomainInfo(string name, string target, int index)
		{
			this.name = name;
			this.target = target;
			this.targetIndex = index;
		}
		public override string ToString()
		{
			return name + ":" + target;
		}
	}
	
		
	[Serializable]
	public class CustomErrorInfo
	{
		public string m_ErrorCode;
		public ErrorMessageType m_MessageType;
		public string m_Path;
		public string m_Description;
        /// <summary>
        /// Starts as an empty string. Neither the parsing constructor nor ToString reads or sets
        /// it.
        /// </summary>
        public string Location = "";


		public CustomErrorInfo(){}
		
		public CustomErrorInfo(string errorstr)
		{
			string errstr = errorstr;

			char[] sepr ={ ','};
			// Splits on every comma with no limit, so the fields are positional: code, subcode,
			// type, path, then an optional description.
			string[] substrs = errstr.Split(sepr);

			// A subcode of "*" is dropped and only the main code is kept. Any other subcode is
			// rejoined, so "500,13" stays one string, which is the shape ToString splits again.
			if (substrs[1] == "*")
			{
				m_ErrorCode = substrs[0];
			}
			else 
			{
					m_ErrorCode = substrs[0]+","+ substrs[1];
				}
			

			// Matching ignores case. An unknown type matches no case and leaves m_MessageType at
			// its field default, ErrorMessageType.Default.
			switch (substrs[2].ToUpper())
			{
				case "FILE":
					this.m_MessageType = ErrorMessageType.FILE;
					break;
				case "URL":
					this.m_MessageType = ErrorMessageType.URL;
					break;
				case "DEFAULT":
					this.m_MessageType = ErrorMessageType.Default;
					break;

			}

			m_Path = substrs[3];
			// With only four fields there is no description. The out-of-range read is caught, the
			// description is set to empty, and the raw string is logged.
			try
			{
				m_Description = substrs[4];
			}
			catch 
			{
				m_Description = "";
				Minonex.Lib.Backend.ActionLog.Info("EXCEPTION: "+errorstr);
			}

		
		}
		
		public override string ToString ()
		{
			
			string m_strErrorType;
			string m_strErrorCode;
			// Splits m_ErrorCode on ','. A single part is written back with ",*" as the subcode.
			string[] substrs = m_ErrorCode.Split(',');
			
			// For example, "404" becomes "404,*" and "500,13" is written unchanged, mirroring the
			// parsing constructor.
			if (substrs.Length == 1)
			{
				m_strErrorCode = substrs[0]+",*";
			}
			else 
			{
				m_strErrorCode = substrs[0]+","+ substrs[1];
			}

			
			switch (this.m_MessageType)
			{
				case ErrorMessageType.FILE:
					m_strErrorType = "FILE";
					break;
				case ErrorMessageType.URL:
					m_strErrorType = "URL";
					break;
				case ErrorMessageType.Default:
					m_strErrorType = "DEFAULT";
					break;


                // Reached only when m_MessageType holds a value other than the three named
                // members, such as an integer cast into the enum.
                default:
					throw new Exception ("Invalid custom error data structure");
			}

			// The description is not written, so parsing this output gives four fields, an empty
			// description and a log entry.
			return m_strErrorCode +","+m_strErrorType +","+m_Path;
		}
		
	}


	
	public class VirtualDirectoryInfo
	{
		public string Name;
		public string HomeDir;
		public string ParentPath;

		public Hashtable ToHashtable()
		{
			Hashtable ht= new Hashtable();
			
			ht.Add("Name", Name);
			ht.Add("HomeDir", HomeDir);
			ht.Add("ParentPath", ParentPath);

			return ht;	
		}
	}


}
