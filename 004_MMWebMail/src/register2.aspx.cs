namespace MMWebMail
{
	using System;
	using System.Drawing;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	/// Summary description for Regsiter2.
	/// </summary>
	public class Register2 : MMPage
	{
		protected System.Web.UI.WebControls.Button submitButton;
		protected System.Web.UI.WebControls.HyperLink homeImageHyperlink;
		protected System.Web.UI.WebControls.HyperLink mainMenuHyperlink;
		protected System.Web.UI.WebControls.Image loginSeparatorImage;
		protected System.Web.UI.WebControls.HyperLink loginHyperlink;
		protected System.Web.UI.WebControls.Label Label2;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Pressing Enter still raises submitButton's Click through this field.
			RegisterHiddenField("__EVENTTARGET", "submitButton");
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.submitButton.Click += new System.EventHandler(this.submitButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void submitButton_Click(object sender, System.EventArgs e)
		{
			// The button only returns to Default.aspx.
			Response.Redirect("Default.aspx");
		}
	}
}
