/*
 * Builds, once per instance, the commands and navigation bars for two control panels: one for ISP
 * administrators and one for organization administrators. The constructor runs PrepareISPAdmin and
 * then PrepareOrgAdmin. Each one first registers its commands in a CommandCollection keyed by id
 * string, then creates a toolbar and a menu and fills section bars by looking those ids up.
 * Display names come from localized string keys through the _ helper, and Globals.IsAppliance
 * decides which commands and sections are created. Visibility is left to QueryStatus handlers, and
 * help URLs come from NavigationUrlDelegate callbacks.
 */
namespace Minonex.CP.Lib.Commands
{
	using System;

	[Serializable ]
	internal class CommandGlobalsObject
	{
		/// <summary>
		/// Both preparers run here, so every public field is set when the constructor returns. The
		/// two calls write to separate fields and pass no data to each other.
		/// </summary>
		public CommandGlobalsObject()
		{
			PrepareISPAdmin();
			PrepareOrgAdmin();
		}

		/// <summary>
		/// Works in two phases. It first registers every command in ISPAdminCommands, then builds
		/// the bars by id lookup. A command must be registered before a bar asks for it, and each
		/// id in a lookup must match the string given to new Command exactly.
		/// </summary>
		private void PrepareISPAdmin()
		{
			ISPAdminCommands = new CommandCollection();

			Command cmd;
			CommandBar commandBar;
			// Both prefixes end in a slash, so each command only appends a relative page or icon
			// file name. For example, a Globals.ISPAdminPath of /isp makes list_orgs navigate to
			// /isp/sites/list.aspx.
			string cmdISPAdminPath = Globals.ISPAdminPath + "/";
			string cmdImagePath = Globals.ImagePath + "/icons/";

			// Each block reuses the single cmd variable: create with an id, set the localized
			// Name, the icon and the URL, then Add. Reassigning cmd starts the next command, so
			// every property and handler for one command must sit between its new Command and its
			// Add.
			cmd = new Command("list_orgs");
			cmd.Name = _("MSGID_675");
			cmd.IconPath = cmdImagePath + "List-Sites.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "sites/list.aspx";
			ISPAdminCommands.Add(cmd);

			cmd = new Command("add_org");
			cmd.Name = _("MSGID_34");
			cmd.IconPath = cmdImagePath + "Add-Name-based-Site.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "sites/add_org.aspx";
			// Handlers added to QueryStatus feed Command.Status(), which CommandMenu checks before
			// listing a command. Commands with no handler, such as list_orgs, carry no condition
			// of their own here.
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsOperations);
			ISPAdminCommands.Add(cmd);

			cmd = new Command("list_org_templates");
			cmd.Name = _("MSGID_2B65BF3A");
			cmd.IconPath = cmdImagePath + "List-Site-Templates.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "site-plans/list_org_templates.aspx";
			ISPAdminCommands.Add(cmd);

			cmd = new Command("add_org_template");
			cmd.Name = _("MSGID_42");
			cmd.IconPath = cmdImagePath + "Add-Site-Template.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "site-plans/add_org_template.aspx";
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsMarketing);
			ISPAdminCommands.Add(cmd);

			cmd = new Command("export_orgs");
			cmd.Name = _("MSGID_2DFBEAD7");
			cmd.IconPath = cmdImagePath + "List-Sites.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "exportimport/exportorglist.aspx";
			ISPAdminCommands.Add(cmd);

			cmd = new Command("import_orgs");
			cmd.Name = _("MSGID_2D0C1A0E");
			cmd.IconPath = cmdImagePath + "List-Sites.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "exportimport/importorglist.aspx";
			ISPAdminCommands.Add(cmd);

			cmd = new Command("list_resellers");
			cmd.Name = _("MSGID_17");
			cmd.IconPath = cmdImagePath + "Resellers-List-Resellers.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "reseller/list.aspx";
			cmd.QueryStatus += new CommandStatusDelegate(ResellerAdminGlobals._SubResellersEnabled);
			ISPAdminCommands.Add(cmd);

