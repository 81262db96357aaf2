/*
 * Builds the shared chrome of a control-panel page around its content: banner with logo, top-level
 * navigation, second-level tabs with optional toolbars, history trail with help link, and footer,
 * all chosen by the login's role. The constructor hooks the page error event and the Init and Load
 * events, and those event handlers fill Login from the provisioning-engine connection, so any
 * method that reads Login depends on one of them having run first. SetHtml asks the subclass for a
 * frame, fills its regions in a fixed order (banner, top navigation, frame body, footer) and hands
 * the result to the base page. Unhandled errors are logged, stored as a session error message and
 * redirected. A disabled login or a bad password sends the user to the timed-out page unless the
 * session was auto-logged in, and this check also runs whenever an error message is set.
 */
using System;
using System.Collections;
using System.Reflection;

using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Navigation;
using Minonex.Lib.UI.Controls;


using Minonex.CP.Lib;
using Minonex.CP.Lib.Controls;

using Minonex.WVH;
using Table = System.Web.UI.WebControls.Table;

namespace Minonex.CP.Lib.Pages
{
	/// <summary>
	/// Parent class for user interface pages.
	/// </summary>
	public abstract class NavBaseForm : BaseWebForm
	{
		/// <summary>
		/// These hide the base class members of the same name with new, so base code that reads its
		/// own TopToolBar or HasTopToolBar does not see values assigned here. SetDiveInToolbar
		/// fills them, and the Has flags decide whether the second-level navigation and main canvas
		/// use the toolbar.
		/// </summary>
		public new WebControl TopToolBar = null;
		public new bool       HasTopToolBar;
		public new WebControl BottomToolBar = null;
		public new bool       HasBottomToolBar;

		/// <summary>
		/// Supplies the frame whose Banner, TopNavigation and Footer panels SetHtml fills; it is
		/// called once for each SetHtml call.
		/// </summary>
		protected abstract IBasePageFrame CreateBasePageFrame( );

		/// <summary>
		/// Passed as the target of every top-level navigation link; null by default.
		/// </summary>
		protected virtual string DefaultTarget
		{
			get
			{
				return null;
			}
		}

		public NavBaseForm( ) : base( )
        {
			// +++ Globally unhandled exceptions
			Error += new System.EventHandler( HandleUnhandledExceptions );			
		    // In unify mode the title comes from the localized message table, otherwise it is the
		    // fixed product name; CreateChildControls later replaces either value with a
		    // role-qualified title.
		    if ( Constants.UNIFY_MODE )
			{
				BrowserTitle = _("MSGID_444");
			}
			else
			{
				BrowserTitle = "Minonex Pro";
			}
            HasTopToolBar    = false;
            HasBottomToolBar = false;

            // The same handler runs on both Init and Load, so Login is available from Init onward
            // and is simply reassigned on Load; ProvEngine caches its connection, so both calls
            // read the same connection object.
            Init += new EventHandler( NavBaseForm_Page_Load );
            Load += new EventHandler( NavBaseForm_Page_Load );
		}
        

        /// <summary>
		/// check the login user is authorized.
		/// </summary>
		/// <exception cref="Exception(accessDenied)">
		/// When this method is called in a page the user is not authorized for.
        /// </exception>
        public void CheckAccess( )
        {
            // The attribute is read from the runtime type, so a SecRoleAccess attribute on the
            // concrete subclass page governs access; a page without it is open to every secondary
            // role.
            SecRoleAccess secRoleAccess = (SecRoleAccess)Attribute.GetCustomAttribute( this.GetType( ), typeof( SecRoleAccess ) );
            if ( secRoleAccess == null )
            {
                return;
            }

            // The plain Exception carries a localized message; if the page does not catch it, it
            // reaches HandleUnhandledExceptions through the Error event.
            if ( !secRoleAccess.CheckAccess( Login.secrole ) )
            {
                throw new Exception( _("MSGID_761") );
            }
        }

