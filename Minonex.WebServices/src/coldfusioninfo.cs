using System;
using Minonex.Lib;
using Minonex.Lib.WVH;

namespace Minonex.WebServices
{
//*******************************************************************
//FILE               : coldfusioninfo.cs
//DESCRIPTION        : Provides a class for getting ColdFusion component info.
//*******************************************************************
	/// <summary>
	/// coldfusioninfo class defines the properties relevant to a ColdFusion component.
	/// </summary>	
	public class coldfusioninfo : SvcCompInfo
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
