using System;
using Minonex.Lib;
using Minonex.Lib.WVH;

namespace Minonex.WebServices
{
//*******************************************************************
//FILE               : urchininfo.cs
//DESCRIPTION        : Provides a class for getting Urchin component info.
//*******************************************************************
	/// <summary>
	/// urchininfo class defines the properties relevant to a Urchin component.
	/// </summary>	
	public class urchininfo : SvcCompInfo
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
