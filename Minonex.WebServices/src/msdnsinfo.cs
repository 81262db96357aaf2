using System;
using System.Collections;

using Minonex.Lib;
using Minonex.Lib.WVH;

namespace Minonex.WebServices
{
    //*******************************************************************
    //FILE               : msdnsinfo.cs
    //DESCRIPTION        : Provides a class for getting DNS component info.
    //*******************************************************************
    /// <summary>
    /// msdnsinfo class defines the properties relevant to a DNS component.
    /// </summary>
    public class msdnsinfo : SvcCompInfo
    {
        #region Public Data Definitions
        /// <summary>Number of DNS zones used by the subscription.</summary>
        public int UsedNumDNSZones = 0;
        /// <summary>Maximum DNS zones that can be created by the subscription.</summary>
        public int NumDNSZones = 0;
        /// <summary>True if subscription can create Reverse DNS zones.</summary>
        public bool AllowReverseZone = false;
        /// <summary>List of Zones owned by the Subscription.</summary>
        public ArrayList ZoneList = null;
        /// <summary>True if subscription can create subdomains only under Parent zone. Only valid for non-superadmins.</summary>
        public bool AllowSubdomainsOnly = false;
        /// <summary>The parent zone under which subscription can create subdomains. Only valid for non-superadmins.</summary>
        public string ParentDomain = null;
        /// <summary>Whether Auto-creation of zone names for physical hosting domains is allowed or not.</summary>
        public Object AutoCreatedZones;
        #endregion

        #region Svc Component Attribute Set Routine
        /// <summary>
        /// This method maps the properties to the fields in the EDictionary.
        /// </summary>
        protected internal override void SetConfig(EDictionary config)
        {
            // A missing or null key leaves the field at its initializer, so a partial dictionary
            // updates only the keys it carries.
            if (config["UsedNumDNSZones"] != null)
                this.UsedNumDNSZones = Int32.Parse(config["UsedNumDNSZones"].ToString());
            // Going through ToString lets the value arrive as any boxed numeric type or as digit
            // text; text that is not a number throws FormatException.
            if (config["NumDNSZones"] != null)
                this.NumDNSZones = Int32.Parse(config["NumDNSZones"].ToString());
            // A direct unbox, so the stored value must be a boxed bool; a string such as "true"
            // throws InvalidCastException.
            if (config["AllowReverseZone"] != null)
                this.AllowReverseZone = (bool) config["AllowReverseZone"];
            // The list reference is taken as is, so the field and the dictionary share one list.
            if (config["ZoneList"] != null)
                this.ZoneList = (ArrayList) config["ZoneList"];
            if (config["AllowSubdomainsOnly"] != null)
                this.AllowSubdomainsOnly = (bool) config["AllowSubdomainsOnly"];
            // The cast needs a real string; any other type throws instead of being converted.
            if (config["ParentDomain"] != null)
                this.ParentDomain = (string) config["ParentDomain"];
            // Kept as an untyped object with no conversion, so callers must check its runtime type
            // themselves.
            if (config["AutoCreatedZones"] != null)
                this.AutoCreatedZones = config["AutoCreatedZones"] ;
        }
        #endregion
    }
}
