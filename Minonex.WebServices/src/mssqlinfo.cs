using System;
using Minonex.Lib;
using Minonex.Lib.WVH;

namespace Minonex.WebServices
{
    //*******************************************************************
    //FILE               : mssqlinfo.cs
    //DESCRIPTION        : Provides a class for getting Ms Sql component info.
    //*******************************************************************
    /// <summary>
    /// mssqlinfo class defines the properties relevant to a Ms Sql component.
    /// </summary>
    public class mssqlinfo : SvcCompInfo
    {
        #region Public Data Definitions
        /// <summary>
        /// Maximum number of Ms Sql databases allowed
        /// </summary>
        public int TotalDatabaseCount;
        /// <summary>Number of Ms Sql databases in use</summary>
        public int CurrentDatabaseCount;
        /// <summary>Current total size of all Ms Sql databases</summary>
        public int CurrentDatabaseSize;
        /// <summary>Size limit for all Ms Sql databases</summary>
        public int TotalDatabaseSize;
        /// <summary>List of Ms Sql databases</summary>
        public string DatabaseList;
        /// <summary>Database management tools</summary>
        public string DatabaseTools;
        /// <summary>Enables the Database Management.</summary>
        public bool EnableDBMgmt;
        #endregion
        #region Svc Component Attribute Set Routine
        /// <summary>
        /// This method maps the properties to the fields in the EDictionary.
        /// </summary>
        protected internal override void SetConfig(EDictionary config)
        {
            // Each count or size goes through ToString and Int32.Parse, so a boxed number or
            // numeric string is accepted, non-numeric text throws, and out-of-range values
            // overflow.
            if (config["TotalDatabaseCount"] != null)
                this.TotalDatabaseCount = Int32.Parse(config["TotalDatabaseCount"].ToString());

            if (config["CurrentDatabaseCount"] != null)
                this.CurrentDatabaseCount = Int32.Parse(config["CurrentDatabaseCount"].ToString());

            // Size values are copied as given; the unit comes from the supplier, and nothing
            // checks that current ≤ total.
            if (config["CurrentDatabaseSize"] != null)
                this.CurrentDatabaseSize = Int32.Parse(config["CurrentDatabaseSize"].ToString());

            if (config["TotalDatabaseSize"] != null)
                this.TotalDatabaseSize = Int32.Parse(config["TotalDatabaseSize"].ToString());

            // Text keys must hold real strings; the cast does not convert other types.
            if (config["DatabaseList"] != null)
                this.DatabaseList = (string)config["DatabaseList"];

            if (config["DatabaseTools"] != null)
                this.DatabaseTools = (string)config["DatabaseTools"];

            // EnableDBMgmt must be a boxed bool; any other type throws, and fields set earlier in
            // this method keep their new values.
            if (config["EnableDBMgmt"] != null)
                this.EnableDBMgmt = (bool)config["EnableDBMgmt"];
        }
        #endregion
    }
}
