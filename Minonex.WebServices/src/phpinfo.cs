using System;
using Minonex.Lib;
using Minonex.Lib.WVH;

namespace Minonex.WebServices
{
//*******************************************************************
//FILE               : phpinfo.cs
//DESCRIPTION        : Provides a class for getting Php component info.
//*******************************************************************
	/// <summary>
	/// phpinfo class defines the properties relevant to a Php component.
	/// </summary>	
	public class phpinfo : SvcCompInfo
	{
		#region Public Data Definitions

		/// <summary>Id of the PHP version being used.</summary>
			public int PhpType;
		#endregion

		#region Svc Component Attribute Set Routine		
		/// <summary>
		/// This method maps the properties to the fields in the EDictionary.
		/// </summary>	
		protected internal override void SetConfig(EDictionary config)
		{	
			// The value may be a boxed number or numeric text; non-numeric text throws
			// FormatException, and a missing key leaves the field at 0.
			if (config["PhpType"] != null)
				this.PhpType  =Int32.Parse(config["PhpType"].ToString());

		}	
		#endregion	
	}
}
