/*
 * Tools > Configure Port: the search (UDP), control, FTP and agent (TCP) ports, 1 to 65535.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DiagAnywhereUtility
{
	public class DialogFormPort : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelSearch;
		private System.Windows.Forms.Label labelControl;
		private System.Windows.Forms.Label labelFtp;
		private System.Windows.Forms.Label labelAgent;
		private System.Windows.Forms.NumericUpDown numericUpDownSearch;
		private System.Windows.Forms.NumericUpDown numericUpDownControl;
		private System.Windows.Forms.NumericUpDown numericUpDownFtp;
		private System.Windows.Forms.NumericUpDown numericUpDownAgent;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public DialogFormPort(int iSearch, int iControl, int iFtp, int iAgent)
		{
			InitializeComponent();
			numericUpDownSearch.Value = iSearch;
			numericUpDownControl.Value = iControl;
			numericUpDownFtp.Value = iFtp;
			numericUpDownAgent.Value = iAgent;
		}

		public int SearchPort { get { return Convert.ToInt32(numericUpDownSearch.Value); } }
		public int ControlPort { get { return Convert.ToInt32(numericUpDownControl.Value); } }
		public int FtpPort { get { return Convert.ToInt32(numericUpDownFtp.Value); } }
		public int AgentPort { get { return Convert.ToInt32(numericUpDownAgent.Value); } }

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelSearch = new System.Windows.Forms.Label();
			this.labelControl = new System.Windows.Forms.Label();
			this.labelFtp = new System.Windows.Forms.Label();
			this.labelAgent = new System.Windows.Forms.Label();
			this.numericUpDownSearch = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownControl = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownFtp = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownAgent = new System.Windows.Forms.NumericUpDown();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			Label[] labels = new Label[] { this.labelSearch, this.labelControl, this.labelFtp, this.labelAgent };
			NumericUpDown[] numerics = new NumericUpDown[] { this.numericUpDownSearch, this.numericUpDownControl, this.numericUpDownFtp, this.numericUpDownAgent };
			string[] szTexts = new string[] { "Search Port (UDP):", "Control Port (TCP):", "FTP Port (TCP):", "Agent Port (TCP):" };
			for (int i = 0; i < 4; i++) {
				labels[i].Location = new System.Drawing.Point(12, 15 + i * 28);
				labels[i].Size = new System.Drawing.Size(120, 20);
				labels[i].Text = szTexts[i];
				numerics[i].Location = new System.Drawing.Point(138, 12 + i * 28);
				numerics[i].Minimum = new decimal(new int[] { 1, 0, 0, 0 });
				numerics[i].Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
				numerics[i].Size = new System.Drawing.Size(100, 21);
				numerics[i].TabIndex = i;
				this.Controls.Add(labels[i]);
				this.Controls.Add(numerics[i]);
			}
			this.numericUpDownSearch.Name = "numericUpDownSearch";
			this.numericUpDownControl.Name = "numericUpDownControl";
			this.numericUpDownFtp.Name = "numericUpDownFtp";
			this.numericUpDownAgent.Name = "numericUpDownAgent";
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(82, 126);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 4;
			this.buttonOK.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(163, 126);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "Cancel";
			// 
			// DialogFormPort
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(252, 160);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogFormPort";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Configure Port";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
