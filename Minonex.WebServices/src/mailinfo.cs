using System;
using Minonex.Lib;
using Minonex.Lib.WVH;


namespace Minonex.WebServices
{
    //*******************************************************************
    //FILE               : mailinfo.cs
    //DESCRIPTION        : Provides a class for getting Mail component info.
    //*******************************************************************
    /// <summary>
    /// mailinfo class defines the properties relevant to a mail component.
    /// </summary>
    public class mailinfo : SvcCompInfo
    {
        #region Public Data Definitions
        /// <summary>enable web access</summary>
        public bool EnableWebAccess;

        /// <summary>enable autoresponders</summary>
        public bool EnableAutoresponders;

        /// <summary>enable spam</summary>
        public bool EnableSpamFilters;


        ///<summary>Is this domain is provisioned for mail</summary>
        public bool IsMailProvisioned;

        /// <summary>enable mailing list</summary>
        public bool EnableMailingLists;

        /// <summary>enable User Aliases</summary>
        public bool EnableUserAliases;

        /// <summary>enable Distribution List</summary>
        public bool EnableDistributionLists;

        /// <summary>enable forward</summary>
        public bool EnableForwards;

        /// <summary>enable domain aliases</summary>
        public bool EnableDomainAliases;

        #endregion

        #region Svc Component Attribute Set Routine
        /// <summary>
        /// This method maps the properties to the fields in the EDictionary.
        /// </summary>
        protected internal override void SetConfig(EDictionary config)
        {
            // Each flag must be a boxed bool; a missing key leaves the flag unchanged, which means
            // false on a new object.
            if (config["EnableWebAccess"] != null)
                this.EnableWebAccess=(bool)config["EnableWebAccess"];

            if (config["EnableAutoresponders"] != null)
                this.EnableAutoresponders=(bool)config["EnableAutoresponders"];

            if (config["EnableSpamFilters"] != null)
                this.EnableSpamFilters=(bool)config["EnableSpamFilters"];

            // Nothing here ties the other Enable flags to IsMailProvisioned, so they are stored
            // even when it is false.
            if (config["IsMailProvisioned"] != null)
                this.IsMailProvisioned=(bool)config["IsMailProvisioned"];

            if (config["EnableMailingLists"] != null)
                this.EnableMailingLists=(bool)config["EnableMailingLists"];
            
            if (config["EnableUserAliases"] != null)
                this.EnableUserAliases=(bool)config["EnableUserAliases"];
            
            if (config["EnableDistributionLists"] != null)
                this.EnableDistributionLists=(bool)config["EnableDistributionLists"];
            
            if (config["EnableForwards"] != null)
                this.EnableForwards=(bool)config["EnableForwards"];
            
            if (config["EnableDomainAliases"] != null)
                this.EnableDomainAliases=(bool)config["EnableDomainAliases"];
        }
        #endregion
    }
}
