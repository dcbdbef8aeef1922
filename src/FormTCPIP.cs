/*
 * MDI child for the LAN root and the adapter nodes: shows the local IPv4 adapters. On the LAN root
 * it also edits the scan timeout (m_iTimeout[0], 100 to 10000 ms) and the remote agent address
 * (m_szAgent[0]; empty disables "Search by Remote Agent"). FormMain owns both arrays and persists
 * the timeout when this form is left.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DiagAnywhereUtility
{
	public class FormTCPIP : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBoxAdapters;
		private System.Windows.Forms.Label labelAdapters;
		private System.Windows.Forms.GroupBox groupBoxSearch;
		private System.Windows.Forms.Label labelTimeout;
		private System.Windows.Forms.NumericUpDown numericUpDownTimeout;
		private System.Windows.Forms.Label labelAgent;
		private System.Windows.Forms.TextBox textBoxAgent;
		private int[] m_iTimeout;
		private string[] m_szAgent;

		public FormTCPIP(string szAdapters, ref int[] iTimeout, ref string[] szAgent, bool bLanRoot)
		{
			InitializeComponent();
			m_iTimeout = iTimeout;
			m_szAgent = szAgent;
			labelAdapters.Text = (szAdapters == null || szAdapters.Length == 0) ? "No network adapter found." : szAdapters;
			numericUpDownTimeout.Value = Math.Max(100, Math.Min(10000, m_iTimeout[0]));
			textBoxAgent.Text = m_szAgent[0];
			groupBoxSearch.Visible = bLanRoot;
			numericUpDownTimeout.ValueChanged += new System.EventHandler(this.numericUpDownTimeout_ValueChanged);
			textBoxAgent.TextChanged += new System.EventHandler(this.textBoxAgent_TextChanged);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.groupBoxAdapters = new System.Windows.Forms.GroupBox();
			this.labelAdapters = new System.Windows.Forms.Label();
			this.groupBoxSearch = new System.Windows.Forms.GroupBox();
			this.labelTimeout = new System.Windows.Forms.Label();
			this.numericUpDownTimeout = new System.Windows.Forms.NumericUpDown();
			this.labelAgent = new System.Windows.Forms.Label();
			this.textBoxAgent = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimeout)).BeginInit();
			this.groupBoxAdapters.SuspendLayout();
			this.groupBoxSearch.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxAdapters
			// 
			this.groupBoxAdapters.Controls.Add(this.labelAdapters);
			this.groupBoxAdapters.Location = new System.Drawing.Point(12, 12);
			this.groupBoxAdapters.Name = "groupBoxAdapters";
			this.groupBoxAdapters.Size = new System.Drawing.Size(400, 70);
			this.groupBoxAdapters.Text = "Local Network Adapters (IPv4)";
			// 
			// labelAdapters
			// 
			this.labelAdapters.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelAdapters.Name = "labelAdapters";
			// 
			// groupBoxSearch
			// 
			this.groupBoxSearch.Controls.Add(this.labelTimeout);
			this.groupBoxSearch.Controls.Add(this.numericUpDownTimeout);
			this.groupBoxSearch.Controls.Add(this.labelAgent);
			this.groupBoxSearch.Controls.Add(this.textBoxAgent);
			this.groupBoxSearch.Location = new System.Drawing.Point(12, 92);
			this.groupBoxSearch.Name = "groupBoxSearch";
			this.groupBoxSearch.Size = new System.Drawing.Size(400, 84);
			this.groupBoxSearch.Text = "Search";
			// 
			// labelTimeout
			// 
			this.labelTimeout.Location = new System.Drawing.Point(10, 22);
			this.labelTimeout.Name = "labelTimeout";
			this.labelTimeout.Size = new System.Drawing.Size(180, 20);
			this.labelTimeout.Text = "Scan Timeout (100~10000 ms):";
			// 
			// numericUpDownTimeout
			// 
			this.numericUpDownTimeout.Increment = new decimal(new int[] { 100, 0, 0, 0 });
			this.numericUpDownTimeout.Location = new System.Drawing.Point(196, 20);
			this.numericUpDownTimeout.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
			this.numericUpDownTimeout.Minimum = new decimal(new int[] { 100, 0, 0, 0 });
			this.numericUpDownTimeout.Name = "numericUpDownTimeout";
			this.numericUpDownTimeout.Size = new System.Drawing.Size(100, 21);
			this.numericUpDownTimeout.TabIndex = 0;
			this.numericUpDownTimeout.Value = new decimal(new int[] { 5000, 0, 0, 0 });
			// 
			// labelAgent
			// 
			this.labelAgent.Location = new System.Drawing.Point(10, 52);
			this.labelAgent.Name = "labelAgent";
			this.labelAgent.Size = new System.Drawing.Size(180, 20);
			this.labelAgent.Text = "Remote Agent Address:";
			// 
			// textBoxAgent
			// 
			this.textBoxAgent.Location = new System.Drawing.Point(196, 50);
			this.textBoxAgent.Name = "textBoxAgent";
			this.textBoxAgent.Size = new System.Drawing.Size(190, 21);
			this.textBoxAgent.TabIndex = 1;
			// 
			// FormTCPIP
			// 
			this.ClientSize = new System.Drawing.Size(600, 430);
			this.ControlBox = false;
			this.Controls.Add(this.groupBoxAdapters);
			this.Controls.Add(this.groupBoxSearch);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormTCPIP";
			this.ShowInTaskbar = false;
			this.Text = "TCP/IP";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimeout)).EndInit();
			this.groupBoxAdapters.ResumeLayout(false);
			this.groupBoxSearch.ResumeLayout(false);
			this.groupBoxSearch.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		private void numericUpDownTimeout_ValueChanged(object sender, System.EventArgs e)
		{
			m_iTimeout[0] = Convert.ToInt32(numericUpDownTimeout.Value);
		}

		private void textBoxAgent_TextChanged(object sender, System.EventArgs e)
		{
			m_szAgent[0] = textBoxAgent.Text.Trim();
		}
	}
}
