using System;
using System.Reflection;
using Minonex.Lib.WVH;

namespace Minonex.WVH
{
	/// <summary>
	/// Base of the row classes. The EXMLNode form holds one &lt;property name="Field"&gt;value&lt;/property&gt;
	/// element a public field; names no field holds are passed over.
	/// </summary>
	[Serializable]
	public class Data
	{
		public Data() {}

		public Data(EXMLNode node)
		{
			foreach (EXMLNode prop in (EXMLNode[])node.GetElements("property"))
			{
				FieldInfo f = GetType().GetField(prop.GetAttribute("name"));
				if (f != null && prop.Text != null)
					f.SetValue(this, f.FieldType == typeof(string) ? prop.Text : Convert.ChangeType(prop.Text, f.FieldType));
			}
		}
	}

	[Serializable]
	public class OUData : Data
	{
		public const string TABLE_NAME = "OU";
		public const string PRIMARY_KEY = "OUID";
		public OUKey OUID;
		public OUKey ParentOUID;
		public string Name;
		public string ShortName;
		public string DisplayName;
		public string Type;
		public int RoleID;
		public string ContactName;
		public string ContactEmail;
		public string ContactPhone;
		public bool AdministrativeAccess;
		public bool IsSuspended;
		public bool EnableServices;
		public bool EnableDNSAccess;
		public OUData() {}
		public OUData(EXMLNode node) : base(node) {}
	}

	[Serializable]
	public class SiteData : OUData
	{
		public string AdminUserName;
		public int SuspendCount;
		public byte[] ObjectTimestamp;
		public SiteData() {}
		public SiteData(EXMLNode node) : base(node) {}
	}

	[Serializable]
	public class ResellerData : OUData
	{
		public bool EnableSubResellers;
		public ResellerData() {}
		public ResellerData(EXMLNode node) : base(node) {}
	}

	/// <summary>The values of UserData.Role.</summary>
	public class UserRole
	{
		public const int Customer = 0;
	}

	[Serializable]
	public class UserData : Data
	{
		public const string TABLE_NAME = "User";
		public const string PRIMARY_KEY = "UserID";
		public UserKey UserID;
		public OUKey OUID;
		public string UserName;
		public string Password;
		public string EPassword;
		public string Email;
		public string FullName;
		public string FirstName;
		public string MiddleName;
		public string LastName;
		public string Description;
		public bool Enabled;
		public bool IsAdmin;
		public bool IsPersistent;
		public int Role;
		public string Company;
		public string Department;
		public string Office;
		public string Phone;
		public string Street;
		public string POBox;
		public string City;
		public string State;
		public string Zip;
		public string Country;
		public string UserDetails;
		public string distinguishedName;
		public string sAMAccountName;
		public string ADPath;
		public UserData() {}
		public UserData(EXMLNode node) : base(node) {}
	}

	[Serializable]
	public class PlanDefData : Data
	{
		public const string TABLE_NAME = "PlanDef";
		public const string PRIMARY_KEY = "PlanDefID";
		public PlanDefKey PlanDefID;
		public OUKey OUID;
		public string Name;
		public string Type;
		public string Description;
	}

	[Serializable]
	public class DatabaseToolsData : Data
	{
		public Key ID;
		public string ToolName;
		public string ToolType;
		public string Target;
		public string Helptarget;
		public int SystemGenerated;
	}

	/// <summary>Who is signed in: filled by VerifyLogin.</summary>
	[Serializable]
	public class LoginInfo
	{
		public string user;
		public string password;
		public LoginRole role;
		public SecondaryLoginRole secrole;
		public string domain;
		public int OUID;
	}

	public class AuthInfoHeader : System.Web.Services.Protocols.SoapHeader
	{
		public string username;
		public string password;
		public string childName;
	}
}
