/*
 * Asks for the registration key. OK closes the dialog only with a key that Crypto.IsValidKey
 * accepts; any other key is refused with a message and the dialog stays open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DiagAnywhereUtility
{
	public class DialogFormRegister : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelKey;
		private System.Windows.Forms.TextBox textBoxKey;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private string m_szRegistration;

		public DialogFormRegister()
		{
			InitializeComponent();
			m_szRegistration = "";
		}

		/// <summary>
		/// The key that passed the check; empty until OK succeeded.
		/// </summary>
		public string Registration
		{
			get { return m_szRegistration; }
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelKey = new System.Windows.Forms.Label();
			this.textBoxKey = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelKey
			// 
			this.labelKey.Location = new System.Drawing.Point(12, 12);
			this.labelKey.Name = "labelKey";
			this.labelKey.Size = new System.Drawing.Size(300, 28);
			this.labelKey.Text = "Please enter the 16-character registration key. Cancel runs the remote functions for five minutes.";
			// 
			// textBoxKey
			// 
			this.textBoxKey.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.textBoxKey.Location = new System.Drawing.Point(12, 46);
			this.textBoxKey.MaxLength = 16;
			this.textBoxKey.Name = "textBoxKey";
			this.textBoxKey.Size = new System.Drawing.Size(300, 21);
			this.textBoxKey.TabIndex = 0;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(156, 78);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(237, 78);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			// 
			// DialogFormRegister
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(324, 112);
			this.Controls.Add(this.labelKey);
			this.Controls.Add(this.textBoxKey);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogFormRegister";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Register DiagAnywhere";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			byte[] byData;
			string szKey = textBoxKey.Text.Trim();
			if (Crypto.IsValidKey(szKey, out byData)) {
				m_szRegistration = szKey;
				DialogResult = DialogResult.OK;
			} else {
				MessageBox.Show("The registration key is not valid! Please check the key and enter it again.", @"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				textBoxKey.Focus();
			}
		}
	}
}
