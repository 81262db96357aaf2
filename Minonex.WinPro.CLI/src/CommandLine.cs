using System;

namespace Minonex.WinPro.CLI
{
	/// <summary>The object types -t names; each is also the class that handles it (Operation.ObjectInstance).</summary>
	public enum ObjectType
	{
		Invalid = 0,
		OrganizationObject,
		ResObject,
		UserObject,
		TemplateObject,
		UserTemplateObject,
		LicenseObject,
		MSSQLDatabase,
		SetconfigObject,
		DatabaseToolObject,
		SuspendOrgObject,
		SuspendResObject
	}

	/// <summary>What an object handler does with the properties document.</summary>
	public interface IObjectOperations
	{
		void Provision(Minonex.Lib.WVH.EXMLNode root);
		void Destroy(Minonex.Lib.WVH.EXMLNode root);
		void UpdateItems(Minonex.Lib.WVH.EXMLNode root);
		void GetInfo(Minonex.Lib.WVH.EXMLNode root);
		void Export(Minonex.Lib.WVH.EXMLNode root);
		void Import(Minonex.Lib.WVH.EXMLNode root);
	}

	/// <summary>The usage texts of the command-line programs, after the switches Operation.ParseCommandline reads.</summary>
	public class Usage
	{
		const string Switches = " -f <properties.xml> | -s \"<xml>\"  -u <username> -p <password> [-q]";

		public static string OperationSetConfigUsage()
		{
			return "Usage: setconfig -t setconfig" + Switches;
		}

		public static string OperationLicenseUpdate()
		{
			return "Usage: updatelicense -t updatelicense" + Switches;
		}

		public static string OperationSuspendObjUsage()
		{
			return "Usage: suspendobj -t suspendorg|suspendreseller" + Switches;
		}
	}
}
