using System;
using Minonex.Lib;
using Minonex.Lib.WVH;

namespace Minonex.WebServices
{
	/// <summary>
	/// powertoolsinfo class defines the properties relevant to a powertools component.
	/// </summary>	
	public class powertoolsinfo : SvcCompInfo
	{
		#region Public Data Definitions

		/// <summary>List of powertools the user entitled.</summary>
			public int[] PowerToolList;
		#endregion

		#region Svc Component Attribute Set Routine		
		/// <summary>
		/// This method maps the properties to the fields in the EDictionary.
		/// </summary>	
		protected internal override void SetConfig(EDictionary config)
		{	
						
            // The cast needs an actual int[]; an ArrayList or object[] throws
            // InvalidCastException, and the array is stored by reference, not copied.
            if (config["PowerToolList"] != null)
				this.PowerToolList  =(int[]) config["PowerToolList"];
			
		}	
		#endregion	
	}
}
