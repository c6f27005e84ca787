using MMWebInterface;
using System;
using System.Web;
using System.Web.Security;

namespace MMWebConsole
{
    public class Login : System.Web.UI.Page
    {
        private MMConsoleLogin m_login = null;
        private string m_user = "";
        private string m_pwd = "";
        protected string m_errMsg = "";

        private void Page_Load(object sender, EventArgs e)
        {
            MMPage.SetCulture(Request);
            MMPage.ConfirmSiteConfigured(Server);

            // authMode comes from appSettings and is compared with MMWCAuthenticationModes values.
            int authMode = Convert.ToInt16( System.Configuration.ConfigurationSettings.AppSettings.Get("authMode"));

            // The 'end' query signs out forms logins and returns to a fresh login form. In Windows
            // mode, nothing further happens here.
            if (Request.QueryString["end"] != null)
            {
                if (authMode == (int) MMWCAuthenticationModes.amFormAuth)
                {
                    FormsAuthentication.SignOut ();
                    Response.Redirect ("Login.aspx",true);
                }

            }
            else
            {
                if (!(Page.IsPostBack))
                {
                    // expect to get this when AuthenticationMode in web.config is set to Windows
                    if (authMode == (int)MMWCAuthenticationModes.amWindows)
                    {
                        // In Windows mode IIS has already signed the user in, so the login is
                        // built with empty credentials. A failure is URL-encoded into the error
                        // page's query.
                        if (User.Identity.IsAuthenticated)
                        {
                            //	IIS has already authenticated - we can use the details for a login to MsgSvr
                            // initialize based on the authenticated NT4User
                            m_login = new MMConsoleLogin("", "");
                            if (m_login.Validate(ref m_errMsg))
                            {
                                DoRedirect();
                            }
                            else
                            {
                                Response.Redirect("Error.aspx?Mode=1&Msg=" + HttpUtility.UrlEncode(m_errMsg), true);
                            }
                            return;
                        }
                    }
                }
                else
                {
                    // Postbacks carry the login form.
                    ValidateUser();
                }
            }
        }

        private void ValidateUser()
        {
            // not in windows only mode, so present a form for the user to enter credentials
            if (	(Request.Form["txtUsername"] != null) && 
                (Request.Form["txtPwd"] != null) && 
                (Request.Form["txtUsername"].Length > 0) &&
                (Request.Form["txtPwd"].Length > 0))
            {
                m_user = Request.Form["txtUsername"].ToString();
                m_pwd = Request.Form["txtPwd"].ToString();
                m_login = new MMConsoleLogin(m_user, m_pwd);
                if (m_login.Validate(ref m_errMsg))
                {
                    // false gives a session cookie that does not persist after the browser closes.
                    FormsAuthentication.SetAuthCookie(m_user, false);

                    // keep login credentials in session, so we can re-connect in the event of inactivity
                    MMWebConsoleSession session = new MMWebConsoleSession(Session);
                    session.AddToSession(SessionVariables.svNTUsername, m_login.UserName);
                    session.AddToSession(SessionVariables.svNTDomain, m_login.DomainName);
                    session.AddToSession(SessionVariables.svNTPassword, m_pwd);

                    DoRedirect();
                }
                else
                {
                    // credentials provided failed, tell user and present form for them to try again
                }
            }
            else
            {
                m_errMsg = "You must enter a username and a password.";
            }
        }

        /// <summary>
        /// Always sends the user to Default.aspx, whatever 'returnurl' holds.
        /// </summary>
        private void DoRedirect()
        {
            // succesfull login or switch to authorised mode
            string returnUrl = Request.QueryString["returnurl"];
            returnUrl = "Default.aspx";
            Response.Redirect(returnUrl); 
        }	

        protected string GetVersionString()
        {
            // The version string is the version of this assembly.
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
