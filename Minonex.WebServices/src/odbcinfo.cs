using System;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.Services.ODBC;


namespace Minonex.WebServices
{
    //*******************************************************************
    //FILE               : odbcinfo.cs
    //DESCRIPTION        : Provides a class for getting odbc component info.
    //*******************************************************************

    /// <summary>
    /// odbcinfo class defines the properties relevant to an odbc component.
    /// </summary>
    public class odbcinfo : SvcCompInfo
    {
        #region Public Data Definitions

        /// <summary>CurrentMyODBCDSNCount</summary>
        public int CurrentMyODBCDSNCount;

        ///<summary>CurrentAccessDSNCount</summary>
        public int CurrentAccessDSNCount;
        /// <summary>TotalSQLDSNCount</summary>
        public int TotalSQLDSNCount;
        /// <summary>CurrentSQLDSNCount</summary>
        public int CurrentSQLDSNCount;
        /// <summary>DSNList</summary>
        public string DSNList;
        /// <summary>TotalAccessDSNCount</summary>
        public int TotalAccessDSNCount;
        /// <summary>TotalMyODBCDSNCount</summary>
        public int TotalMyODBCDSNCount;

        #endregion

        #region Svc Component Attribute Set Routine
        /// <summary>
        /// This method maps the properties to the fields in the EDictionary.
        /// </summary>
        protected internal override void SetConfig(EDictionary config)
        {
            // Each current/total pair is read separately and nothing checks current ≤ total, so
            // either can be supplied alone. The totals are read as the ODBC back end reads them
            // (odbcVSCConfig), so a total the config lacks is its [Default].
            odbcVSCConfig typed = (odbcVSCConfig)config.GetMapper(typeof(odbcVSCConfig));
            if (config["CurrentMyODBCDSNCount"] != null)
                this.CurrentMyODBCDSNCount = Int32.Parse(config["CurrentMyODBCDSNCount"].ToString());

            if (config["CurrentAccessDSNCount"] != null)
                this.CurrentAccessDSNCount = Int32.Parse(config["CurrentAccessDSNCount"].ToString());

            // The current counts go through ToString and Int32.Parse, so strings of digits are
            // accepted too; other text throws FormatException.
            this.TotalSQLDSNCount = typed.TotalSQLDSNCount;

            if (config["CurrentSQLDSNCount"] != null)
                this.CurrentSQLDSNCount = Int32.Parse(config["CurrentSQLDSNCount"].ToString());

            // DSNList is a single string and is stored without splitting.
            if (config["DSNList"] != null)
                this.DSNList = (string)config["DSNList"];

            this.TotalAccessDSNCount = typed.TotalAccessDSNCount;

            this.TotalMyODBCDSNCount = typed.TotalMyODBCDSNCount;
        }
        #endregion
    }
}