        /// <summary>
        /// Empty hook for command events; subclasses override it to act on CommandEventArgs.
        /// </summary>
        public virtual void Action_Handler( Object sender, CommandEventArgs e )
        {
        }


        /// <summary>
        /// Null until the Init or Load handler runs; several methods below dereference it without a
        /// null check and so require it to be set.
        /// </summary>
        public Minonex.WVH.LoginInfo Login = null;
        /// <summary>
        /// Both values are handed to the HistoryTrail control built in RenderHistoryTrailAndHelp.
        /// </summary>
        protected String HistoryTrailUrl = null;
        protected bool RenderEntireHistoryTrailAsLinks = false;

        private void NavBaseForm_Page_Load( object sender, EventArgs e )
        {
            // The cast requires the connection to implement ILogin; otherwise an
            // InvalidCastException is thrown during Init.
            Login = ( (ILogin) ProvEngine ).Login;
        }

        /// <summary>
        /// Default returns null; subclasses override to supply a user list.
        /// </summary>
        public virtual String [ ] GetUserList( )
        {
            return null;
        }
        #region Unhandled Exceptions
        /// <summary> 
        /// Processes unhandled exceptions. Logs to stateServer to ensure
        /// that this event is logged.
        /// </summary>
        private void HandleUnhandledExceptions( object sender, System.EventArgs e )
        {
            // Any failure inside this handler, including a failing redirect or a null Login, drops
            // to the outer catch, which tries a plain redirect to the error page; the inner empty
            // catch keeps the error handler itself from throwing.
            try 
            {
                // Server.GetLastError returns the exception that raised the page Error event.
                Exception ex = Server.GetLastError( );
                Minonex.Lib.LocalLog.Log( "Unhandled exception cought in NavBaseForm: {0}", ex.Message );

                // Set a TEMPORARY error message, for a friendlier 
                // '/login/UnhandledException.aspx' page.
                SetSessionErrorMessage( "Operation Failed", ex );

                // tell the server that we've handled this exception.
                Server.ClearError( );

                // Runs before the normal redirect so that disabled-login and bad-password errors
                // go to the timed-out page instead.
                processSessionInvalidationExceptions( ex );

                // Bug: 13759
                // Only redirect to the domain.aspx page.  If the exception occurred on some
                // other page, just go back to the same page, so the user doesn't get lost.
                string domainDotAspxPath = Globals.CurrentRootPath;
                // The comparison is exact and case-sensitive: with a root path of "/cp", only
                // "/cp", "/cp/", "/cp/default.aspx" and "/cp/home.aspx" take the error-page
                // branch, and any other page is sent back to the root.
                string requestedFile     = Request.Path;
                // A failure on the root page itself goes to the error page, because redirecting to
                // the root again could repeat the same failure; failures elsewhere return the user
                // to the root.
                if (   domainDotAspxPath == requestedFile
                    || domainDotAspxPath + "/" == requestedFile
                    || domainDotAspxPath + "/default.aspx" == requestedFile 
					|| domainDotAspxPath + "/home.aspx" == requestedFile )
                {
                    // ISPCss is the default for ISPADMIN and for any role not listed in the
                    // switch.
                    string cssFileType = "ISPCss";
                    switch ( Login.role )
                    {
                        case LoginRole.RESELLER:
                            cssFileType = "ResellerCss";
                            break;
                        case LoginRole.ORGANIZATION:
                            cssFileType = "OrganizationCss";
                            break;
                        case LoginRole.USER:
                            cssFileType = "UserCss";
                            break;
                    }
                    // The stylesheet key is URL-encoded into the query so the error page can style
                    // itself for the user's role.
                    Response.Redirect(Globals.ApplicationPath + "/login/UnhandledException.aspx" 
                                        +"?CssFileType=" + HtmlUtil.UrlEncode( cssFileType ), 
                                      true );                    
                }
                else
                {
                    Response.Redirect( Globals.CurrentRootPath, true );
                }
            }
            catch ( System.Exception )
            {
                // Last resort without the CssFileType parameter; if even this redirect fails, the
                // error is swallowed.
                try 
                {
                    Response.Redirect( Globals.ApplicationPath + "/login/UnhandledException.aspx", true );
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Acts only on UserLoginDisabledException or BadUserPasswordException; a null exception
        /// matches neither is test, so callers such as RequireRole that pass null are unaffected.
        /// </summary>
        private void processSessionInvalidationExceptions( Exception exc )
        {
            // Auto-logged-in sessions are left alone; only a direct login is forced out to the
            // timed-out page.
            if ( exc is UserLoginDisabledException || exc is BadUserPasswordException )
            {
                //Not auto-login and the account is now disabled.
                if (!Globals.IsAutoLoggedIn)
                {
                    //Must logout of the session, can't continue usage of Panel after some Provisioning operations.
                    Minonex.Lib.LocalLog.Log( "Timeout in the frontend" );
                    if ( exc is UserLoginDisabledException )
                        Minonex.Lib.LocalLog.Log( "Timeout happened because of UserLoginDisabledException: {0}", exc.Message );
                    if ( exc is BadUserPasswordException )
                        Minonex.Lib.LocalLog.Log( "Timeout happened because of BadUserPasswordException: {0}", exc.Message );
                    // The exception message is URL-encoded into the query string, and passing true
                    // to Redirect ends the current response.
                    Response.Redirect( Globals.ApplicationPath + "/timedout.aspx?timedOut=true&message=" 
                                            + HtmlUtil.UrlEncode( exc.Message ), true );
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns the role's stylesheet path. ISPADMIN gets the fixed ISP stylesheet; other roles
        /// are looked up through BrandingHelper by a role-named key.
        /// </summary>
        protected string _getCSSFile()
        {
            string cssFile;
            if ( Login.role.Equals( LoginRole.ISPADMIN ) ) // ispadmin
            {
                string appPath = base.GetApplicationPath( );
                cssFile = appPath + "/brandingfiles/isp/isp_standard.css";
            }
            else
            {
                string cssName = "";
                // The lookup is given an empty search path, and a role outside the switch passes
                // an empty key.
                string [ ] searchPath = { };
                switch ( Login.role )
                {
                    case LoginRole.RESELLER:
                        cssName = "ResellerCss";
                        break;
                    case LoginRole.ORGANIZATION:
                        cssName = "OrganizationCss";
                        break;
                    case LoginRole.USER:
                        cssName = "UserCss";
                        break;
                } // switch

                cssFile = BrandingHelper.getInstance( ).GetBrandingFile( searchPath, cssName );
            }
            return cssFile;
        }

        /// <summary>
        /// CSS files are collected before the base class builds the child controls.
        /// </summary>
        protected override void CreateChildControls( )
        {
            SetupCssFiles( );
            String roleStr = this.RoleToString( Login.role );
            // Either branch replaces the constructor's title with one that names the role, e.g.
            // outside unify mode a reseller gets "Minonex Pro - " followed by the reseller text
            // from RoleToString.
            if ( Constants.UNIFY_MODE )
            {
                if ( Login.role == LoginRole.ISPADMIN )
                {
                    BrowserTitle = String.Format( _("MSGID_236C49B4"), roleStr );
                }
                else
                {
                    BrowserTitle = String.Format( _("MSGID_355CA3B7"), roleStr );
                }
            }
            else
            {
                BrowserTitle = "Minonex Pro - " + roleStr;
            }
            base.CreateChildControls( );
        }

        /// <summary>
        /// Order matters because later stylesheets override earlier ones: ISP standard first, then
        /// base layout and the blue styles, then the role's branding file.
        /// </summary>
        protected virtual void SetupCssFiles( )
        {
            CssFiles.Add( GetApplicationPath( ) + "/brandingfiles/isp/isp_standard.css" );
            CssFiles.Add( Globals.CssPath + "/base_layout.css" );
            CssFiles.Add( Globals.CssPath + "/styles/blue/styles.css" );
            // ISPADMIN is skipped because _getCSSFile would return the same ISP standard file that
            // was already added first.
            if ( !Login.role.Equals( LoginRole.ISPADMIN ) )
            {
                CssFiles.Add( _getCSSFile( ) );
            }
        }

        /// <summary>
        /// Returns the user name inside a one-cell HTML table, or an empty string before Login is
        /// set.
        /// </summary>
        public virtual string getHeader()
        {
            if ( Login == null )
            {
                return "";
            }
            String sHeader = Login.user;
            // For auto-logged-in sessions a second line names the working domain (reseller,
            // organization) or working user (user); ISPADMIN gets no second line.
            if ( ConnectionManager.IsAutoLoggedIn )
            {
                string subHeader = null;
                switch ( Login.role )
                {
                    case LoginRole.RESELLER:
                        subHeader = String.Format( _("MSGID_971"), Globals.WorkingDomain );
                        break;
                    case LoginRole.ORGANIZATION:
                        subHeader = String.Format( _("MSGID_1083"), Globals.WorkingDomain );
                        break;
                    case LoginRole.USER:
                        subHeader = String.Format( _("MSGID_549"), Globals.WorkingUsername );
                        break;
                }
                if ( subHeader != null )
                {
                    sHeader += "<br>" + subHeader;
                }
            }
            return "<table border=0 cellpadding=0 cellspacing=0><tr border=0>" + 
                   "<td align=right border=0><b>" + sHeader + "</b></td></tr></table>";
        }

        /// <summary>
        /// Empty string when no login is set yet, otherwise the primary role's enum name.
        /// </summary>
        protected virtual string getRole()
        {
            if ( Login == null )
            {
                return "";
            }
            return Login.role.ToString( );
        }

        /// <summary>
        /// Same as getRole but for the secondary role.
        /// </summary>
        protected virtual string getSubRole()
        {
            if ( Login == null )
            {
                return "";
            }
            return Login.secrole.ToString( );
        }

        /// <summary>
        /// Maps each of the four primary roles to localized text; any other value yields an empty
        /// string.
        /// </summary>
        protected String RoleToString( LoginRole role )
        {
            switch ( role )
            {
                case LoginRole.ISPADMIN:
                    return _("MSGID_878");
                case LoginRole.RESELLER:
                    return _("MSGID_1012");
                case LoginRole.ORGANIZATION:
                    return _("MSGID_541");
                case LoginRole.USER:
                    return _("MSGID_997");
            } 
            return "";
        }

        /// <summary>
        /// One full-width row: the history trail on the left and the context help anchor on the
        /// right. Building HistoryTrail can throw, and PrepareMainCanvas catches that.
        /// </summary>
        private Table RenderHistoryTrailAndHelp()
        {
            Table table = new Table();
            table.CellPadding = 0;
            table.CellSpacing = 0;
            table.Width       = Unit.Percentage( 100 );

            HistoryTrail trail = new HistoryTrail( HistoryTrailUrl, RenderEntireHistoryTrailAsLinks );

            TableRow row = new TableRow( );
            TableCell cell = new TableCell( );
            cell.CssClass = "pageID-home";
            cell.Controls.Add( trail );
            row.Cells.Add( cell );
            cell = new TableCell( );
            cell.CssClass = "icon-help-page";
            cell.Controls.Add( Help.getAnchor( ) );
            row.Cells.Add( cell );
            table.Rows.Add( row );

            return table;
        }

        /// <summary>
        /// The regions are filled in a fixed order. The input content reaches the output only
        /// through PrepareFrame, whose default does nothing, so subclasses must override it to
        /// place the content.
        /// </summary>
        public override void SetHtml( Html input )
        {
            IBasePageFrame frame = CreateBasePageFrame( );

            PrepareBannerCanvas( frame.Banner );
            PrepareTopNavigation( frame.TopNavigation );
            PrepareFrame( frame, input );
            PrepareFooter( frame.Footer );

            // The filled frame becomes the whole page body passed to the base SetHtml.
            Html output = new Html();
            output += frame;

            base.SetHtml( output );
        }

        protected virtual void PrepareFrame( IBasePageFrame frame, Html html )
        {
        }

        protected virtual void PrepareFooter( Panel footer )
        {
            // Minonex logo
            Image minonexLogo = new Image( );
            minonexLogo.ImageUrl = Globals.ImagePath + "/power_logo.gif";
            minonexLogo.ImageAlign = ImageAlign.Left;
            footer.Controls.Add( minonexLogo );

            // Copyright
            Label copyright = new Label( );
            copyright.Style.Add( "align", "right" );
            copyright.CssClass = "text-copyright";

            // GetCallingAssembly returns the assembly of the method that called PrepareFooter:
            // through SetHtml that is the assembly holding this class, but a subclass override
            // calling base.PrepareFooter makes it the subclass's assembly.
            Assembly minonexPageAssembly = Assembly.GetCallingAssembly( );
            object[ ] attributes = minonexPageAssembly.GetCustomAttributes( true );

            foreach ( Attribute attribute in attributes )
            {
                AssemblyCopyrightAttribute copyrightAttribute = attribute as AssemblyCopyrightAttribute;
                if ( copyrightAttribute != null )
                {
                    copyright.Text = "<br>" + copyrightAttribute.Copyright;
                }
            }

            footer.Controls.Add( copyright );
        }        

        /// <summary>
        /// Builds the second-level tab bar from the site map, places the top toolbar under it, then
        /// adds the page content inside it.
        /// </summary>
        protected virtual void PrepareSecondLevelNav( Control parent, Html content )
        {
            // Add the toolbar
            String path = this.Context.Request.FilePath.ToLower( );
            // The lower-cased request path is mapped to its site-map node so that tab selection
            // compares against the node's URL; without a node the raw lower-cased path is
            // compared.
            Node node = Globals.SiteMap.GetNode( path );
            if ( node != null ) // will always find a match.
            {
                path = node.Url;
            }
            ArrayList siblings = Globals.SiteMap.SiblingTabs;
            DynamicLabelTabNavigation subNav = new DynamicLabelTabNavigation( );
            foreach ( Node sibling in siblings )
            {
                // A tab is marked current only when its URL equals the resolved path exactly.
                subNav.AddTab( sibling.Name, sibling.Url, sibling.Url == path );
            }
            // The top toolbar and a vertical spacer go before the content controls.
            if ( HasTopToolBar )
            {
                subNav.Controls.Add( TopToolBar );
                subNav.Controls.Add( new SpacerVertical( ) );
            }

            // Add the content
            // We render HTML contents to controls as that is the only way to load UserControls.
            ICollection controls = content.RenderToControls( );
            foreach ( Control control in controls )
            {
                subNav.Controls.Add( control );
            }

            parent.Controls.Add( subNav );
        }

        /// <summary>
        /// Lays out a one-column table: history trail and help, then the backend message summary
        /// above the tabs and content, then the optional bottom toolbar, all centred.
        /// </summary>
        protected virtual void PrepareMainCanvas( Panel parent, Html content )
        {
            // Add sub-navigation and content panel
            Panel subNavAndContentCanvas = new Panel( );
            // The tabs and content are built first and added to the table later, below the message
            // summary.
            PrepareSecondLevelNav( subNavAndContentCanvas, content );

            // Add history trail
            Html mainHtml = new Html( );
            mainHtml.Add( "<table cols=1 cellSpacing=0 cellPadding=10 border=0 width=100%>" );
            // A failure while building the trail or help anchor is replaced by a short label so
            // the rest of the page still renders.
            try
            {
                // Need this clause to catch exception thrown by getting history trail.
                // e.g. does not have right permission to see this page
                mainHtml.Add( "<tr><td valign=bottom>" );
                mainHtml.Add( RenderHistoryTrailAndHelp( ) );
                mainHtml.Add( "</td></tr>" );
            }
            catch
            {
                mainHtml += new EncLabel( "Failed to render history trail" );
            }

            mainHtml.Add( "<tr><td vAlign=top>" );
            // The message summary gets a fixed ID and sits directly above the tabs and content.
            BackendMsgSummary msgSummary = new BackendMsgSummary( );
            msgSummary.ID = "backendMsgSummary";
            mainHtml += msgSummary;
            mainHtml.Add( subNavAndContentCanvas );
            mainHtml.Add( "</td></tr>" );

            // The bottom toolbar row exists only after SetDiveInToolbar received a toolbar whose
            // position is not Top.
            if ( HasBottomToolBar )
            {
                mainHtml.Add( "<tr>" );
                mainHtml.Add( "<td valign=bottom>" );
                mainHtml.Add( BottomToolBar );
                mainHtml.Add( "</td></tr>" );
            }

            mainHtml.Add( "</table>" );
            HtmlUtil.Center( mainHtml );

            // Render html content to controls as that is the only way to load UserControl
            ICollection controls = mainHtml.RenderToControls( );
            foreach ( Control control in controls )
            {
                parent.Controls.Add( control );
            }
        }

        /// <summary>
        /// This is a rail-guard to process session invalidation exceptions when
        /// pages use SetErrorMessage to display an error message.
        /// </summary>
        public sealed override void SetErrorMessage( string msg, Exception exc )
        {
            // Sealed so that no subclass can skip the session check; a disabled-login or
            // bad-password exception redirects here before the message is stored.
            this.processSessionInvalidationExceptions( exc );
            base.SetErrorMessage( msg, exc );
        }
        /// <summary>
        /// This is a rail-guard to process session invalidation exceptions when
        /// pages use SetSessionErrorMessage to display an error message.
        /// </summary>
        public sealed override void SetSessionErrorMessage( string msg, Exception exc )
        {
            // Same guard as SetErrorMessage, applied to messages kept in the session.
            this.processSessionInvalidationExceptions( exc );
            base.SetSessionErrorMessage( msg, exc );
        }

        public void SetDiveInToolbar( WebControl toolbar )
        {
            // Only IEToolbar instances are accepted; null or other controls are ignored. A second
            // call replaces the earlier toolbar in the same position.
            if ( toolbar != null && toolbar is IEToolbar )
            {
                // Top selects the top slot, and any other menu position selects the bottom slot.
                if ( ( (IEToolbar) toolbar ).MenuPosition == IEToolbar.Position.Top )
                {
                    TopToolBar = toolbar;
                    HasTopToolBar = true;
                }
                else
                {
                    BottomToolBar = toolbar;
                    HasBottomToolBar = true;
                }
            }
        }

        /// <summary>
        /// Opened lazily on first access and cached for the life of this page instance.
        /// </summary>
        protected virtual IProvEngineConn ProvEngine
        {
            get
            {
                if ( _ProvEngine == null )
                {
                    _ProvEngine = ConnectionManager.CurrentProvEngine( );
                }
                return _ProvEngine;
            }
        }
        private IProvEngineConn _ProvEngine = null;

        #region SecondLevelNav support

        /// <summary>
        /// Reads the login through the engine instead of the Login field, so it works even before
        /// Init; the as-cast yields null and a NullReferenceException if the engine is not an
        /// ILogin.
        /// </summary>
        protected bool HasRole( SecondaryLoginRole role )
        {
            return ( ProvEngine as ILogin ).Login.HasRole( role );
        }

        /// <summary>
        /// Returns true when the role is held. Otherwise it stores a session error message and
        /// returns false, leaving the caller to stop.
        /// </summary>
        protected bool RequireRole(  SecondaryLoginRole role ) 
        {
            if ( HasRole( role ) )
            {
                return true;
            }

            // The generic message is formatted with the role's name; ECOMMERCE, HELPDESK and
            // RATING replace it with their own messages.
            String errMsg = String.Format(_("MSGID_1134"), role );
            switch ( role ) 
            {
                case SecondaryLoginRole.ECOMMERCE:
                    errMsg = _("MSGID_815");
                    break;

                case SecondaryLoginRole.HELPDESK:
                    errMsg = _("MSGID_1003");
                    break;

                case SecondaryLoginRole.RATING:
                    errMsg = _("MSGID_1135");
                    break;
            }
            // The exception is null, so the session-invalidation check inside
            // SetSessionErrorMessage does nothing.
            SetSessionErrorMessage( errMsg, null );
            return false;
        }


        protected virtual void PrepareTopNavigation( Panel parent )
        {
            parent.Controls.Add( CreateTopLevelNavigationBar( ) );
        }

        /// <summary>
        /// Builds the top-level bar from the site map's top nodes and marks the link whose URL
        /// matches the current page's top-level node.
        /// </summary>
        protected virtual TopLevelNavigationBar CreateTopLevelNavigationBar( )
        {
            TopLevelNavigationBar bar = new TopLevelNavigationBar( );
            ArrayList nodes = Globals.SiteMap.TopLevelNavNodes;

            //only create nav bar if there are at least two nodes.
            if ( nodes.Count > 1 )
            {
                String path = this.Context.Request.FilePath.ToLower( );
                Node node = Globals.SiteMap.GetTopNavNode( path );
                if ( node != null ) // will always find a match
                {
                    path = node.Url;
                }

                if ( nodes == null || nodes.Count == 0 )
                {
                    return bar;
                }
                foreach ( Node n in nodes )
                {
                    // Every link carries DefaultTarget as its target, null unless a subclass
                    // overrides it.
                    bar.AddLink( n.Id, n.Name, n.Url, n.Url == path, DefaultTarget );
                }
            }
            return bar;
        }

        /// <summary>
        /// Builds a one-row banner with logo and banner images as cell backgrounds; with no login
        /// it adds nothing.
        /// </summary>
        protected virtual void PrepareBannerCanvas( Panel parent )
        {
            try
            {
                if ( Login == null )
                {
                    return;
                }

                string[] logoDestArray = _getLogo();
                Table table = new Table();
                table.CellPadding = 0;
                table.CellSpacing = 0;
                table.BorderWidth = Unit.Pixel( 0 );
                table.Width = Unit.Percentage( 100 );
                parent.Controls.Add( table );

                TableRow row = new TableRow( );
                table.Rows.Add( row );

                TableCell logoCell = new TableCell();
                logoCell.CssClass = "ulogo";
                logoCell.Controls.Add( HtmlUtil.nbsp() );
                logoCell.Style.Add( "background-image", 
                                    String.Format( "url({0})", logoDestArray[0] ) );

                TableCell bannerCell = new TableCell();
                bannerCell.Controls.Add( HtmlUtil.nbsp( ) );
                bannerCell.CssClass = "ubanner";
                bannerCell.Style.Add( "background-image", 
                                      String.Format( "url({0})", _getBannerFile( ) ) );

                // The position test ignores case; any value other than right puts the logo first.
                // A role outside the four leaves the position null, which ends in the catch.
                if ( logoDestArray[1].ToLower( ).Equals( "right" ) )
                {
                    row.Cells.Add( bannerCell );
                    row.Cells.Add( logoCell );
                }
                else
                {                
                    row.Cells.Add( logoCell );
                    row.Cells.Add( bannerCell );
                }
            }
            catch ( Exception e )
            {
                // Any failure while building the banner is shown in its place as HTML-encoded
                // error text.
                string msg = String.Format( "Error: {0}", HtmlUtil.Encode( e.Message ) );
                parent.Controls.Add( new LiteralControl( msg ) );
            }
        }

        /// <summary>
        /// ISPADMIN gets a fixed banner image. The other three roles look up a role-named banner
        /// key through BrandingHelper, passing a one-element search array whose entry is null.
        /// </summary>
        private string _getBannerFile()
        {
            string bannerFile = null;
            switch ( Login.role )
            {
                case LoginRole.ISPADMIN:
                    bannerFile =  Globals.ApplicationPath + "/brandingfiles/isp/wwp_ispadmin.gif";
                    break;
                case LoginRole.RESELLER:
                    string logoName = "ResellerBanner";
                    string[] searchPaths = new string[1];
                    bannerFile = BrandingHelper.getInstance().GetBrandingFile( searchPaths, logoName );
                    break;
                case LoginRole.ORGANIZATION:
                    logoName = "OrganizationBanner";
                    searchPaths = new string[1];
                    bannerFile = BrandingHelper.getInstance().GetBrandingFile( searchPaths, logoName );
                    break;
                case LoginRole.USER:
                    logoName = "UserBanner";
                    searchPaths = new string[1];
                    bannerFile = BrandingHelper.getInstance().GetBrandingFile( searchPaths, logoName );
                    break;
            } // switch

            return bannerFile;
        }

        /// <summary>
        /// Get Logo and Logo Position. The first item in returned string array 
        /// is logo file name, and second is logo position - "left" or "right".
        /// </summary>
        private string[] _getLogo()
        {
            String[] logoDestArray = new String[2];

            switch ( Login.role )
            {
                case LoginRole.ISPADMIN:
                    logoDestArray[0] = Globals.ApplicationPath + "/brandingfiles/isp/wwp_logo.gif";
                    logoDestArray[1] = "left";
                    break;
                case LoginRole.RESELLER:
                    // The result array itself is passed as the search path while both of its slots
                    // are still null.
                    logoDestArray[0] = BrandingHelper.getInstance().GetBrandingFile( 
                                                        logoDestArray, "ResellerLogo" );
                    logoDestArray[1] = BrandingHelper.getInstance().getLogoPosition( 
                                                        "ResellerLogo" );
                    break;
                case LoginRole.ORGANIZATION:
                    logoDestArray[0] = BrandingHelper.getInstance().GetBrandingFile( 
                                                        logoDestArray, "OrganizationLogo" );
                    logoDestArray[1] = BrandingHelper.getInstance().getLogoPosition( 
                                                        "OrganizationLogo" );
                    break;
                case LoginRole.USER:
                    logoDestArray[0] = BrandingHelper.getInstance().GetBrandingFile( 
                                                        logoDestArray, "UserLogo" );
                    logoDestArray[1] = BrandingHelper.getInstance().getLogoPosition( 
                                                        "UserLogo" );
                    break;
            } // switch

            return logoDestArray;
        }

        /// <summary>
        /// Default returns no help anchor.
        /// </summary>
        protected virtual HelpAnchor HelpAnchor
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Default is false.
        /// </summary>
        protected virtual bool DisplayAbout
        {
            get
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// A new ContextHelp is created on each access; ISP and reseller admin login levels also
        /// pass the IsResAdmin flag.
        /// </summary>
        private IContextHelp Help
        {
            get
            {
                switch ( Globals.WorkingLoginLevel )
                {
                    case Globals.LoginLevel.ISPAdmin: 
                    case Globals.LoginLevel.ResellerAdmin:
                        return new ContextHelp( HelpId, Login.IsResAdmin );
                    default:
                        return new ContextHelp( HelpId );
                }
            }
        }

        /// <summary>
        /// Help topic passed to ContextHelp; pages may assign a different identifier.
        /// </summary>
        public string HelpId = "online_help";
    }

}
