using System;
using Minonex.Lib;
using Minonex.Lib.WVH;

namespace Minonex.WebServices
{
	//*******************************************************************
	//FILE               : perlinfo.cs
	//DESCRIPTION        : Provides a class for getting Perl component info.
	//*******************************************************************
	/// <summary>
	/// perlinfo class defines the properties relevant to a Perl component.
	/// </summary>	
	public class perlinfo : SvcCompInfo
	{
		#region Svc Component Attribute Set Routine		
		/// <summary>
		/// This method maps the properties to the fields in the EDictionary.
		/// </summary>	
		protected internal override void SetConfig(EDictionary config)
		{	

		}	
		#endregion	
	}
}
