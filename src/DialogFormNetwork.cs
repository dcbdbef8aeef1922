/*
 * Network Setting of a found device: DHCP on or off; IP, mask and gateway, disabled while DHCP is
 * on. OK refuses an address that is not four numbers 0 to 255.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DiagAnywhereUtility
{
	public class DialogFormNetwork : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox checkBoxDhcp;
		private System.Windows.Forms.Label labelIP;
		private System.Windows.Forms.TextBox textBoxIP;
		private System.Windows.Forms.Label labelSubnet;
		private System.Windows.Forms.TextBox textBoxSubnet;
		private System.Windows.Forms.Label labelGateway;
		private System.Windows.Forms.TextBox textBoxGateway;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public DialogFormNetwork()
		{
			InitializeComponent();
		}

		public int DhcpEnable
		{
			get { return checkBoxDhcp.Checked ? 1 : 0; }
			set { checkBoxDhcp.Checked = (value != 0); }
		}
		public byte[] NetworkIP { get { return ParseAddress(textBoxIP.Text); } set { textBoxIP.Text = FormatAddress(value); } }
		public byte[] Subnet { get { return ParseAddress(textBoxSubnet.Text); } set { textBoxSubnet.Text = FormatAddress(value); } }
		public byte[] Gateway { get { return ParseAddress(textBoxGateway.Text); } set { textBoxGateway.Text = FormatAddress(value); } }

		private static string FormatAddress(byte[] by)
		{
			return string.Format("{0}.{1}.{2}.{3}", by[0], by[1], by[2], by[3]);
		}

		/// <summary>
		/// Four numbers 0 to 255 separated by dots, else null.
		/// </summary>
		private static byte[] ParseAddress(string sz)
		{
			string[] szParts = sz.Trim().Split('.');
			byte[] by = new byte[4];
			if (szParts.Length != 4)
				return null;
			for (int i = 0; i < 4; i++) {
				if (!byte.TryParse(szParts[i], out by[i]))
					return null;
			}
			return by;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.checkBoxDhcp = new System.Windows.Forms.CheckBox();
			this.labelIP = new System.Windows.Forms.Label();
			this.textBoxIP = new System.Windows.Forms.TextBox();
			this.labelSubnet = new System.Windows.Forms.Label();
			this.textBoxSubnet = new System.Windows.Forms.TextBox();
			this.labelGateway = new System.Windows.Forms.Label();
			this.textBoxGateway = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// checkBoxDhcp
			// 
			this.checkBoxDhcp.Location = new System.Drawing.Point(12, 10);
			this.checkBoxDhcp.Name = "checkBoxDhcp";
			this.checkBoxDhcp.Size = new System.Drawing.Size(290, 20);
			this.checkBoxDhcp.TabIndex = 0;
			this.checkBoxDhcp.Text = "Obtain an IP address automatically (DHCP)";
			this.checkBoxDhcp.CheckedChanged += new System.EventHandler(this.checkBoxDhcp_CheckedChanged);
			Label[] labels = new Label[] { this.labelIP, this.labelSubnet, this.labelGateway };
			TextBox[] fields = new TextBox[] { this.textBoxIP, this.textBoxSubnet, this.textBoxGateway };
			string[] szTexts = new string[] { "IP Address:", "Subnet Mask:", "Default Gateway:" };
			for (int i = 0; i < 3; i++) {
				labels[i].Location = new System.Drawing.Point(12, 41 + i * 28);
				labels[i].Size = new System.Drawing.Size(100, 20);
				labels[i].Text = szTexts[i];
				fields[i].Location = new System.Drawing.Point(118, 38 + i * 28);
				fields[i].Size = new System.Drawing.Size(140, 21);
				fields[i].TabIndex = i + 1;
				this.Controls.Add(labels[i]);
				this.Controls.Add(fields[i]);
			}
			this.textBoxIP.Name = "textBoxIP";
			this.textBoxSubnet.Name = "textBoxSubnet";
			this.textBoxGateway.Name = "textBoxGateway";
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(102, 124);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 4;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(183, 124);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "Cancel";
			// 
			// DialogFormNetwork
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(312, 158);
			this.Controls.Add(this.checkBoxDhcp);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogFormNetwork";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Network Setting";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void checkBoxDhcp_CheckedChanged(object sender, System.EventArgs e)
		{
			textBoxIP.Enabled = textBoxSubnet.Enabled = textBoxGateway.Enabled = !checkBoxDhcp.Checked;
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			if (!checkBoxDhcp.Checked && (NetworkIP == null || Subnet == null || Gateway == null)) {
				MessageBox.Show("Please enter each address as four numbers from 0 to 255, such as 192.168.0.1!", "DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
