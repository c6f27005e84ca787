/*
 * Hosts one tab per web site, and each tab derives from MarshalTabBase. Each tab gets UpdateApply
 * as its handler, and Apply is enabled only while one of the two tabs reports changes. A tab loads
 * its settings the first time it is selected, on load or on a tab change. OK and Apply save each
 * initialised, modified tab. OK closes only when every save succeeded, and Cancel closes without
 * saving.
 */
using System;
using System.Windows.Forms;

namespace MMWebConfig
{
	/// <summary>
	/// A tab calls this whenever its modified flag is set, so the main form can enable Apply.
	/// </summary>
	public delegate void Delegate_UpdateApply();

	/// <summary>
	/// Main window: one tab per web site, OK / Cancel / Apply.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl;
		private AdminWebConsole adminWebConsole;
		private SpamSelfMgmt spamSelfMgmt;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnApply;

		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}

		public MainForm()
		{
			InitializeComponent();
			// The handlers are set after InitializeComponent because the tabs are created there.
			adminWebConsole.SetHandler(new Delegate_UpdateApply(UpdateApply));
			spamSelfMgmt.SetHandler(new Delegate_UpdateApply(UpdateApply));
		}

		private void InitializeComponent()
		{
			this.tabControl = new System.Windows.Forms.TabControl();
			this.adminWebConsole = new AdminWebConsole();
			this.spamSelfMgmt = new SpamSelfMgmt();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.tabControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.adminWebConsole);
			this.tabControl.Controls.Add(this.spamSelfMgmt);
			this.tabControl.Location = new System.Drawing.Point(8, 8);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(376, 512);
			this.tabControl.TabIndex = 0;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(148, 528);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(228, 528);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnApply
			// 
			this.btnApply.Enabled = false;
			this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnApply.Location = new System.Drawing.Point(308, 528);
			this.btnApply.Name = "btnApply";
			this.btnApply.TabIndex = 3;
			this.btnApply.Text = "&Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// MainForm
			// 
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(392, 560);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnApply);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = MarshalTabBase.CONFIG_CAPTION;
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.tabControl.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// Covers the tab selected at start-up; later selections come through
			// SelectedIndexChanged.
			EnterSelectedTab();
		}

		private void tabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			EnterSelectedTab();
		}

		/// <summary>
		/// A tab reads its site's settings the first time it is selected; a tab whose site is not
		/// installed stays uninitialised and tries again on its next selection.
		/// </summary>
		private void EnterSelectedTab()
		{
			MarshalTabBase tab = (MarshalTabBase)tabControl.SelectedTab;
			if (tab != null && !tab.m_isInitialized)
				tab.OnEnter();
			UpdateApply();
		}

		private void UpdateApply()
		{
			// Only these two tabs are checked, so a new tab must be added here as well.
			btnApply.Enabled = adminWebConsole.m_isModified || spamSelfMgmt.m_isModified;
		}

		/// <summary>
		/// Saves every initialised tab that has changes; false if any of them failed.
		/// </summary>
		private bool SaveSettings()
		{
			bool saved = true;
			// Every tab page is cast to MarshalTabBase. The loop keeps going after a failed save,
			// so the other tabs are still saved.
			foreach (MarshalTabBase tab in tabControl.TabPages)
			{
				// Uninitialised or unchanged tabs are skipped without calling their SaveSettings.
				if (tab.m_isInitialized && tab.m_isModified && !tab.SaveSettings(true))
					saved = false;
			}
			// The modified flags are read again after the saves.
			UpdateApply();
			return saved;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// A failed save keeps the window open with its changes.
			if (SaveSettings())
				Close();
		}

		private void btnApply_Click(object sender, System.EventArgs e)
		{
			SaveSettings();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
