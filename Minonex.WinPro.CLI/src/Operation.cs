/*
 * Drives one command-line run. It parses switches into the object type, XML source and
 * credentials, parses the XML into a node tree, then performs the operation. Credentials and quiet
 * mode are static, so the object handlers and LocalLog can read them without a reference to the
 * Operation. ObjectInstance maps the chosen ObjectType to a class of the same name in this
 * namespace by reflection. GetPropertyValue is the shared way handlers read named property
 * elements from the tree.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Remoting;
using Minonex.Lib.WVH;
using System.IO;


namespace Minonex.WinPro.CLI
{
	public class Operation
	{
		// Member vars
		private static string m_username;
		private static string m_userpass;
		private static bool m_quietmode;

		private ObjectType m_objecttype;
		private string m_xmlfile;
		private bool m_isxmlfile;
		private Minonex.Lib.WVH.EXMLNode  root;

		public static string UserName
		{
			get{ return m_username;}
		    set{m_username = value;}
		}

		public static string UserPass
		{
			get{ return m_userpass;}
			set{m_userpass = value;}
		}

		protected ObjectType CurrentObjectType
		{
			get{ return m_objecttype;}
			set{ m_objecttype = value;}
		}
		protected bool XMLInFile
		{
			get{return m_isxmlfile;}
			set{m_isxmlfile = value;}
		}
		protected string XMLFileName
		{
			get{return m_xmlfile;}
			set{m_xmlfile = value;}
		}
		
		public static bool QuietMode
		{
			get{return m_quietmode;}
			set{m_quietmode = value;}
		}

		protected Minonex.Lib.WVH.EXMLNode XMLData
		{
			get{return root;}
			set{root = value;}
		}
		/// <summary>
		/// Builds a new instance on every read. It prefixes the enum member's name with this
		/// namespace and loads that type from the executing assembly. Each enum name must therefore
		/// match a class implementing IObjectOperations, e.g. DatabaseToolObject.
		/// </summary>
		protected IObjectOperations ObjectInstance
		{
			get
			{
				string objecttype;
				ObjectHandle objecthandle;
				objecttype = CurrentObjectType.ToString();
				string appName = Assembly.GetExecutingAssembly().ToString();
				objecttype = "Minonex.WinPro.CLI." + objecttype;
				objecthandle = Activator.CreateInstance(appName, objecttype);
				return ((IObjectOperations)objecthandle.Unwrap());
			}
		}

		public Operation()
		{
			QuietMode = false;
		}

		/// <summary>
		/// The order matters: arguments must be parsed before ParseXML reads XMLFileName. Errors
		/// from parsing or performing are logged and rethrown, so the caller still sees them.
		/// </summary>
		public virtual void PerformOperation(string[] args)
		{
			ParseCommandline(args);
			try
			{
				ParseXML();
			}
			catch (Exception e)
			{
				LocalLog.Log(String.Format("An error was encountered while parsing the xml. Error : {0}", e.Message));
				throw;
			}

			try
			{
				// The engine's timeout is set to -1 before any handler runs.
				Minonex.Client.Backend.ProvEngine.Timeout = -1;
				PerformOperationOnObject();
			}
			catch(MissingPropertyException)
			{
				LocalLog.Log(String.Format("An error was encountered while reading property "));
				throw;
			}
			catch(Exception e)
			{
				string errmessage = e.StackTrace.ToString() + " Message: " + e.Message.ToString();
				LocalLog.Log(String.Format("An error was encountered while performing the operation. Error : {0}",errmessage));
				throw;
			}
		}	
		
		/// <summary>
		/// Scans the node's property elements and returns the text of the first one whose name
		/// attribute equals propertyname. Returns null when none matches, which callers receive as
		/// the property's value.
		/// </summary>
		public static string GetPropertyValue(EXMLNode node, string propertyname)
		{
			Minonex.Lib.WVH.EXMLNode []nodearr = (EXMLNode []) node.GetElements("property");
			foreach (Minonex.Lib.WVH.EXMLNode iterator in nodearr)
			{
				if(iterator.GetAttribute("name").Equals(propertyname))
				{
					return iterator.Text;
				}
			}
			return null;
		}		        
		/// <summary>
		/// A small state machine. An operationFlag of -1 means the next argument must be a switch.
		/// The switches -t, -f, -s, -u and -p set a flag so the following argument is consumed as
		/// their value, and then the flag resets. The -q switch takes no value. For example, "-t
		/// dbtool -f req.xml -u admin -p pw" sets type, file, user and password in four pairs.
		/// </summary>
		protected virtual void ParseCommandline(string[] args)
		{				
			int	  operationFlag = -1;
			int	  objectType = -1;		    
			for(int i=0; i<args.Length; i++)
			{
				if (operationFlag == -1)
				{
					switch (args[i].ToLower())
					{
						case "-t" :		
							operationFlag = 1;
							break;
						case "-f" :		
							XMLInFile = true;
							operationFlag = 2;
							break;
						case "-s" :		
							XMLInFile = false;
							operationFlag = 3;
							break;
						case "-u":		
							operationFlag = 4;
							break;
						case "-p":		
							operationFlag = 5;
							break;
						case "-q":		
							QuietMode = true;
							break;
						default :
							throw new UsageException();
					}				
				}
				else
				{
					switch(operationFlag)
					{
						case 1: // type of object
						{
							switch (args[i].ToLower())
							{
								case "org":
									CurrentObjectType = ObjectType.OrganizationObject;
									break;							
								case "reseller":
									CurrentObjectType = ObjectType.ResObject;
									break;
								case "user":
									CurrentObjectType = ObjectType.UserObject;
									break;
								case "template":
									CurrentObjectType = ObjectType.TemplateObject;
									break;
								case "usertemplate":
									CurrentObjectType = ObjectType.UserTemplateObject;
									break;
								case "updatelicense":
									CurrentObjectType = ObjectType.LicenseObject;
									break;
								case "mssqldb":
									CurrentObjectType = ObjectType.MSSQLDatabase;
									break;
								case "setconfig":
									CurrentObjectType = ObjectType.SetconfigObject;
									break;
								case "dbtool":
									CurrentObjectType = ObjectType.DatabaseToolObject;
									break;
								case "suspendorg":
									CurrentObjectType = ObjectType.SuspendOrgObject;
									break;
								case "suspendreseller":
									CurrentObjectType = ObjectType.SuspendResObject;
									break;
								default :
									throw new UsageException();
							}
							break;
						}
						case 2: // xml file
						{
							objectType = -1;
							// The file name is lower-cased and must contain "xml" somewhere, not
							// necessarily as the extension: "a.xml" and "xmldata.txt" both pass.
							XMLFileName = args[i].ToLower();
							objectType = XMLFileName.LastIndexOf("xml");
							if(objectType == -1)
							{
								throw new UsageException();
							}
							break;
						}
						case 3:
						{
							string path;
							// Inline XML given with -s is written to a new temporary file, so
							// ParseXML reads it the same way as a file given with -f.
							path = System.IO.Path.GetTempFileName();
							StreamWriter sw = new StreamWriter(path);
							sw.Write(args[i]);
							sw.Close();
							XMLFileName = path;
							break;
						}
						case 4:	// username
						{
							UserName = args[i];
							break;
						}
						case 5: // userpass
						{
							UserPass = args[i];
							break;
						}
					}
					operationFlag = -1;
				}
			}
			
			// Rejects the run unless a type other than Invalid, an XML source and both credentials
			// were given. A trailing switch with no value is caught here only if it leaves one of
			// these unset.
			if ((CurrentObjectType == ObjectType.Invalid) || (XMLFileName == null) || (UserName == null) || (UserPass == null))
				throw new UsageException();
		}

		protected virtual void ParseXML()
		{		
			root = Minonex.Lib.WVH.EXMLParser.EXMLParse(XMLFileName);
		}	

		protected virtual void PerformOperationOnObject()
		{

		}
		/// <summary>
		/// Prints each entry as Key[Value], in the table's enumeration order.
		/// </summary>
		public static void writeOutPut(Hashtable ht)
		{
			IDictionaryEnumerator myEnumerator = ht.GetEnumerator();
			while ( myEnumerator.MoveNext() )
				Console.WriteLine(myEnumerator.Key + "[" + myEnumerator.Value + "]" );
		}
	}
}
