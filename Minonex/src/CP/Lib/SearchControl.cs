/*
 * Builds a search form (a label, a text box and a button inside a bordered panel) and raises this
 * control's Click and SearchTextChanged events when posted back. The button's onclick calls the
 * client function PostSearch, which posts back with the button as event target only when the text
 * is not blank; that postback reaches OnSearchClick through ServerClick and then the Click
 * subscribers. The text box's TextChanged goes the same way through OnSearchTextChanged.
 * CurrentValue and RenderSearchForm share m_SearchValue, so a value set before the children exist
 * is copied into the text box when they are built. At PreRender, Enter-key handling is attached
 * and the page scripts are registered.
 */
namespace Minonex.CP.Lib {
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Runtime.CompilerServices;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    using Minonex.Lib.UI;
    using Minonex.Lib.UI.I18N;
    using Minonex.Lib.UI.Controls;
    using Table = System.Web.UI.WebControls.Table;


    /// <summary>
    /// Search box. The client-side script blocks empty or blank searches, and the Enter key in the
    /// text box clicks the search button.
    /// </summary>
    public class SearchControl : WebControl, INamingContainer, IGlobalization
    {
        public string _(string str)
        {
            return GlobalStrings.GetString(str);
        }

        public SearchControl()
        {
            // The label text is translated once, here, and RenderSearchForm copies it into the
            // label.
            SEARCH_LABEL_STRING = _("MSGID_1BC8F9E5") ;
            // This ID is the prefix of the client ids built into the button's onclick script in
            // RenderSearchForm.
            ID = "GlobalSearchControl";
            Layout = ControlLayout.HORIZONTAL;
        }

        /// <summary>
        /// The getter builds the child controls first, so the posted text box value is read rather
        /// than a stale field.
        /// </summary>
        public String CurrentValue
        {
            get
            {
                EnsureChildControls();

                m_SearchValue = m_SearchText.Text;
                return m_SearchValue;
            }
            set
            {
                // When the text box already exists, it is updated too. Otherwise the value waits
                // in m_SearchValue, which RenderSearchForm copies into the box.
                m_SearchValue = value;
                if (m_SearchText != null)
                    m_SearchText.Text = value;
            }
        }

        // event registration
        public event System.EventHandler Click
        {
            // Synchronized add and remove lock on the instance, so concurrent subscriptions cannot
            // lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                ClickEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                ClickEvent -= value;
            }
        }

