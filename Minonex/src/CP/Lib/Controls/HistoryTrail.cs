/*
 * Renders a breadcrumb trail of hyperlinks for the current page. A trail is a string of segments
 * joined by ':', where each segment is "name;url". GetTrail builds it by walking up
 * Globals.SiteMap from the page's node. Static trails are cached per URL in a table kept in
 * Globals.LoginLevelData, and the last trail shown is kept there too, for pages that have no trail
 * of their own. CreateChildControls builds the links and labels, and OnPreRender then replaces
 * $name$ tokens in their text with values stored under those names.
 */
namespace Minonex.CP.Lib.Controls {
    using System;
    using System.Text;
    using System.Collections;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Minonex.Lib.UI;
    using Minonex.Lib.UI.I18N;

    public class HistoryTrail : WebControl, IGlobalization
    {
        private string _trail = null;
        private string _separator;
        private string _url = null;
        /// <summary>
        /// When true, the final segment is rendered as a HyperLink instead of a plain Label.
        /// </summary>
        private bool _lastelementislink = false;
        /// <summary>
        /// Set by GetTrail when the site map node has DynamicTrail, so that the trail is not cached
        /// by URL.
        /// </summary>
        private bool _dynamictrail = false;

        public HistoryTrail() : base()
        {
            _trail = "";
            _separator = " > ";
        }

        public HistoryTrail(string url, bool lastelementislink) : this()
        {
            _url = url;
            _lastelementislink = lastelementislink;
        }

        public string Separator
        {
            set
            {
                _separator = value;
            }
            get
            {
                return _separator;
            }
        }

        /// <summary>
        /// Holds the last trail this control rendered. Dynamic trails extend it, and pages without
        /// a trail of their own fall back to it.
        /// </summary>
        private static string CurrentTrail
        {
            get
            {
                return Globals.LoginLevelData["HTrailCtrlCurrentTrail"] as String;
            }
            set
            {
                Globals.LoginLevelData["HTrailCtrlCurrentTrail"] = value;
            }
        }

