using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace MMWebMail
{
    public class Start : MMPage
    {
        protected Button submitButton;
        protected TextBox emailTextBox;
        protected TextBox passwordTextBox;
        protected Label Label3;
        protected CheckBox savePassword;
        protected Label Label2;
        protected Label Label10;
        protected Label Label11;
        protected Label Label12;
        protected Button Button1;
        protected Button Button2;
        protected Label Label5;
        protected Label versionLabel;
        protected Label Label1;
        protected System.Web.UI.HtmlControls.HtmlInputHidden errorTextHidden;


        private void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Delete the current user object
                Session["CurrentUser"] = null;
                
				// Log out attempt
                if (Request.QueryString[ "LogOut" ] != null) {
                    System.Web.Security.FormsAuthentication.SignOut();
                    Response.Redirect( "Default.aspx", true );
                    return;
                }

				if (User.Identity.IsAuthenticated)
				{
					Response.Redirect("MainMenu.aspx");
					return;
				}
                
                // If the current user has logged in earlier with the 'save password'
                // option marked, the 'LoginEmail' cookie will be non-null.
                // Read the email address from the 'Login Email' cookie and place it into 
                // the emailTextbox.
                if ( Request.Cookies[ "MMWebMail" ] != null &&
                     Request.Cookies[ "MMWebMail" ][ "LoginEmail" ] != null ){
                    
                    emailTextBox.Text   = Request.Cookies[ "MMWebMail" ][ "LoginEmail" ];
                }

				versionLabel.Text = "Version: MailMarshal 2006";
                Label5.Text = "Log in to " + Application["appTitle"] + 
                              " by entering your email address and password at left."+
                              " <p>If this is your first time using this site you must register by"+
                              " clicking the \"Register\" button.<p>If you have forgotten your password,"+
                              " you can get a new one by clicking the \"Request new password\" button.";
            } //End If( !isPostBack )
        }
  
        protected override void OnInit(System.EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            base.OnInit(e);
            InitializeComponent();
        }
        
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{

			this.submitButton.Click += new System.EventHandler(this.submitButton_Click);
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Button2.Click += new System.EventHandler(this.Button2_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		
		private void CheckForErrorMessage()
		{
			if ( Session["LoginErrorMessage"] != null && (System.String)Session["LoginErrorMessage"] != "")
			{
				System.String errorMessage = (System.String) Session["LoginErrorMessage"];
				if ( errorMessage.IndexOf("User does not exist") != -1 )
				{
					errorMessage = "Log In Error - User does not exist.";
				}
				if ( errorMessage.IndexOf("Incorrect password") != -1 )
				{
					errorMessage = "Log In Error - Incorrect password.";
				}
				if ( errorMessage.IndexOf("1717") != -1 )
				{
					errorMessage = "The MailMarshal server you are connecting to is mismatched to this console.";
				}

				errorTextHidden.Value = errorMessage;
			}
		}

		private void AuthenticateAndJumpTo(string address)
		{
			// Client-side validation ensures the address has been filled
			// but the address may not be valid. Bad address that will cause
			// an authentication error will shunt the user to the main menu page
			// anyway. Hence we need to check address validity on server-side
			// to allow for proper redirect to the user-requested page
			// in case of errors associated with client-side scripts.
			if ( !Authenticator.ValidateEmailAddress( emailTextBox.Text ) )
			{
				errorTextHidden.Value = "Please enter a valid email address.";
				return;
			}


			Authenticator.AttemptLogin( 
				Response, 
				this.emailTextBox.Text, 
				this.passwordTextBox.Text, 
				Session, 
				this.savePassword.Checked, 
				address );

			CheckForErrorMessage();
		}

		private void submitButton_Click(object sender, System.EventArgs e)
		{
            // MainMenu.aspx is used if parameter not specified in the query string
			String redirectTo = "MainMenu.aspx";
            if( Request.QueryString[ "ReturnUrl" ] != null ) {
                redirectTo  = Request.QueryString[ "ReturnUrl" ];
                ValidateReturnUrl( ref redirectTo );
            }
            AuthenticateAndJumpTo( redirectTo );

		}
        
        private void ValidateReturnUrl( ref String url ) {
            
            NameValueCollection appSettings     = ConfigurationSettings.AppSettings;
            int                 tokenPos;
            String              dirPath         = "";
            String              baseUrl         = appSettings.Get( "siteURL" ).ToLower();             
            
            // strips out the http://www.xxx part of the URL
            baseUrl     = baseUrl.Replace( "http://", "" );
            baseUrl     = baseUrl.Replace( "https://", "" );
            baseUrl     = baseUrl.Replace( "../", "" );

            
            // retrieves the base dir part of the URL
            tokenPos    = baseUrl.IndexOf( "/" ); 
            
            if( tokenPos == -1 ) {
                url     = "mainmenu.aspx";
                return;
            }
        
            dirPath     = baseUrl.Substring( tokenPos );
            
            if( !url.ToLower().StartsWith( dirPath + "/" ) || url.StartsWith( "//" ) )
                url     = "mainmenu.aspx";            
        }

        private void Button1_Click(object sender, System.EventArgs e)
        {
            Response.Redirect("Register.aspx");
        }

        private void Button2_Click(object sender, System.EventArgs e)
        {
            Response.Redirect("Register.aspx");
        }

        private void revBlockedImageButton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            AuthenticateAndJumpTo( "Blocked.aspx" );
        }

        private void revBlockedLinkButton_Click(object sender, System.EventArgs e)
        {
            AuthenticateAndJumpTo( "Blocked.aspx" );
        }

        private void editSafeImageButton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            AuthenticateAndJumpTo("AllowList.aspx");
        }

        private void editSafeLinkButton_Click(object sender, System.EventArgs e)
        {
            AuthenticateAndJumpTo("AllowList.aspx");
        }

        private void editBlockedImageButton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            AuthenticateAndJumpTo("BlockList.aspx");
        }

        private void editBlockedLinkButton_Click(object sender, System.EventArgs e)
        {
            AuthenticateAndJumpTo("BlockList.aspx");
        }

        private void addAlternateImageButton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            AuthenticateAndJumpTo("Address.aspx");
        }

        private void addAlternateLinkButton_Click(object sender, System.EventArgs e)
        {
            AuthenticateAndJumpTo("Address.aspx");
        }

        private void letOtherImageButton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            AuthenticateAndJumpTo("Delegate.aspx");
        }

        private void letOtherLinkButton_Click(object sender, System.EventArgs e)
        {
            AuthenticateAndJumpTo("Delegate.aspx");
        }

        private void changePasswordImageButton_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            AuthenticateAndJumpTo("Password.aspx");
        }

        private void changePasswordLinkButton_Click(object sender, System.EventArgs e)
        {
            AuthenticateAndJumpTo("Password.aspx");
        }
    }
}
