using Minonex.Lib;
using Minonex.Lib.WVH;

namespace Minonex.WebServices
{
    //*******************************************************************
    //FILE               : mysqlinfo.cs
    //DESCRIPTION        : Provides a class for getting MySql component info.
    //*******************************************************************
    /// <summary>
    /// mysqlinfo class defines the properties relevant to a MySql component.
    /// </summary>
    public class mysqlinfo : SvcCompInfo
    {
        #region Public Data Definitions
        /// <summary>
        /// Maximum number of MySql databases allowed
        /// </summary>
        public int TotalDatabaseCount;
        /// <summary>List of MySql databases</summary>
        public string DatabaseList;
        /// <summary>Database management tools</summary>
        public string DatabaseTools;
        /// <summary>
        /// CurrentDatabaseCount
        /// </summary>
        public int CurrentDatabaseCount;
        #endregion

        #region Svc Component Attribute Set Routine
        /// <summary>
        /// This method maps the properties to the fields in the EDictionary.
        /// </summary>
        protected internal override void SetConfig(EDictionary config)
        {
            // Absent keys keep the field's current value, so a new object reports 0 and null for
            // anything not supplied.
            if (config["TotalDatabaseCount"] != null)
                this.TotalDatabaseCount = int.Parse(config["TotalDatabaseCount"].ToString());
            
            // DatabaseList is a single string, not a collection, and is stored without splitting.
            if (config["DatabaseList"] != null)
                this.DatabaseList = (string)config["DatabaseList"];

            // Held as text; DatabaseToolType is not applied here.
            if (config["DatabaseTools"] != null)
                this.DatabaseTools = (string)config["DatabaseTools"];

            // The current count is not checked against TotalDatabaseCount, so a current count
            // above the maximum is kept as given.
            if (config["CurrentDatabaseCount"] != null)
                this.CurrentDatabaseCount = int.Parse(config["CurrentDatabaseCount"].ToString());
        }
        #endregion
    }
}
