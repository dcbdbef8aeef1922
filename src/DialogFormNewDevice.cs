/*
 * New, modify and add device for FormOrganize. OK refuses what the program cannot use later: an
 * empty device name or IP/host name, a timeout that is not a whole number, a MAC that is not 12 hex
 * digits. When adding several found devices, the status shows " i/n" and "OK to All" accepts this
 * one and, through OkAllRun, all the remaining ones, whose dialogs then close without asking.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DiagAnywhereUtility
{
	public class DialogFormNewDevice : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.Label labelGroup;
		private System.Windows.Forms.ComboBox comboBoxGroup;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.TextBox textBoxName;
		private System.Windows.Forms.Label labelIP;
		private System.Windows.Forms.TextBox textBoxIP;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.Label labelTimeout;
		private System.Windows.Forms.TextBox textBoxTimeout;
		private System.Windows.Forms.Label labelMac;
		private System.Windows.Forms.TextBox textBoxMac;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonOkAll;
		private System.Windows.Forms.Button buttonCancel;
		private bool m_bOkAll;

		public DialogFormNewDevice(DataSet ds, bool bShowStatus, bool bOkAll, string szStatus, int iRow, string szGroup,
			string szName, string szIPHost, string szPassword, string szTimeout, string szMac)
		{
			InitializeComponent();
			foreach (DataTable dt in ds.Tables) {
				comboBoxGroup.Items.Add(dt.TableName);
			}
			comboBoxGroup.SelectedItem = szGroup;
			labelStatus.Text = szStatus;
			buttonOkAll.Visible = bShowStatus;
			m_bOkAll = bOkAll;
			textBoxName.Text = szName;
			textBoxIP.Text = szIPHost;
			textBoxPassword.Text = szPassword;
			textBoxTimeout.Text = szTimeout;
			textBoxMac.Text = szMac;
			Text = iRow < 0 ? "New Device" + szStatus : "Modify Device";
		}

		public string GroupName { get { return comboBoxGroup.Text; } }
		public string DeviceName { get { return textBoxName.Text.Trim(); } }
		public string IPHostName { get { return textBoxIP.Text.Trim(); } }
		public string Password { get { return textBoxPassword.Text; } }
		public string Timeout { get { return textBoxTimeout.Text.Trim(); } }
		public string MacAddress { get { return textBoxMac.Text.Trim().ToUpper(); } }
		public bool OkAllRun { get { return m_bOkAll; } }

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelStatus = new System.Windows.Forms.Label();
			this.labelGroup = new System.Windows.Forms.Label();
			this.comboBoxGroup = new System.Windows.Forms.ComboBox();
			this.labelName = new System.Windows.Forms.Label();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.labelIP = new System.Windows.Forms.Label();
			this.textBoxIP = new System.Windows.Forms.TextBox();
			this.labelPassword = new System.Windows.Forms.Label();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.labelTimeout = new System.Windows.Forms.Label();
			this.textBoxTimeout = new System.Windows.Forms.TextBox();
			this.labelMac = new System.Windows.Forms.Label();
			this.textBoxMac = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonOkAll = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			Label[] labels = new Label[] { this.labelGroup, this.labelName, this.labelIP, this.labelPassword, this.labelTimeout, this.labelMac };
			Control[] fields = new Control[] { this.comboBoxGroup, this.textBoxName, this.textBoxIP, this.textBoxPassword, this.textBoxTimeout, this.textBoxMac };
			string[] szTexts = new string[] { "Group:", "Device Name:", "IP/Host Name:", "Password:", "Timeout (ms):", "MAC Address:" };
			for (int i = 0; i < labels.Length; i++) {
				labels[i].Location = new System.Drawing.Point(12, 39 + i * 28);
				labels[i].Size = new System.Drawing.Size(100, 20);
				labels[i].Text = szTexts[i];
				fields[i].Location = new System.Drawing.Point(118, 36 + i * 28);
				fields[i].Size = new System.Drawing.Size(200, 21);
				fields[i].TabIndex = i;
				this.Controls.Add(labels[i]);
				this.Controls.Add(fields[i]);
			}
			this.comboBoxGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxGroup.Name = "comboBoxGroup";
			this.textBoxName.Name = "textBoxName";
			this.textBoxIP.Name = "textBoxIP";
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxTimeout.Name = "textBoxTimeout";
			this.textBoxMac.MaxLength = 12;
			this.textBoxMac.Name = "textBoxMac";
			// 
			// labelStatus
			// 
			this.labelStatus.Location = new System.Drawing.Point(12, 10);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(306, 20);
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(81, 208);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 6;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonOkAll
			// 
			this.buttonOkAll.Location = new System.Drawing.Point(162, 208);
			this.buttonOkAll.Name = "buttonOkAll";
			this.buttonOkAll.Size = new System.Drawing.Size(75, 23);
			this.buttonOkAll.TabIndex = 7;
			this.buttonOkAll.Text = "OK to All";
			this.buttonOkAll.Click += new System.EventHandler(this.buttonOkAll_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(243, 208);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 8;
			this.buttonCancel.Text = "Cancel";
			// 
			// DialogFormNewDevice
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(330, 242);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonOkAll);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogFormNewDevice";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Shown += new System.EventHandler(this.DialogFormNewDevice_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private bool CheckInput(bool bShowMessage)
		{
			string szError = null;
			int iTimeout;
			if (GroupName.Length == 0)
				szError = "Please select a group!";
			else if (DeviceName.Length == 0)
				szError = "Please enter the device name!";
			else if (IPHostName.Length == 0)
				szError = "Please enter the IP or host name!";
			else if (!int.TryParse(Timeout, out iTimeout))
				szError = "The timeout must be a whole number of milliseconds!";
			else if (!Regex.IsMatch(MacAddress, "^[0-9A-F]{12}$"))
				szError = "The MAC address must be 12 hex digits!";
			if (szError != null && bShowMessage)
				MessageBox.Show(szError, "DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return szError == null;
		}

		private void DialogFormNewDevice_Shown(object sender, System.EventArgs e)
		{
			// "OK to All" was chosen in an earlier dialog: accept these values unless they are unusable.
			if (m_bOkAll && CheckInput(false))
				DialogResult = DialogResult.OK;
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			if (CheckInput(true))
				DialogResult = DialogResult.OK;
		}

		private void buttonOkAll_Click(object sender, System.EventArgs e)
		{
			if (CheckInput(true)) {
				m_bOkAll = true;
				DialogResult = DialogResult.OK;
			}
		}
	}
}