        // event registration
        public event System.EventHandler SearchTextChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                SearchTextChangedEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                SearchTextChangedEvent -= value;
            }
        }

        // event triggering
        protected void OnSearchClick(Object sender, EventArgs args)
        {
            // With no subscribers, the event is silently dropped. Subscribers receive this control
            // as sender, not the inner button or text box.
            if (ClickEvent != null)
                ClickEvent(this, args);
        }

        /// <summary>
        /// Raised through the text box's TextChanged, which fires on a postback when the posted
        /// text differs from the previous value.
        /// </summary>
        protected void OnSearchTextChanged(Object sender, EventArgs args)
        {
            if (SearchTextChangedEvent != null)
                SearchTextChangedEvent(this, args);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Set at PreRender so the handler exists on every render. OnSearchEnter is the
            // function registered below.
            m_SearchText.Attributes["onkeydown"] = "javascript: return OnSearchEnter();";

            RegisterJavaScript();
        }

        protected virtual void RegisterJavaScript()
        {
            // The script is registered once per page, even when several search controls are on it.
            if (Page.IsStartupScriptRegistered("OnSearchEnter"))
                return;

            // Enter clicks the real button, so its onclick check runs before any postback.
            string searchPostScript = String.Format("document.getElementById('{0}').click();return false;", m_SearchButton.ClientID);

            // Only keyCode 13, Enter, is intercepted. It clicks the button and returns false so
            // the browser does not submit the form itself. Every other key returns true and types
            // normally.
            string script = "<script language=\"javascript\"><!--\n" +
            "function OnSearchEnter() {\n" +
                "    if (window.event && window.event.keyCode == 13) {\n" +
                "        " + searchPostScript + "\n" +
                "    } else {\n" +
                "        return true;\n" +
                "    }\n" +
            "}\n" +
            "// --></script>";

            Page.RegisterStartupScript("OnSearchEnter", script);

            // PostSearch is registered under its own key, so it is added once per page,
            // independently of the Enter script.
            if (!Page.IsClientScriptBlockRegistered("CheckEmptySearchBox"))
            {
                Page.RegisterClientScriptBlock("CheckEmptySearchBox", PostWhenNonEmptyScript);
            }
        }


        protected override void CreateChildControls()
        {
            // All child controls come from the virtual RenderSearchForm, so a subclass can replace
            // the layout.
            RenderSearchForm();
        }

        protected virtual void RenderSearchForm()
        {

            Panel SearchLayoutPanel = new Panel();
            Controls.Add(SearchLayoutPanel);
            SearchLayoutPanel.CssClass = "searchbox-content";
            SearchLayoutPanel.Width = Width;
            SearchLayoutPanel.BorderWidth = Unit.Pixel(1);
            SearchLayoutPanel.BorderStyle = BorderStyle.Solid;

            Table SearchLayoutTable = new Table();
            SearchLayoutTable.Width = Unit.Percentage(100);
            SearchLayoutTable.CellPadding = 2;
            SearchLayoutTable.CellSpacing = 0;
            SearchLayoutTable.BorderWidth = Unit.Pixel(0);
            SearchLayoutPanel.Controls.Add(SearchLayoutTable);

            TableRow SearchLayoutTableRow1 = new TableRow();
            SearchLayoutTable.Rows.Add(SearchLayoutTableRow1);
            TableCell SearchLayoutCell1 = new TableCell();
            SearchLayoutTableRow1.Cells.Add( SearchLayoutCell1 );
            EncLabel SearchLabel = new EncLabel();
            SearchLabel.CssClass = "subhead" ;
            SearchLabel.Text = SEARCH_LABEL_STRING ;
            SearchLayoutCell1.Controls.Add(SearchLabel);


            TableRow SearchLayoutTableRow2 = new TableRow();
            SearchLayoutTable.Rows.Add(SearchLayoutTableRow2);
            TableCell SearchLayoutCell21 = new TableCell();
            SearchLayoutTableRow2.Cells.Add( SearchLayoutCell21 );
            m_SearchText = new TextBox() ;
            SearchLayoutCell21.Controls.Add(m_SearchText);
            m_SearchText.Width = Unit.Percentage(100);
            // The box accepts at most 15 characters on the client.
            m_SearchText.MaxLength = 15;
            m_SearchText.ID = "GlobalSearchText";
            // This carries a value set through CurrentValue before the children were built.
            m_SearchText.Text = m_SearchValue;
            m_SearchText.CssClass = "sidebar-textfield" ;
            m_SearchText.TextChanged += new System.EventHandler(OnSearchTextChanged) ;

            TableCell SearchLayoutCell22 = new TableCell();
            SearchLayoutTableRow2.Cells.Add( SearchLayoutCell22 );

            // Add a Panel so that it floats to the right.
            Panel SearchBoxPanel = new Panel();
            SearchBoxPanel.CssClass = "float-right";

            m_SearchButton = new HtmlButton();
            m_SearchButton.ID = "DoGlobalSearch";
            m_SearchButton.InnerText = _("MSGID_304E911A");
            // The button validates when clicked, but its onclick always returns PostSearch's
            // result, so posting happens through PostSearch's __doPostBack.
            m_SearchButton.CausesValidation = true;
            m_SearchButton.ServerClick += new System.EventHandler(OnSearchClick);
            m_SearchButton.Attributes.Add("class", "button-small");

            // With the default IDs this gives
            // PostSearch('GlobalSearchControl_GlobalSearchText','GlobalSearchControl$DoGlobalSearch'):
            // the first is the element id read for the text, the second the postback target that
            // raises the button's ServerClick.
            string searchButtonScript
                = String.Format("javascript: return PostSearch('{0}_{1}','{0}${2}'); ", ID, m_SearchText.ID, m_SearchButton.ID);
            m_SearchButton.Attributes.Add("onclick", searchButtonScript);
            SearchBoxPanel.Controls.Add(m_SearchButton);
            SearchLayoutCell22.Controls.Add(SearchBoxPanel);
        }

        private string PostWhenNonEmptyScript
        {
            get
            {
                // The script is built once per instance and reused, because it embeds the
                // translated alert text.
                if (m_PostWhenNonEmptyScript != null)
                    return m_PostWhenNonEmptyScript ;

                string script = "<script language=\"javascript\"><!--\n";
                script += "function PostSearch(searchBoxId, searchEventTarget) {\n";
                script += "\t   var searchTextBox = document.getElementById(searchBoxId);\n";
                script += "\t   var searchText = searchTextBox.value;\n";
                // Posts back only when the text is not empty and is not all spaces. N spaces split
                // into N+1 parts, which is the same as the length plus one.
                script += "\t   if (searchTextBox.value != \"\" && searchText.split(' ').length != (searchTextBox.value.length + 1))\n ";
                script += "\t       __doPostBack(searchEventTarget,''); \n ";
                script += "\t   else  \n ";
                // The alert is shown instead of posting when the box is empty or all spaces.
                script += "\t       alert(\"" + _("MSGID_A9537A5") + "\"); \n ";
                script += "}\n";
                script += "// --></script>";
                m_PostWhenNonEmptyScript = script;
                return m_PostWhenNonEmptyScript ;
            }
        }

        /// <summary>
        /// Adds a required-field check on the given text control by its ID, so that control must
        /// already have an ID.
        /// </summary>
        protected virtual void AddValidators(TableCell cell, Control text_control)
        {
            RequiredFieldValidator validator;
            validator = new RequiredFieldValidator();
            validator.EnableClientScript = true;
            validator.ControlToValidate = text_control.ID;
            validator.ErrorMessage = _("MSGID_44C5B8D");
            validator.Visible = true;
            cell.Controls.Add(validator);
            // Display None means the validator shows nothing inline. Its message can appear only
            // in a validation summary.
            validator.Display = ValidatorDisplay.None;
        }

        public enum ControlLayout
        {
            VERTICAL = 0,
            /// <summary>
            /// Only the value is stored. RenderSearchForm draws the same layout whatever it is set
            /// to.
            /// </summary>
            HORIZONTAL = 1,
        }

        private string SEARCH_LABEL_STRING;
        /// <summary>
        /// Holds the search text between CurrentValue and the text box. The getter refreshes it
        /// from the box.
        /// </summary>
        private string m_SearchValue;
        /// <summary>
        /// Cache for PostWhenNonEmptyScript. Null until the property is first read.
        /// </summary>
        private string m_PostWhenNonEmptyScript ;     // script blocks
        private System.Web.UI.WebControls.TextBox  m_SearchText ;
        private System.Web.UI.HtmlControls.HtmlButton  m_SearchButton ;
        public ControlLayout Layout;
        /// <summary>
        /// Backing delegates for the Click and SearchTextChanged events. They are null while no
        /// handler is attached.
        /// </summary>
        private System.EventHandler ClickEvent;
        private System.EventHandler SearchTextChangedEvent;
    }
}
