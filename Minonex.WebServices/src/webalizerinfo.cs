using System;
using Minonex.Lib;
using Minonex.Lib.WVH;

namespace Minonex.WebServices
{
	//*******************************************************************
	//FILE               : webalizerinfo.cs
	//DESCRIPTION        : Provides a class for getting Webalizer component info.
	//*******************************************************************
	/// <summary>
	/// webalizerinfo class defines the properties relevant to a Webalizer component.
	/// </summary>	
	public class webalizerinfo : SvcCompInfo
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
