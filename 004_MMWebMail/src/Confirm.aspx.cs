/*
 * Runs the page that confirms linking an alternate email address to a user, reading the user name,
 * alias and code from the query string on every request. The first load only shows the question,
 * and the submit postback asks DataSource to verify the code and shows the outcome. Both submit
 * and cancel hide the buttons so the question cannot be answered twice from the same page.
 */
using System;
using System.Web.UI.WebControls;

namespace MMWebMail
{
    public class Confirm : MMPage
    {
        protected Button submitButton;
        protected Label actionDescriptionLabel;
        protected Label doYouWantLabel;
        protected Label requestedLabel;
        protected HyperLink homeImageHyperlink;
        protected HyperLink mainMenuHyperlink;
        protected Image logoutSeparatorImage;
        protected HyperLink logoutHyperlink;
        protected Button cancelButton;


        /// <summary>
        /// Runs on every request, so the logout link is set on postbacks too; the question text is
        /// built only on the first load because postbacks replace it.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            MMPage.SetLogoutLink( logoutHyperlink );
            if (!IsPostBack)
            {
                // Both query values are HTML-encoded before going into the label, so markup in a
                // user name or alias is shown as text. A missing value encodes to an empty string
                // and leaves empty quotes.
                actionDescriptionLabel.Text = "Add '" + Server.HtmlEncode(Request.QueryString["alias"]) + "'  to the list of alternate email addresses for '" + Server.HtmlEncode(Request.QueryString["username"]) + "'?";
            }
        }

        /// <summary>
        /// InitializeComponent runs before base.OnInit so the Click and Load handlers are attached
        /// before the page goes on to load.
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            this.submitButton.Click += new System.EventHandler(this.submitButton_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// A new DataSource is built from the session for this one call. Any exception, including a
        /// failed connection to Array Manager, is caught and shown in red in the same label.
        /// </summary>
        private void submitButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                DataSource dataSource = DataSource.GetDataSource(Session);
                // True only when the service accepts the user, alias and code together; a false
                // result shows a generic message and does not show the service's error text.
                if (dataSource.VerifyAliasAssociation(Request.QueryString["username"], Request.QueryString["alias"], Request.QueryString["code"]))
                {
                    this.actionDescriptionLabel.Text = "'" + Server.HtmlEncode(Request.QueryString["alias"]) + "' has been added to the list of alternate email addresses for '" + Server.HtmlEncode(Request.QueryString["username"]) + "'";
                }
                else
                {
                    this.actionDescriptionLabel.Text = "Authorization failed.";
                }
            }
            catch (System.Exception ex)
            {
                this.actionDescriptionLabel.Text = "Error: " + Server.HtmlEncode(ex.Message);
                this.actionDescriptionLabel.ForeColor = System.Drawing.Color.Red;
            }
            // The buttons and the two prompt labels are hidden after success, refusal or error
            // alike.
            this.cancelButton.Visible = false;
            this.submitButton.Visible = false;
            this.doYouWantLabel.Visible = false;
            this.requestedLabel.Visible = false;
        }

        /// <summary>
        /// Only the two buttons are hidden; the prompt label stays visible and now shows the cancel
        /// text, and no data source is called.
        /// </summary>
        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            this.cancelButton.Visible = false;
            this.submitButton.Visible = false;
            this.doYouWantLabel.Text = "Action cancelled.";
        }
    }
}