			cmd = new Command("add_reseller");
			cmd.Name = _("MSGID_18");
			cmd.IconPath = cmdImagePath + "Resellers-Add-Resellers.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "reseller/add_reseller.aspx";
			// One command can carry several handlers. Here add_reseller gets both the sub-reseller
			// check and the operations check, and each extra += adds another input to its
			// Status().
			cmd.QueryStatus += new CommandStatusDelegate(ResellerAdminGlobals._SubResellersEnabled);
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsOperations);
			ISPAdminCommands.Add(cmd);

			cmd = new Command("list_reseller_templates");
			cmd.Name = _("MSGID_1DDDB153");
			cmd.IconPath = cmdImagePath + "Resellers-List-Reseller-temp.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "reseller-plans/list.aspx";
			cmd.QueryStatus += new CommandStatusDelegate(ResellerAdminGlobals._SubResellersEnabled);
			ISPAdminCommands.Add(cmd);

			cmd = new Command("add_reseller_template");
			cmd.Name = _("MSGID_32");
			cmd.IconPath = cmdImagePath + "Resellers-Add-Reseller-Temp_LONG.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "reseller-plans/add_reseller_template.aspx";
			cmd.QueryStatus += new CommandStatusDelegate(ResellerAdminGlobals._SubResellersEnabled);
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsMarketing);
			ISPAdminCommands.Add(cmd);

			// Pool and hosting server commands are registered only when not on an appliance. The
			// resources section that looks them up is created under the same condition.
			if (!Globals.IsAppliance)
			{
				cmd = new Command("list_pools");
				cmd.Name = _("MSGID_45");
				cmd.IconPath = cmdImagePath + "Resources-list-pools.gif";
				cmd.NavigationUrl = cmdISPAdminPath + "rm/pool/pool_list.aspx";
				cmd.QueryStatus += new CommandStatusDelegate(Globals._IsOperations);
				cmd.QueryStatus += new CommandStatusDelegate(Globals._HasPools);
				ISPAdminCommands.Add(cmd);

				cmd = new Command("add_pool");
				cmd.Name = _("MSGID_44");
				cmd.IconPath = cmdImagePath + "Resources-add-pool.gif";
				cmd.NavigationUrl = cmdISPAdminPath + "rm/pool/pool_add.aspx";
				cmd.QueryStatus += new CommandStatusDelegate(Globals._IsSystems);
				cmd.QueryStatus += new CommandStatusDelegate(Globals._HasPools);
				ISPAdminCommands.Add(cmd);

				cmd = new Command("list_hosting_server");
				cmd.Name = _("MSGID_51");
				cmd.IconPath = cmdImagePath + "Resources-list-hosting-serv.gif";
				cmd.NavigationUrl = cmdISPAdminPath + "rm/server/resource_list.aspx";
				cmd.QueryStatus += new CommandStatusDelegate(Globals._IsOperations);
				cmd.QueryStatus += new CommandStatusDelegate(Globals._HasPools);
				ISPAdminCommands.Add(cmd);

				cmd = new Command("add_hosting_server");
				cmd.Name = _("MSGID_52");
				cmd.IconPath = cmdImagePath + "Resources-add-hosting-server.gif";
				cmd.NavigationUrl = cmdISPAdminPath + "rm/server/register.aspx";
				cmd.QueryStatus += new CommandStatusDelegate(Globals._IsISP);
				cmd.QueryStatus += new CommandStatusDelegate(Globals._IsSystems);
				cmd.QueryStatus += new CommandStatusDelegate(Globals._HasPools);
				ISPAdminCommands.Add(cmd);
			}

			cmd = new Command("list_administrators");
			cmd.Name = _("MSGID_55");
			cmd.IconPath = cmdImagePath + "Admin-List-Administrators.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "admins/list.aspx";
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsSystems);
			ISPAdminCommands.Add(cmd);

			cmd = new Command("list_installed_services");
			cmd.Name = _("MSGID_1014");
			cmd.IconPath = cmdImagePath + "Admin-list-services.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "services/list.aspx";
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsISP);
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsSystems);
			ISPAdminCommands.Add(cmd);

			cmd = new Command("list_ip_addresses");
			cmd.Name = _("MSGID_463");
			cmd.IconPath = cmdImagePath + "Admin-IP-Address-Pool.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "ip-manager/scope_list.aspx";
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsISP);
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsSystems);
			ISPAdminCommands.Add(cmd);

			cmd = new Command("list_platform_servers");
			cmd.Name = _("MSGID_72");
			cmd.IconPath = cmdImagePath + "Admin-platform-servers.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "sdpmgmt/server_list.aspx";
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsISP);
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsSystems);
			ISPAdminCommands.Add(cmd);

			if (!Globals.IsAppliance)
			{
				cmd = new Command("list_platform_servers");
				cmd.Name = _("MSGID_72");
				cmd.IconPath = cmdImagePath + "Web-Serv-List-Virtual-Direc.gif";
				cmd.NavigationUrl = cmdISPAdminPath + "sdpmgmt/server_list.aspx";
				cmd.QueryStatus += new CommandStatusDelegate(Globals._IsISP);
				cmd.QueryStatus += new CommandStatusDelegate(Globals._IsSystems);
				ISPAdminCommands.Add(cmd);
			}

			// Only on an appliance is this command registered, and the appliance section names it
			// in its id list.
			if (Globals.IsAppliance)
			{
				cmd = new Command("list_appliance_resources");
				cmd.Name = _("MSGID_25");
				cmd.IconPath = cmdImagePath + "Site-Data-Drives.gif";
				cmd.NavigationUrl = cmdISPAdminPath + "appliance/resources/overview.aspx";
				ISPAdminCommands.Add(cmd);
			}

			// Reports
			cmd = new Command("usage");
			cmd.Name = _("MSGID_837");
			cmd.IconPath = cmdImagePath + "Reports-Summary.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "usage/overview.aspx";
			ISPAdminCommands.Add(cmd);

			cmd = new Command("organization_usage");
			cmd.Name = _("MSGID_81");
			cmd.IconPath = cmdImagePath + "Reports-Site-Usage.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "usage/organization.aspx";
			ISPAdminCommands.Add(cmd);

			cmd = new Command("reseller_usage");
			cmd.Name = _("MSGID_80");
			cmd.IconPath = cmdImagePath + "Reports-Reseller-Usage.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "usage/reseller.aspx";
			cmd.QueryStatus += new CommandStatusDelegate(ResellerAdminGlobals._SubResellersEnabled);
			ISPAdminCommands.Add(cmd);

			cmd = new Command("export_reports");
			cmd.Name = _("MSGID_82");
			cmd.IconPath = cmdImagePath + "Reports-Reseller-Usage.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "usage/csv_options.aspx";
			cmd.QueryStatus += new CommandStatusDelegate(ResellerAdminGlobals._SubResellersEnabled);
			ISPAdminCommands.Add(cmd);

			cmd = new Command("hosting_server_status");
			cmd.Name = _("MSGID_76");
			cmd.IconPath = cmdImagePath + "Reports-Server-Status.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "monitor/monitor.aspx";
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsSystems);
			cmd.QueryStatus += new CommandStatusDelegate(Globals._SupportsHostingServers);
			ISPAdminCommands.Add(cmd);

			cmd = new Command("action_log");
			cmd.Name = _("MSGID_1160");
			cmd.IconPath = cmdImagePath + "Reports-Action-Log.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "logs/actionlog_list.aspx";
			ISPAdminCommands.Add(cmd);

			cmd = new Command("change_password");
			cmd.Name = _("MSGID_53");
			cmd.IconPath = cmdImagePath + "preferences-change-password.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "admins/change_own_password.aspx";
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsNotAppliance);
			// CanChangePassword, defined below, is used here as a status handler alongside the
			// appliance check, so an auto-logged-in session gets false from it.
			cmd.QueryStatus += new CommandStatusDelegate(CanChangePassword);
			ISPAdminCommands.Add(cmd);

			cmd = new Command("contact_info_overview");
			cmd.Name = _("MSGID_21");
			cmd.IconPath = cmdImagePath + "preferences-contact-information.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "settings/contact_info_overview.aspx";
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsNotAppliance);
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsSystems);
			ISPAdminCommands.Add(cmd);

			cmd = new Command("alerts");
			cmd.Name = _("MSGID_57");
			cmd.IconPath = cmdImagePath + "preferences-alerts.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "reseller-settings/overview.aspx";
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsSystems);
			ISPAdminCommands.Add(cmd);

			cmd = new Command("email_templates");
			cmd.Name = _("MSGID_58");
			cmd.IconPath = cmdImagePath + "preferences-email-templates.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "email_templates/list_templates.aspx";
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsSystems);
			ISPAdminCommands.Add(cmd);

			// email_notification is registered only on an appliance. Its only lookup is in the
			// appliance branch of the administration section, so the two places must change
			// together.
			if (Globals.IsAppliance)
			{
				cmd = new Command("email_notification");
				cmd.Name = _("MSGID_233EA73");
				cmd.IconPath = cmdImagePath + "Preferences-Branding.gif";
				cmd.NavigationUrl = cmdISPAdminPath + "appliance/massemail_notifn.aspx";
				ISPAdminCommands.Add(cmd);
			}

			cmd = new Command("branding");
			cmd.Name = _("MSGID_60");
			cmd.IconPath = cmdImagePath + "Preferences-Branding.gif";
			cmd.NavigationUrl = cmdISPAdminPath + "branding/branding.aspx";
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsSystems);
			ISPAdminCommands.Add(cmd);

			if (Globals.IsAppliance)
			{
				cmd = new Command("name_based_ip");
				cmd.Name = _("MSGID_2CC0AA26");
				cmd.IconPath = cmdImagePath + "Admin-name-based-ip-address.gif";
				cmd.NavigationUrl = cmdISPAdminPath + "appliance/list_namebasedip.aspx";
				cmd.QueryStatus += new CommandStatusDelegate(Globals._IsISP);
				ISPAdminCommands.Add(cmd);

				cmd = new Command("license");
				cmd.Name = _("MSGID_15F7CA97");
				cmd.IconPath = cmdImagePath + "Admin-License.gif " ;
				cmd.NavigationUrl = cmdISPAdminPath + "appliance/view_license.aspx";
				cmd.QueryStatus += new CommandStatusDelegate(Globals._IsISP);
				ISPAdminCommands.Add(cmd);

				cmd = new Command("site_data");
				cmd.Name = _("MSGID_252ADB67");
				cmd.IconPath = cmdImagePath + "Site-Data-Drives.gif ";
				cmd.NavigationUrl = cmdISPAdminPath + "appliance/sitedatapath.aspx";
				cmd.QueryStatus += new CommandStatusDelegate(Globals._IsISP);
				ISPAdminCommands.Add(cmd);

				cmd = new Command("network_settings");
				cmd.Name = _("MSGID_88");
				cmd.IconPath = cmdImagePath + "Web-Serv-Config.gif";
				cmd.NavigationUrl = cmdISPAdminPath + "appliance/network_settings.aspx";
				ISPAdminCommands.Add(cmd);

				cmd = new Command("system_time");
				cmd.Name = _("MSGID_89");
				cmd.IconPath = cmdImagePath + "Web-Serv-Config.gif";
				cmd.NavigationUrl = cmdISPAdminPath + "appliance/system_time.aspx";
				ISPAdminCommands.Add(cmd);

				cmd = new Command("server_services");
				cmd.Name = _("MSGID_200E594F");
				cmd.IconPath = cmdImagePath + "Admin-list-services.gif";
				cmd.NavigationUrl = cmdISPAdminPath + "appliance/service_components.aspx";
				cmd.QueryStatus += new CommandStatusDelegate(Globals._IsISP);
				ISPAdminCommands.Add(cmd);

				cmd = new Command("restart_server");
				cmd.Name = _("MSGID_90");
				cmd.IconPath = cmdImagePath + "Admin-Restart-Server.gif";
				cmd.NavigationUrl = cmdISPAdminPath + "appliance/restart_server.aspx";
				cmd.QueryStatus += new CommandStatusDelegate(Globals._IsISP);
				ISPAdminCommands.Add(cmd);
			}

			// Help
			cmd = new Command("general_help_isp");
			cmd.Name = _("MSGID_18C4E8E5");
			// Help commands get their URL from a delegate instead of a fixed NavigationUrl.
			// getISPHelpURL builds a new ContextHelp each time it is invoked.
			cmd.NavigationUrlDelegate += new CommandNavigationUrlDelegate(getISPHelpURL);
			// An explicit Target overrides the default target that CommandMenu is given, so help
			// opens in a new window while other commands use the caller's default.
			cmd.Target = "_blank";
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsISP);
			ISPAdminCommands.Add(cmd);

			cmd = new Command("general_help_reseller");
			cmd.Name = _("MSGID_18C4E8E5");
			cmd.NavigationUrlDelegate += new CommandNavigationUrlDelegate(getResellerHelpURL);
			cmd.Target = "_blank";
			cmd.QueryStatus += new CommandStatusDelegate(Globals._IsReseller);
			ISPAdminCommands.Add(cmd);

			cmd = new Command("about");
			cmd.Name = _("MSGID_1881638C");
			cmd.NavigationUrl = cmdISPAdminPath + "about/about.aspx";
			ISPAdminCommands.Add(cmd);

			// The toolbar and the menu are built only after every command is registered, because
			// each section bar pulls its commands from ISPAdminCommands by id.
			ISPAdminControlPanel = new CommandBar("controlpanel", CommandBarType.ToolBar);
			ISPAdminMenu = new CommandBar("menu", CommandBarType.Menu);

			// Organizations
			commandBar = new CommandBar("organizations", _("MSGID_33"));
			// The same section bar object is added to both the toolbar and the menu, then filled,
			// so one list of commands serves both. The help section below goes into the menu only.
			ISPAdminControlPanel.Add(commandBar);
			ISPAdminMenu.Add(commandBar);
			// The multi-id indexer fetches several registered commands in one call, and they reach
			// the bar in the order listed.
			commandBar.Add(ISPAdminCommands["list_orgs", "add_org", "list_org_templates", "add_org_template", "export_orgs", "import_orgs"]);

			// Resellers
			commandBar = new CommandBar("resellers", _("MSGID_16"));
			ISPAdminControlPanel.Add(commandBar);
			ISPAdminMenu.Add(commandBar);
			commandBar.Add(ISPAdminCommands["list_resellers", "add_reseller", "list_reseller_templates", "add_reseller_template"]);

			// Resources
			if (!Globals.IsAppliance)
			{
				commandBar = new CommandBar("resources", _("MSGID_25"));
				ISPAdminControlPanel.Add(commandBar);
				ISPAdminMenu.Add(commandBar);
				commandBar.Add(ISPAdminCommands["list_pools", "add_pool", "list_hosting_server", "add_hosting_server"]);
			}

			// Administration
			commandBar = new CommandBar("administration", _("MSGID_394"));
			ISPAdminControlPanel.Add(commandBar);
			ISPAdminMenu.Add(commandBar);

			commandBar.Add(ISPAdminCommands["list_administrators"]);
			commandBar.Add(ISPAdminCommands["list_ip_addresses"]);
			// The administration section differs by mode. Off the appliance it adds services and
			// platform servers; on an appliance it adds email notification. Each of these is
			// registered only in the matching mode.
			if (!Globals.IsAppliance)
			{
				commandBar.Add(ISPAdminCommands["list_installed_services"]);
				commandBar.Add(ISPAdminCommands["list_platform_servers"]);
			}
			else
			{
				commandBar.Add(ISPAdminCommands["email_notification"]);
			}

			// Appliance
			if (Globals.IsAppliance)
			{
				// This id list must match the commands registered in the appliance-only blocks
				// above, which run under the same IsAppliance condition.
				commandBar = new CommandBar("appliance", _("MSGID_983"));
				ISPAdminControlPanel.Add(commandBar);
				ISPAdminMenu.Add(commandBar);
				commandBar.Add(ISPAdminCommands["server_services", "list_appliance_resources", "network_settings", "system_time", "restart_server", "name_based_ip", "license", "site_data"]);
			}

			// Reports
			commandBar = new CommandBar("reports", _("MSGID_1170"));
			ISPAdminControlPanel.Add(commandBar);
			ISPAdminMenu.Add(commandBar);

			commandBar.Add(ISPAdminCommands["usage", "organization_usage", "reseller_usage", "export_reports", "hosting_server_status", "action_log"]);

			// Preferences
			commandBar = new CommandBar("preferences", _("MSGID_1EE3DC27"));
			ISPAdminControlPanel.Add(commandBar);
			ISPAdminMenu.Add(commandBar);
			commandBar.Add(ISPAdminCommands["change_password", "contact_info_overview", "alerts", "email_templates", "branding"]);

			// Help
			commandBar = new CommandBar("help", _("MSGID_193"));
			// Help is added to the menu only, so the toolbar has no help section.
			ISPAdminMenu.Add(commandBar);
			commandBar.Add(ISPAdminCommands["about", "general_help_isp", "general_help_reseller"]);
		}

		/// <summary>
		/// Follows the same two-phase pattern as PrepareISPAdmin, but fills OrgAdminCommands and
		/// the OrgAdmin bars with URLs under Globals.OrgAdminPath. Ids such as usage, action_log,
		/// branding and about repeat those of the ISP side without clashing, because each side has
		/// its own collection.
		/// </summary>
		private void PrepareOrgAdmin()
		{
			OrgAdminCommands = new CommandCollection();

			Command cmd;
			CommandBar commandBar;
			string cmdImagePath = Globals.ImagePath + "/icons/";
			string cmdOrgAdminPath = Globals.OrgAdminPath + "/";



			cmd = new Command("organization_overview");
			cmd.Name = _("MSGID_19");
			cmd.IconPath = cmdImagePath + "Preferences-Jump-List.gif";
			cmd.NavigationUrl = cmdOrgAdminPath + "summary/config.aspx";
			OrgAdminCommands.Add(cmd);

			cmd = new Command("organization_edit");
			cmd.Name = _("MSGID_31");
			cmd.IconPath = cmdImagePath + "preferences-contact-information.gif";
			cmd.NavigationUrl = cmdOrgAdminPath + "summary/edit.aspx";
			OrgAdminCommands.Add(cmd);

			cmd = new Command("services");
			cmd.Name = _("MSGID_23");
			cmd.IconPath = cmdImagePath + "Services-List-Services.gif";
			cmd.NavigationUrl = cmdOrgAdminPath + "services/list.aspx";
			// services is the only organization command with a status handler, tied to
			// Globals._HasServices.
			cmd.QueryStatus += new CommandStatusDelegate(Globals._HasServices);
			OrgAdminCommands.Add(cmd);


			// Users
			cmd = new Command("list_users");
			cmd.Name = _("MSGID_780");
			cmd.IconPath = cmdImagePath + "Users-List-Users.gif";
			cmd.NavigationUrl = cmdOrgAdminPath + "users/list.aspx";
			OrgAdminCommands.Add(cmd);

			cmd = new Command("add_user");
			cmd.Name = _("MSGID_93");
			cmd.IconPath = cmdImagePath + "Users-Add-User.gif";
			cmd.NavigationUrl = cmdOrgAdminPath + "users/add_user.aspx";
			OrgAdminCommands.Add(cmd);

			cmd = new Command("import_users");
			cmd.Name = _("MSGID_94");
			cmd.IconPath = cmdImagePath + "Users-Add-User.gif";
			cmd.NavigationUrl = cmdOrgAdminPath + "users/import_users.aspx";
			OrgAdminCommands.Add(cmd);


			cmd = new Command("list_user_templates");
			cmd.Name = _("MSGID_1886FA0F");
			cmd.IconPath = cmdImagePath + "Users-List-Templates.gif";
			cmd.NavigationUrl = cmdOrgAdminPath + "usertemplates/list_user_templates.aspx";
			OrgAdminCommands.Add(cmd);

			cmd = new Command("add_user_template");
			cmd.Name = _("MSGID_595");
			cmd.IconPath = cmdImagePath + "Users-Add-Template.gif";
			cmd.NavigationUrl = cmdOrgAdminPath + "usertemplates/add_user_template.aspx";
			OrgAdminCommands.Add(cmd);

			cmd = new Command("email_templates");
			cmd.Name = _("MSGID_118E18DA");
			cmd.IconPath = cmdImagePath + "Users-List-Users.gif";
			cmd.NavigationUrl = cmdOrgAdminPath + "email_templates/list_templates.aspx";
			OrgAdminCommands.Add(cmd);

			cmd = new Command("notify_users");
			cmd.Name = _("MSGID_233EA73");
			cmd.IconPath = cmdImagePath + "Users-List-Users.gif";
			cmd.NavigationUrl = cmdOrgAdminPath + "email_templates/list_templates.aspx";
			OrgAdminCommands.Add(cmd);

			if (Globals.IsAppliance)
			{
				cmd = new Command("mass_email");
				cmd.Name = _("MSGID_2819F7FF"); 
				cmd.IconPath = cmdImagePath + "Users-List-Users.gif";
				cmd.NavigationUrl = cmdOrgAdminPath + "email_templates/mass_email_notifn.aspx";
				OrgAdminCommands.Add(cmd);
			}

			cmd = new Command("export_users");
			cmd.Name = _("MSGID_BE5E3F6");
			cmd.IconPath = cmdImagePath + "List-Sites.gif";
			cmd.NavigationUrl = cmdOrgAdminPath + "exportimport/exportuserlist.aspx";
			OrgAdminCommands.Add(cmd);

			cmd = new Command("import_usersfrombackup");
			cmd.Name = _("MSGID_12531262");
			cmd.IconPath = cmdImagePath + "List-Sites.gif";
			cmd.NavigationUrl = cmdOrgAdminPath + "exportimport/importuserlist.aspx";
			OrgAdminCommands.Add(cmd);

			cmd = new Command("action_log");
			cmd.Name = _("MSGID_1160");
			cmd.IconPath = cmdImagePath + "Reports-Action-Log.gif";
			cmd.NavigationUrl = cmdOrgAdminPath + "logs/actionlog_list.aspx";
			OrgAdminCommands.Add(cmd);

			cmd = new Command("usage");
			cmd.Name = _("MSGID_837");
			cmd.IconPath = cmdImagePath + "Reports-Summary.gif";
			cmd.NavigationUrl = cmdOrgAdminPath + "summary/usage.aspx";
			OrgAdminCommands.Add(cmd);

			cmd = new Command("branding");
			cmd.Name = _("MSGID_60");
			cmd.IconPath = cmdImagePath + "Preferences-Branding.gif";
			cmd.NavigationUrl = cmdOrgAdminPath + "branding/branding.aspx";
			OrgAdminCommands.Add(cmd);

			cmd = new Command("general_help_org");
			cmd.Name = _("MSGID_18C4E8E5");
			cmd.NavigationUrlDelegate += new CommandNavigationUrlDelegate(getOrgHelpURL);
			cmd.Target = "_blank";
			OrgAdminCommands.Add(cmd);

			cmd = new Command("about");
			cmd.Name = _("MSGID_1881638C");
			cmd.NavigationUrl = cmdOrgAdminPath + "about/about.aspx";
			OrgAdminCommands.Add(cmd);

			OrgAdminControlPanel = new CommandBar("controlpanel", CommandBarType.ToolBar);
			OrgAdminMenu = new CommandBar("menu", CommandBarType.Menu);

			// Organizations
			commandBar = new CommandBar("organization", _("MSGID_416"));
			OrgAdminControlPanel.Add(commandBar);
			OrgAdminMenu.Add(commandBar);
			commandBar.Add(OrgAdminCommands["organization_overview", "services"]);

			// Users
			commandBar = new CommandBar("users", _("MSGID_92"));
			OrgAdminControlPanel.Add(commandBar);
			OrgAdminMenu.Add(commandBar);

			// mass_email is registered only on an appliance, so only the appliance branch names
			// it. Apart from that last id, the two lists are the same and must be kept in step.
			if (Globals.IsAppliance)
			{
				commandBar.Add(OrgAdminCommands["list_users", "add_user", "import_users", "list_user_templates", "add_user_template", "notify_users", "export_users",
											"import_usersfrombackup", "mass_email"]);
			}
			else
			{
				commandBar.Add(OrgAdminCommands["list_users", "add_user", "import_users", "list_user_templates", "add_user_template", "notify_users", "export_users",
											"import_usersfrombackup"]);
			}

			// Reports
			commandBar = new CommandBar("reports", _("MSGID_1170"));
			OrgAdminControlPanel.Add(commandBar);
			OrgAdminMenu.Add(commandBar);
			commandBar.Add(OrgAdminCommands["action_log", "usage"]);

			// Preferences
			commandBar = new CommandBar("preferences", _("MSGID_1EE3DC27"));
			OrgAdminControlPanel.Add(commandBar);
			OrgAdminMenu.Add(commandBar);
			commandBar.Add(OrgAdminCommands["branding"]);

			// Help
			commandBar = new CommandBar("help", _("MSGID_193"));
			// As on the ISP side, help goes into the menu only.
			OrgAdminMenu.Add(commandBar);
			commandBar.Add(OrgAdminCommands["about", "general_help_org"]);
		}

		/// <summary>
		/// Shared help topic id for the three help URL builders below, which differ only in how
		/// they construct ContextHelp.
		/// </summary>
		static private string HelpId = "online_help";

		/// <summary>
		/// Returns the href of the anchor that ContextHelp builds for the help id, passing false as
		/// the second argument. getResellerHelpURL passes true instead, and getOrgHelpURL uses the
		/// one-argument constructor.
		/// </summary>
		public static string getISPHelpURL()
		{
			Minonex.Lib.UI.IContextHelp objHelp = new Minonex.Lib.UI.ContextHelp(HelpId, false);
			return objHelp.getAnchor().HRef;
		}

		public static string getResellerHelpURL()
		{
			Minonex.Lib.UI.IContextHelp objHelp = new Minonex.Lib.UI.ContextHelp(HelpId, true);
			return objHelp.getAnchor().HRef;
		}

		public static string getOrgHelpURL()
		{
			Minonex.Lib.UI.IContextHelp objHelp = new Minonex.Lib.UI.ContextHelp(HelpId);
			return objHelp.getAnchor().HRef;
		}

		/// <summary>
		/// Determins if the user can change the password.
		/// Autologged in users cannot change their password.
		/// </summary>
		public static bool CanChangePassword()
		{
			return !ConnectionManager.IsAutoLoggedIn;
		}

		/// <summary>
		/// Filled by PrepareISPAdmin. CommandMenu turns a bar from these into a navigation group by
		/// walking its items.
		/// </summary>
		public CommandCollection ISPAdminCommands;
		public CommandBar ISPAdminMenu;
		public CommandBar ISPAdminControlPanel;


		public CommandCollection OrgAdminCommands;
		public CommandBar OrgAdminMenu;
		public CommandBar OrgAdminControlPanel;

		/// <summary>
		/// Looks up a key in the global localized strings. Every command and bar name in this class
		/// goes through it, so Name holds display text, not the key.
		/// </summary>
		public string _(string str)
		{
			return Minonex.Lib.UI.I18N.GlobalStrings.GetString(str);
		}
	}
}
