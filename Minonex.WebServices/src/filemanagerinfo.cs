using System;
using Minonex.Lib;
using Minonex.Lib.WVH;

namespace Minonex.WebServices
{
    //*******************************************************************
    //FILE               : filemanagerinfo.cs
    //DESCRIPTION        : Provides a class for getting File Manager component info.
    //*******************************************************************
    /// <summary>
    /// filemanagerinfo class defines the properties relevant to a File Manager component.
    /// </summary>
    public class filemanagerinfo : SvcCompInfo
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