        /// <summary>
        /// Created on first access and stored back, so later reads get the same table instance.
        /// </summary>
        private static Hashtable UrlToTrailHash
        {
            get
            {
                Hashtable ht = Globals.LoginLevelData["HTrailCtrlUrlToTrail"] as Hashtable;
                if (ht == null)
                {
                    ht = new Hashtable();
                    Globals.LoginLevelData["HTrailCtrlUrlToTrail"] = ht;
                }

                return ht;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            if (_url == null)
            {
                // Lowercasing the path makes the cache key and the site map lookup the same
                // whatever casing the request used.
                _url = Context.Request.FilePath.ToLower();
            }

            _trail = UrlToTrailHash[_url] as string;
            if (_trail == null)
            {
                _trail = GetTrail(_url);
                // Only non-empty static trails are cached, because a dynamic trail depends on
                // CurrentTrail and would differ between visits.
                if (!_dynamictrail && _trail != null && _trail != "")
                {
                    lock (GetType())
                    {
                        // Checked again inside the lock because another request may have added the
                        // key since the lookup, and Hashtable.Add throws on a duplicate key.
                        if (!UrlToTrailHash.ContainsKey(_url))
                        {
                            UrlToTrailHash.Add(_url, _trail);
                        }
                    }
                }
            }

            if ((_trail == "") || (_trail == null))
            {
                _trail = CurrentTrail;
                if (_trail == null)
                {
                    // With no trail at all, an empty Label is the only child and no segments are
                    // built.
                    this.Controls.Add(new Label());
                    return;
                }
                else
                {
                    // A trail borrowed from the previous page is shown whole, so its last segment
                    // stays clickable.
                    _lastelementislink = true;
                }
            }

            // Stored so that the next page can extend this trail or fall back to it.
            CurrentTrail = _trail;
            int i;
            // For example, "Home;/h:Users;/u" splits into two segments. The loop makes a Home link
            // to /h followed by a separator, and the last segment, Users, is handled below.
            string[] ar = _trail.Split(':');
            for (i = 0; i < (ar.Length - 1); i++)
            {
                String[] _trail = ar[i].Split(';');
                HyperLink link = new HyperLink();
                link.CssClass = "Link";
                link.Text = _trail[0];
                link.NavigateUrl = _trail[1];
                this.Controls.Add(link);
                Label separator = new Label();
                // Each separator Label is encoded; the names and URLs are not.
                separator.Text = HtmlUtil.Encode(_separator);
                this.Controls.Add(separator);
            }

            string[] last = ar[ar.Length - 1].Split(';');
            if (_lastelementislink)
            {
                HyperLink link = new HyperLink();
                link.CssClass = "Link";
                link.Text = last[0];
                link.NavigateUrl = last[1];
                this.Controls.Add(link);
            }
            else
            {
                Label last_label = new Label();
                last_label.CssClass = "Label";
                last_label.Text = last[0];
                this.Controls.Add(last_label);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if ((_trail == "") || (_trail == null))
            {
                return;
            }

            // Replace variables paths
            ArrayList vars = getVars(_trail, '$');
            int i;
            string replaceText = null;
            // Tokens are collected from the whole trail string, URLs included, but only the Text
            // of the child links and labels is rewritten. The separator labels are scanned as
            // well.
            foreach (string strVar in vars.ToArray(typeof(string)))
            {
                // replace $var$
                string searchValue = "$" + strVar + "$";
                // If the key holds no string, the value is null and String.Replace removes the
                // token.
                string valueToReplace = (string)Globals.LoginLevelData[strVar];
                for (i = 0; i < this.Controls.Count; i++)
                {
                    if (this.Controls[i] is HyperLink)
                    {
                        HyperLink hyperlink = (HyperLink)this.Controls[i];
                        replaceText = hyperlink.Text.Replace(searchValue, valueToReplace);
                        if (!string.Equals(replaceText, hyperlink.Text))
                        {
                            hyperlink.Text = replaceText;
                        }
                    }
                    else if (this.Controls[i] is Label)
                    {
                        Label label = (Label)this.Controls[i];
                        replaceText = label.Text.Replace(searchValue, valueToReplace);
                        if (!string.Equals(replaceText, label.Text))
                        {
                            label.Text = replaceText;
                        }
                    }
                }
            }
        }


        // expects str to be of the format: "hello$param1$how are you$param2$" where $ is the separator
        private ArrayList getVars(string str, char separator)
        {
            string my_copy = string.Copy(str);
            ArrayList toRet = new ArrayList();
            while (my_copy.IndexOf(separator) != -1)
            {
                // For example, with "A$x$;B": startIndex is 1, the remainder is "x$;B", len is 1,
                // the variable is "x", and the string continues from index 4 as ";B".
                int startIndex = my_copy.IndexOf(separator);
                string my_copy_sub = my_copy.Substring(startIndex + 1);
                int len = my_copy_sub.IndexOf(separator);
                string var = my_copy.Substring(startIndex + 1, len /*ends at param + 1 separator*/);
                toRet.Add(var);
                my_copy = my_copy.Substring(startIndex + len + 2 /* starts after $*/);
            }

            return toRet;
        }

        private string GetTrail(string url)
        {
            string trail = null;
            string prevname = "";
            string prevurl = "";
            bool first = true;

            // Returns null when the URL has no site map node, which lets the caller fall back to
            // CurrentTrail.
            Node node = Globals.SiteMap.GetNode(url);
            if (node == null)
            {
                return trail;
            }

            if (node.DynamicTrail)
            {
                _dynamictrail = true;
                // A BotNav node with DynamicTrail repeats the current trail unchanged. Other
                // dynamic nodes append their own segment to it, or start a new trail when it is
                // empty.
                if (node.BotNav)
                {
                    trail = CurrentTrail;
                }
                else if (string.IsNullOrEmpty(CurrentTrail))
                {
                    trail = node.Name + ";" + node.Url;
                }
                else
                {
                    trail = CurrentTrail + ":" + node.Name + ";" + node.Url;
                }

                return trail;
            }

            do
            {
                if (first)
                {
                    // On the first pass, a BotNav node is replaced by its parent, so the trail
                    // ends at the parent. A missing parent gives no trail.
                    if (node.BotNav)
                    {
                        node = node.Parent;
                        if (node == null)
                        {
                            return null;
                        }
                    }
                }
                // Nodes with an empty name add no segment, and a node repeating the last added
                // name and URL is skipped.
                if (node.Name != null && node.Name != "")
                {
                    if (first)
                    {
                        trail = node.Name + ";" + node.Url;
                        first = false;
                    }
                    else if ((prevname != node.Name) || (prevurl != node.Url))
                    {
                        // Ancestors are prepended as the walk climbs, so the trail reads from the
                        // root down. For example, Edit under Users under Home gives
                        // "Home;/h:Users;/u:Edit;/e".
                        trail = node.Name + ";" + node.Url + ":" + trail;
                    }
                    prevname = node.Name;
                    prevurl = node.Url;
                }

                node = node.Parent;
            }
            while (node != null);

            return trail;
        }

        /// <summary>
        /// Looks up a localized string by its message ID through GlobalStrings.
        /// </summary>
        public string _(string str)
        {
            return GlobalStrings.GetString(str);
        }
    }
}
