/*
 * Builds a shortcut table of parent actions for one virtual service. A single untitled section
 * holds one group for each component whose frontend plugin supplies at least one parent action
 * link. Each link becomes a VSCShortCut that renders as a VSCLinkButton. The button keeps the
 * link's URL and both component keys in ViewState, so the shared click handler can read them from
 * the sender on postback.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.ShortCut;
using Minonex.Lib.UI.I18N;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.WVH;
using Minonex.CP.services;

namespace Minonex.CP.ispadmin.sites
{
    /// <summary>
    /// Summary description for ParentActionsShortcuts.
    /// </summary>
    public class ParentActionsShortcuts : ShortCutTable, IGlobalization
    {
        public ParentActionsShortcuts(VirtualServiceInfo vsinfo, EventHandler eventHandler)
        {
            Title = String.Format(_("MSGID_37"/*Online Services for {0}*/), _(vsinfo.VirtualService.ServiceDisplayName));

            // A single section with a null title collects every group.
            ShortCutSection section = new ShortCutSection(null);

            Sections.Add(section);

            IVirtualServiceComponent virtualServiceComponent;
            ShortcutLink[] parentActionUrls;
            ShortCutGroup group;
            ServiceComponentKey sckey;
            VirtualServiceComponentKey vsckey;

            foreach (VirtualServiceComponentData virtualServiceComponentData in vsinfo.VirtualServiceComponents)
            {
                virtualServiceComponent = ServiceManager.GetVirtualServiceComponent(virtualServiceComponentData);

                // Components without a frontend plugin, or with no parent action links, are
                // skipped, so no group is ever empty.
                if (virtualServiceComponent != null)
                {
                    parentActionUrls = virtualServiceComponent.ParentActionURLs;

                    if (parentActionUrls != null && parentActionUrls.Length != 0)
                    {
                        group = new ShortCutGroup(virtualServiceComponent.IconURL, _(virtualServiceComponentData.DisplayName), null);

                        foreach (ShortcutLink currentUrl in parentActionUrls)
                        {
                            sckey = virtualServiceComponentData.ServiceComponentID;
                            vsckey = virtualServiceComponentData.VirtualServiceComponentID;
                            // Every shortcut in a group carries the same two keys, those of its
                            // component, plus its own URL and text.
                            group.ShortCuts.Add(new VSCShortCut(currentUrl.Text, currentUrl.Url, sckey, vsckey, eventHandler));
                        }

                        section.Groups.Add(group);
                    }
                }
            }
        }

        /// <summary>
        /// Explicit interface implementation that forwards translation to the base class's _
        /// method.
        /// </summary>
        string IGlobalization._(string text)
        {
            return base._(text);
        }

    }

    #region VSCShortCut

    class VSCShortCut : ShortCut
    {
        VSCLinkButton m_Button;

        public VSCShortCut(String title, String url, ServiceComponentKey sckey, VirtualServiceComponentKey vsckey, EventHandler handler)
            : base(title, url)
        {
            m_Button = new VSCLinkButton();
            m_Button.Text = Title;
            m_Button.Click += handler;
            m_Button.Url = url;
            m_Button.SCKey = sckey;
            m_Button.VSCKey = vsckey;
        }

        /// <summary>
        /// Returns the link button instead of a plain link, so a click posts back and raises the
        /// handler passed in.
        /// </summary>
        public override Control Render()
        {
            return m_Button;
        }

    }

    /// <summary>
    /// Values are kept in ViewState so that they are still there when the postback raises the Click
    /// event.
    /// </summary>
    class VSCLinkButton : LinkButton
    {
        public ServiceComponentKey SCKey
        {
            get { return (ServiceComponentKey)ViewState["ServiceComponentKey"]; }
            set { ViewState["ServiceComponentKey"] = value; }
        }

        public VirtualServiceComponentKey VSCKey
        {
            get { return (VirtualServiceComponentKey)ViewState["VirtualServiceComponentKey"]; }
            set { ViewState["VirtualServiceComponentKey"] = value; }        
        }

        public string Url
        {
            get { return (string)ViewState["Url"]; }
            set { ViewState["Url"] = value; }
        }


    }

    #endregion
}
