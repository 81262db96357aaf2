/*
 * Sends template-based notification emails and lists control panel server URLs. Notify looks up
 * one email template by OU and name and puts its From and Subject into the caller's config. It
 * then hands off to ReplaceAndSend, which replaces $Key placeholders with config values and sends
 * the result through SendMail. The encoding comes from the settings row of OU 1 in the config
 * table, with "utf-8" used when that read fails. CPServersList joins the enabled servers' external
 * names as http URLs.
 */
using System;
using System.Collections;
using System.Text;
using Minonex.WVH;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.Lib.Backend;

namespace Minonex.ProvEngine
{
	public class TemplateLib
	{
		public static string CPServersList(SiteConfigManager cm, string separator)
		{
			ArrayList list = new System.Collections.ArrayList();
			SearchObject search = new SearchObject();
			search.AddComparison("IsEnabled", "1");
			SystemServerList servers = cm.GetCPSystemServerList(search);
			for (int i = 0; i < servers.totalCount; i++)
			{
				list.Add("http://"+servers.servers[i].ExternalName);
			}
			return String.Join(separator, (string[])list.ToArray(typeof(string)));
		}
		// Call this function to replace strings and send email
		public static void ReplaceAndSend(string templateData, Hashtable config)
		{
			char delim = '$';

            string to = (string)config["To"];
			// A missing or empty To address means nothing is built or sent.
			if (to == "" || to == null)
			{
                return; // no email to notify therefore return
			}			

			StringBuilder mailtext = new StringBuilder(templateData);
			// Each key K replaces every "$K" in the text, and each value is cast to string.
			// Hashtable order is unspecified, so when one key is a prefix of another, such as To
			// and ToName, the shorter key may replace part of the longer placeholder.
			foreach (string key in config.Keys)
				mailtext.Replace(delim + key, (string)config[key]);

            //get the encoding type for email.
            string encoding = GetEncodingTypeForSendmail();
				SendMail mail = new SendMail((string)config["From"],
					(string)config["To"], (string)config["Subject"],
                    mailtext.ToString(), encoding);

				// CC is set only when the config has a CC entry.
				if (config["CC"] != null)
					mail.SetCC((string)config["CC"]);

				mail.Send();
			}
        /// <summary>
        /// Gets the encoding type to use for sending email.
        /// This data is stored in Config table after reading it from mailSettings.config file at startServer.
        /// This function is needed/used to revent code duplication
        /// </summary>
        private static string GetEncodingTypeForSendmail()
        {
            string encodingType = "";
            try
            {
                using (PluginImpersonation impersonation = new PluginImpersonation())
                {

                    // Opens its own connection to the WVH database on this machine. The inner
                    // finally closes it even when the read throws.
                    DBManager dbm = new DBManager(Environment.MachineName.ToString(), Constants.WVHDB);
                    dbm.connect();
                    try
                    {
                    Hashtable search = new Hashtable();
                    search.Add("Name", "settings");
                    search.Add("Category", "None");
                    search.Add("OUID", "1");

                    EDictionary data = new EDictionary();
                    

                    // Reads the Data column of the row for OU 1, name "settings" and category
                    // "None", parses it as an EDictionary and takes its encodingType entry.
                    object oData = dbm.singleSelect(OtherTableNames.OUCONFIG, "Data", search);
                    data = new EDictionary((string)oData);
                    encodingType = (string)data["encodingType"];

                    return (encodingType);
                    }
                    finally
                    {
                        dbm.close();
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a missing row or a database failure, is logged as a
                // warning and gives "utf-8".
                ActionLog.Log(LogLevel.WARNING, "Encoding type for email cound not be retrieved " + 
                                           "so using UTF-8.");

                return("utf-8");
            }
        }

        
		// This function finds the email to send from EmailTemplates
		public static void Notify(SiteConfigManager cm, int parentOUID, string template_name, 
			Hashtable config)
		{
			SearchObject search = new SearchObject();
			search.AddComparison("OUID", parentOUID);
			search.AddComparison("Name", template_name);
			EmailTemplateList list = cm.ListEmailTemplates(search, false);
			// Mail is sent only when exactly one template matches. With zero or several matches,
			// nothing is sent.
			if (list.totalCount == 1) // only if found
			{
				string templateData = list.entries[0].Data;
				// Overwrites From and Subject in the caller's Hashtable, so these values also take
				// part in the placeholder replacement.
				config["From"] =  list.entries[0].FromAddress;
				config["Subject"] = list.entries[0].Subject;
				ReplaceAndSend(templateData, config);
			}
		}
	}
}
