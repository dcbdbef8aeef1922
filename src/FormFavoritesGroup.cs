/*
 * Shows the rows of one named table from a favorites DataSet in a checkbox list, resolving each
 * row's IP or host name one timer tick at a time, then enables buttons that pass the checked or
 * resolved devices to monitor, health, time-sync, wake-up and shutdown dialogs. The caller
 * supplies the data set, group name, start time, timeout and registration string, and should set
 * the four port properties before the buttons are used, because the handlers read those fields.
 * The list view is the shared state: every handler reads its fixed sub-item positions, and it is
 * passed whole to the monitor and health forms. Reconnect, arrangement and update-rate choices are
 * loaded from and written back to one registry key under HKLM.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Net;
using Microsoft.Win32;

namespace DiagAnywhereUtility
{
	//
	// DiagAnywhere Utility/Favorites Group
	//
	public class FormFavoritesGroup : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView listViewGroup;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.ProgressBar progressBarResolve;
        private System.Windows.Forms.Label labelGroup;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonHealthHighlight;
        private System.Windows.Forms.Button buttonHealthAll;
        private System.Windows.Forms.Button buttonSyncHighlight;
        private System.Windows.Forms.Button buttonSyncAll;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBoxUpdateRate;
        private System.Windows.Forms.Label labelResolve;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxArrange;
        private System.Windows.Forms.CheckBox checkBoxReconnect;
        private System.Windows.Forms.Button buttonScreen;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Button buttonWakeHighlight;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.Button buttonShutdown;

        /// <summary>
        /// Holds one table per group; the table named by m_szGroupName must have Name, IP, Tout,
        /// Mac and Pwd columns, which the timer tick copies into the list.
        /// </summary>
        private DataSet m_dataSetFavorites;
        private string m_szGroupName;
        private string m_szRegistration;
        private int m_iAutoReconnect;
        private int m_iArrangement;
        private int m_iUpdateRate;
        /// <summary>
        /// Number of rows in the group table, fixed once at load; the timer stops adding items when
        /// m_iCount reaches it.
        /// </summary>
        private int m_iRowTotal;
        /// <summary>
        /// Index of the next row to resolve, which is also the index of the list item that row
        /// becomes, because items are only ever appended in row order.
        /// </summary>
        private int m_iCount;
        /// <summary>
        /// Counts rows checked automatically during loading, so that no more than
        /// FormMain.MaxDevice start out checked.
        /// </summary>
        private int m_iChecked;
        /// <summary>
        /// Reference time for the five-minute trial limit in buttonScreen_Click.
        /// </summary>
        private DateTime m_dtStart;
        private int m_iTimeout;
        /// <summary>
        /// True when Crypto.IsValidKey accepts the registration string; when false, the screen
        /// monitor has a time limit and the other actions are refused or limited to one device.
        /// </summary>
        private bool m_bWithKey;
        /// <summary>
        /// The four port fields stay 0 unless the matching write-only property is set; they are
        /// only passed on to the dialogs.
        /// </summary>
        private int m_iControlPort;
        private int m_iFtpPort;
        private int m_iAgentPort;
        private int m_iSearchPort;
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() 
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormFavoritesGroup));
			this.listViewGroup = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.panel2 = new System.Windows.Forms.Panel();
			this.progressBarResolve = new System.Windows.Forms.ProgressBar();
			this.labelGroup = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.buttonShutdown = new System.Windows.Forms.Button();
			this.buttonWakeHighlight = new System.Windows.Forms.Button();
			this.buttonHealthHighlight = new System.Windows.Forms.Button();
			this.buttonHealthAll = new System.Windows.Forms.Button();
			this.buttonSyncHighlight = new System.Windows.Forms.Button();
			this.buttonSyncAll = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.comboBoxUpdateRate = new System.Windows.Forms.ComboBox();
			this.labelResolve = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxArrange = new System.Windows.Forms.ComboBox();
			this.checkBoxReconnect = new System.Windows.Forms.CheckBox();
			this.buttonScreen = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// listViewGroup
			// 
			this.listViewGroup.CheckBoxes = true;
			this.listViewGroup.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5});
			this.listViewGroup.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewGroup.FullRowSelect = true;
			this.listViewGroup.HideSelection = false;
			this.listViewGroup.Location = new System.Drawing.Point(0, 24);
			this.listViewGroup.Name = "listViewGroup";
			this.listViewGroup.ShowItemToolTips = true;
			this.listViewGroup.Size = new System.Drawing.Size(528, 414);
			this.listViewGroup.TabIndex = 6;
			this.listViewGroup.UseCompatibleStateImageBehavior = false;
			this.listViewGroup.View = System.Windows.Forms.View.Details;
			this.listViewGroup.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listViewGroup_ItemCheck);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Device Name";
			this.columnHeader1.Width = 160;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "IP/Host Name";
			this.columnHeader2.Width = 100;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Timeout";
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Resolved IP";
			this.columnHeader4.Width = 100;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "MAC Address";
			this.columnHeader5.Width = 100;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.progressBarResolve);
			this.panel2.Controls.Add(this.labelGroup);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(528, 24);
			this.panel2.TabIndex = 5;
			// 
			// progressBarResolve
			// 
			this.progressBarResolve.Dock = System.Windows.Forms.DockStyle.Fill;
			this.progressBarResolve.Location = new System.Drawing.Point(304, 0);
			this.progressBarResolve.Name = "progressBarResolve";
			this.progressBarResolve.Size = new System.Drawing.Size(224, 24);
			this.progressBarResolve.Step = 1;
			this.progressBarResolve.TabIndex = 2;
			// 
			// labelGroup
			// 
			this.labelGroup.Dock = System.Windows.Forms.DockStyle.Left;
			this.labelGroup.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
			this.labelGroup.Location = new System.Drawing.Point(0, 0);
			this.labelGroup.Name = "labelGroup";
			this.labelGroup.Size = new System.Drawing.Size(304, 24);
			this.labelGroup.TabIndex = 1;
			this.labelGroup.Text = "Group";
			this.labelGroup.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.buttonShutdown);
			this.panel1.Controls.Add(this.buttonWakeHighlight);
			this.panel1.Controls.Add(this.buttonHealthHighlight);
			this.panel1.Controls.Add(this.buttonHealthAll);
			this.panel1.Controls.Add(this.buttonSyncHighlight);
			this.panel1.Controls.Add(this.buttonSyncAll);
			this.panel1.Controls.Add(this.label4);
			this.panel1.Controls.Add(this.comboBoxUpdateRate);
			this.panel1.Controls.Add(this.labelResolve);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.comboBoxArrange);
			this.panel1.Controls.Add(this.checkBoxReconnect);
			this.panel1.Controls.Add(this.buttonScreen);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(528, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(192, 438);
			this.panel1.TabIndex = 4;
			// 
			// buttonShutdown
			// 
			this.buttonShutdown.Enabled = false;
			this.buttonShutdown.Location = new System.Drawing.Point(10, 398);
			this.buttonShutdown.Name = "buttonShutdown";
			this.buttonShutdown.Size = new System.Drawing.Size(174, 23);
			this.buttonShutdown.TabIndex = 13;
			this.buttonShutdown.Text = "Shutdown Checked Devices";
			this.buttonShutdown.Click += new System.EventHandler(this.buttonShutdown_Click);
			// 
			// buttonWakeHighlight
			// 
			this.buttonWakeHighlight.Enabled = false;
			this.buttonWakeHighlight.Location = new System.Drawing.Point(8, 369);
			this.buttonWakeHighlight.Name = "buttonWakeHighlight";
			this.buttonWakeHighlight.Size = new System.Drawing.Size(176, 23);
			this.buttonWakeHighlight.TabIndex = 12;
			this.buttonWakeHighlight.Text = "Wakeup Checked Devices";
			this.buttonWakeHighlight.Click += new System.EventHandler(this.buttonWakeHighlight_Click);
			// 
			// buttonHealthHighlight
			// 
			this.buttonHealthHighlight.Enabled = false;
			this.buttonHealthHighlight.Location = new System.Drawing.Point(8, 282);
			this.buttonHealthHighlight.Name = "buttonHealthHighlight";
			this.buttonHealthHighlight.Size = new System.Drawing.Size(176, 23);
			this.buttonHealthHighlight.TabIndex = 9;
			this.buttonHealthHighlight.Text = "HealthMoni Checked Devices";
			this.buttonHealthHighlight.Click += new System.EventHandler(this.buttonHealthHighlight_Click);
			// 
			// buttonHealthAll
			// 
			this.buttonHealthAll.Enabled = false;
			this.buttonHealthAll.Location = new System.Drawing.Point(8, 253);
			this.buttonHealthAll.Name = "buttonHealthAll";
			this.buttonHealthAll.Size = new System.Drawing.Size(176, 23);
			this.buttonHealthAll.TabIndex = 8;
			this.buttonHealthAll.Text = "HealthMoni All Devices";
			this.buttonHealthAll.Click += new System.EventHandler(this.buttonHealthAll_Click);
			// 
			// buttonSyncHighlight
			// 
			this.buttonSyncHighlight.Enabled = false;
			this.buttonSyncHighlight.Location = new System.Drawing.Point(8, 340);
			this.buttonSyncHighlight.Name = "buttonSyncHighlight";
			this.buttonSyncHighlight.Size = new System.Drawing.Size(176, 23);
			this.buttonSyncHighlight.TabIndex = 11;
			this.buttonSyncHighlight.Text = "TimeSync Checked Devices";
			this.buttonSyncHighlight.Click += new System.EventHandler(this.buttonSyncHighlight_Click);
			// 
			// buttonSyncAll
			// 
			this.buttonSyncAll.Enabled = false;
			this.buttonSyncAll.Location = new System.Drawing.Point(8, 311);
			this.buttonSyncAll.Name = "buttonSyncAll";
			this.buttonSyncAll.Size = new System.Drawing.Size(176, 23);
			this.buttonSyncAll.TabIndex = 10;
			this.buttonSyncAll.Text = "TimeSync All Devices";
			this.buttonSyncAll.Click += new System.EventHandler(this.buttonSyncAll_Click);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 160);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(176, 23);
			this.label4.TabIndex = 10;
			this.label4.Text = "Update Rate:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboBoxUpdateRate
			// 
			this.comboBoxUpdateRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxUpdateRate.Items.AddRange(new object[] {
            "Update Every Capture",
            "Update Every Two Captures",
            "Update Every Three Captures",
            "Update Every Four Captures"});
			this.comboBoxUpdateRate.Location = new System.Drawing.Point(8, 184);
			this.comboBoxUpdateRate.Name = "comboBoxUpdateRate";
			this.comboBoxUpdateRate.Size = new System.Drawing.Size(176, 20);
			this.comboBoxUpdateRate.TabIndex = 6;
			this.comboBoxUpdateRate.SelectedIndexChanged += new System.EventHandler(this.comboBoxUpdateRate_SelectedIndexChanged);
			// 
			// labelResolve
			// 
			this.labelResolve.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
			this.labelResolve.ForeColor = System.Drawing.Color.Red;
			this.labelResolve.Location = new System.Drawing.Point(8, 8);
			this.labelResolve.Name = "labelResolve";
			this.labelResolve.Size = new System.Drawing.Size(176, 23);
			this.labelResolve.TabIndex = 8;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 96);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(176, 23);
			this.label2.TabIndex = 6;
			this.label2.Text = "Layout Arrangement:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(176, 23);
			this.label1.TabIndex = 5;
			this.label1.Text = "Auto-Reconnect:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboBoxArrange
			// 
			this.comboBoxArrange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxArrange.Items.AddRange(new object[] {
            "Smart Arrangement",
            "One Monitor per Row",
            "Two Monitors per Row",
            "Three Monitors per Row",
            "Four Monitors per Row",
            "Five Monitors per Row",
            "Six Monitors per Row"});
			this.comboBoxArrange.Location = new System.Drawing.Point(8, 120);
			this.comboBoxArrange.Name = "comboBoxArrange";
			this.comboBoxArrange.Size = new System.Drawing.Size(176, 20);
			this.comboBoxArrange.TabIndex = 5;
			this.comboBoxArrange.SelectedIndexChanged += new System.EventHandler(this.comboBoxArrange_SelectedIndexChanged);
			// 
			// checkBoxReconnect
			// 
			this.checkBoxReconnect.Location = new System.Drawing.Point(8, 56);
			this.checkBoxReconnect.Name = "checkBoxReconnect";
			this.checkBoxReconnect.Size = new System.Drawing.Size(176, 24);
			this.checkBoxReconnect.TabIndex = 4;
			this.checkBoxReconnect.Text = "Enabled";
			this.checkBoxReconnect.CheckedChanged += new System.EventHandler(this.checkBoxReconnect_CheckedChanged);
			// 
			// buttonScreen
			// 
			this.buttonScreen.Enabled = false;
			this.buttonScreen.Location = new System.Drawing.Point(8, 224);
			this.buttonScreen.Name = "buttonScreen";
			this.buttonScreen.Size = new System.Drawing.Size(176, 23);
			this.buttonScreen.TabIndex = 7;
			this.buttonScreen.Text = "FullScreenMoni Checked Devices";
			this.buttonScreen.Click += new System.EventHandler(this.buttonScreen_Click);
			// 
			// timer1
			// 
			this.timer1.Interval = 10;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// FormFavoritesGroup
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(720, 438);
			this.ControlBox = false;
			this.Controls.Add(this.listViewGroup);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormFavoritesGroup";
			this.ShowInTaskbar = false;
			this.Text = "Favorites Group";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.SizeChanged += new System.EventHandler(this.FormFavoritesGroup_SizeChanged);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormFavoritesGroup_FormClosing);
			this.Load += new System.EventHandler(this.FormFavoritesGroup_Load);
			this.panel2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

        }
		
		public FormFavoritesGroup(DataSet dataSetFavorites, string szGroupName, DateTime dtStart, int i_iTimeout, string szRegistration)
		{
			InitializeComponent();
			
			// The group name is both the table key and the heading shown above the list.
			this.m_dataSetFavorites = dataSetFavorites;
			this.m_szGroupName = szGroupName;
			this.labelGroup.Text = szGroupName;
			
			this.m_dtStart = dtStart;
			this.m_iTimeout = i_iTimeout;

			this.m_szRegistration = szRegistration;
			byte[] _aval;
			// Only the boolean result is kept; the key bytes returned in _aval are not used here.
			this.m_bWithKey = Crypto.IsValidKey(this.m_szRegistration, out _aval);
		}
		
		public int ControlPort
		{
			set
			{
				m_iControlPort = value;
			}
		}
		
		public int FtpPort
		{
			set
			{
				m_iFtpPort = value;
			}
		}
		
		public int SearchPort
		{
			set
			{
				m_iSearchPort = value;
			}
		}
		
		public int AgentPort
		{
			set
			{
				m_iAgentPort = value;
			}
		}
		
		private int AutoReconnect
		{
			get
			{
				return m_iAutoReconnect;
			}
			set
			{
				m_iAutoReconnect = value;
				
				// Every setter reopens the key for writing, so each change is saved immediately,
				// including changes made while LoadRegistry updates the controls.
				RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Advantech\DiagAnywhere Utility");
				rk.SetValue("AutoReconnect", m_iAutoReconnect);
				rk.Close();
			}
		}
		
		private int Arrangement
		{
			get
			{
				return m_iArrangement;
			}
			set
			{
				m_iArrangement = value;
				
				RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Advantech\DiagAnywhere Utility");
				// The value is clamped after the field is set, so the field and the registry both
				// get 0 for out-of-range input, e.g. 9 or -1 (no combo selection) becomes 0; 0 to
				// 6 matches the seven comboBoxArrange entries.
				if( m_iArrangement < 0 || m_iArrangement > 6 )
					m_iArrangement = 0;
				rk.SetValue("Arrangement", m_iArrangement);
				rk.Close();
			}
		}
		
		private int UpdateRate
		{
			get
			{
				return m_iUpdateRate;
			}
			set
			{
				m_iUpdateRate = value;
				
				RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Advantech\DiagAnywhere Utility");
				// 0 to 3 matches the four comboBoxUpdateRate entries; anything else, such as -1,
				// is stored as 0.
				if( m_iUpdateRate < 0 || m_iUpdateRate > 3 )
					m_iUpdateRate = 0;
				rk.SetValue("UpdateRate", m_iUpdateRate);
				rk.Close();
			}
		}

		private void LoadRegistry()
		{
			RegistryKey rk = Registry.LocalMachine.OpenSubKey
                (@"SOFTWARE\Advantech\DiagAnywhere Utility");
            // With no key, the setters create it and write 0 defaults; UpdateRate is not written
            // in this case and stays at its field default of 0.
            if( rk == null )
			{
				AutoReconnect = 0;
				Arrangement = 0;
			}
			else
			{
				// Each stored value is unboxed as int, so it must be a DWORD; a missing value is
				// replaced by 0 and written back.
				if( rk.GetValue("AutoReconnect") == null )
					AutoReconnect = 0;
				else
					m_iAutoReconnect = (int) rk.GetValue("AutoReconnect");
				
				if( rk.GetValue("Arrangement") == null )
					Arrangement = 0;
				else
					Arrangement = (int) rk.GetValue("Arrangement");

				if (rk.GetValue("UpdateRate") == null)
					UpdateRate = 0;
				else
					UpdateRate = (int)rk.GetValue("UpdateRate");
				rk.Close();
			}

			// Setting these controls can raise their change handlers, which call the setters again
			// and save the same values; the clamped values keep SelectedIndex within the item
			// count.
			checkBoxReconnect.Checked = AutoReconnect == 1;
			comboBoxArrange.SelectedIndex = Arrangement;
			comboBoxUpdateRate.SelectedIndex = UpdateRate;
		}

		private void FormFavoritesGroup_SizeChanged(object sender, EventArgs e)
		{
			if( WindowState != FormWindowState.Maximized )
				WindowState = FormWindowState.Maximized;
		}

		private void FormFavoritesGroup_Load(object sender, EventArgs e)
		{
			m_iRowTotal = m_dataSetFavorites.Tables[m_szGroupName].Rows.Count;
			
			// Settings are loaded before resolving starts, so the controls show the saved choices
			// while the list fills.
			LoadRegistry();

			// With an empty group the timer never starts, so all action buttons stay disabled.
			if( m_iRowTotal > 0 )
			{
				labelResolve.Text = "Resolving, please wait...";
				m_iCount = 0;
				m_iChecked = 0;
				// Resolving runs on the UI timer, 10 ms per step, rather than in one loop, so the
				// form can repaint and update the progress bar between the blocking DNS lookups.
				timer1.Enabled = true;
			}
		}

		private void FormFavoritesGroup_FormClosing(object sender, FormClosingEventArgs e)
		{
			timer1.Enabled = false;
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			timer1.Enabled = false;
			
			// Each tick handles exactly one row; the timer is turned off first and turned back on
			// only after the row is added, so a slow lookup can never overlap another tick.
			if( m_iCount < m_iRowTotal )
			{
				// Integer percentage after this row, e.g. three rows give 33, 66, then 100; the
				// last row always reaches 100.
				progressBarResolve.Value =
					100 * (m_iCount + 1) / m_iRowTotal;
				
				string szIP = m_dataSetFavorites.Tables[m_szGroupName].Rows[m_iCount]["IP"].ToString();
				string szResolvedIP;
                bool bResolved;
                
                try
                {
                    // A string that parses as an address is used unchanged; only strings that fail
                    // to parse go to DNS.
                    IPAddress.Parse(szIP);
                    bResolved = true;
                }
                catch
                {
                	bResolved = false;
                }
				
                if (bResolved == false)
				{
					try
					{
						IPHostEntry ipHostEntry = Dns.GetHostEntry(szIP);
						// Takes the first address DNS returns; any lookup failure, or an empty
						// address list, leaves an empty string, which becomes "Unknown" below.
						szResolvedIP = ipHostEntry.AddressList[0].ToString();
					}
					catch
					{
						szResolvedIP = "";
					}
				}
				else
					szResolvedIP = szIP;
				
				listViewGroup.BeginUpdate();
				
				// Sub-item order is 0 name, 1 entered IP or host, 2 timeout, 3 resolved IP or
				// "Unknown", 4 MAC, 5 password; every handler depends on these indices.
				listViewGroup.Items.Add(m_dataSetFavorites.Tables[m_szGroupName].Rows[m_iCount]["Name"].ToString());
				listViewGroup.Items[m_iCount].SubItems.Add(m_dataSetFavorites.Tables[m_szGroupName].Rows[m_iCount]["IP"].ToString());
				listViewGroup.Items[m_iCount].SubItems.Add(m_dataSetFavorites.Tables[m_szGroupName].Rows[m_iCount]["Tout"].ToString());
				if( szResolvedIP.Length > 0 )
				{
					// The resolved IP is added before Checked is set, because setting Checked
					// raises listViewGroup_ItemCheck, which reads SubItems[3].
					listViewGroup.Items[m_iCount].SubItems.Add(szResolvedIP);
					// Resolved rows are checked in list order until FormMain.MaxDevice are
					// checked; later resolved rows start unchecked, and unresolved rows are never
					// checked.
					if( m_iChecked < FormMain.MaxDevice )
					{
						listViewGroup.Items[m_iCount].Checked = true;
						m_iChecked ++;
					}
				}
				else
					listViewGroup.Items[m_iCount].SubItems.Add("Unknown");
				listViewGroup.Items[m_iCount].SubItems.Add(m_dataSetFavorites.Tables[m_szGroupName].Rows[m_iCount]["Mac"].ToString());
				// The password becomes a sixth sub-item with no column header, so it is not shown
				// in the details view but is still read by buttonShutdown_Click.
				listViewGroup.Items[m_iCount].SubItems.Add(m_dataSetFavorites.Tables[m_szGroupName].Rows[m_iCount]["Pwd"].ToString());
				
				listViewGroup.EndUpdate();

				m_iCount ++;
				timer1.Enabled = true;
			}
			else
			{
				// Runs once all rows are done: the progress bar is reset and the action buttons
				// are enabled only now, so no handler sees a half-filled list.
				progressBarResolve.Value = 0;
				labelResolve.Text = "";
				
				buttonScreen.Enabled = true;
				buttonHealthAll.Enabled = true;
				buttonHealthHighlight.Enabled = true;
				buttonSyncAll.Enabled = true;
				buttonSyncHighlight.Enabled = true;
				buttonWakeHighlight.Enabled = true;
				buttonShutdown.Enabled = true;
			}
		}

		private void checkBoxReconnect_CheckedChanged(object sender, EventArgs e)
		{
			if( checkBoxReconnect.Checked )
				AutoReconnect = 1;
			else
				AutoReconnect = 0;
		}

		private void comboBoxArrange_SelectedIndexChanged(object sender, EventArgs e)
		{
			Arrangement = comboBoxArrange.SelectedIndex;
		}

		private void comboBoxUpdateRate_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateRate = comboBoxUpdateRate.SelectedIndex;
		}

		private void buttonScreen_Click(object sender, EventArgs e)
		{
			int iCount, i;
			int iChecked = 0;
			// The count is taken once before the loop; this pass only counts checked items and
			// does not look at their IPs.
			for( iCount = listViewGroup.Items.Count, i = 0; i < iCount; i ++ )
			{
				if( listViewGroup.Items[i].Checked )
					iChecked ++;
			}

			if( iChecked == 0 )
			{
				MessageBox.Show(
					"No device is checked for monitoring!",
					"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// Checking can exceed the limit by hand even though loading checks at most
			// FormMain.MaxDevice rows.
			if( iChecked > FormMain.MaxDevice )
			{
				MessageBox.Show(
					"The total of checked devices is " + iChecked + ", " +
					"which exceeds the limit (maximum " + FormMain.MaxDevice + " devices)!",
					"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// A local copy is used so that turning reconnect off for an unregistered copy affects
			// only this launch, not the saved setting or the checkbox.
			int iReconnect = AutoReconnect;
			if( m_bWithKey == false )
			{
				TimeSpan ts = DateTime.Now - m_dtStart;
				// Time is measured from the start time given to the constructor, not from when
				// this form opened.
				if( ts.TotalMinutes > 5 )
				{
					MessageBox.Show(
						"The registration key was not found and five minutes trial time is up! Remote function is disabled!",
						"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				if( iReconnect != 0 )
				{
					MessageBox.Show(
						"The registration key was not found! Auto-Reconnect " +
						"function will not work!",
						"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					iReconnect = 0;
				}
			}

			// The list view itself is passed, so the monitor form works from the current checks
			// and sub-items.
			FormGroupMonitor formGroupMonitor = new FormGroupMonitor(
				m_dataSetFavorites, m_szGroupName, iChecked, iReconnect, Arrangement,
				UpdateRate, listViewGroup, m_szRegistration, m_iControlPort, m_iFtpPort);
			// Modal: this form waits until the monitor closes, then disposes it.
			formGroupMonitor.ShowDialog();
			formGroupMonitor.Dispose();
			formGroupMonitor = null;
		}

		private void listViewGroup_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if( e.CurrentValue == CheckState.Unchecked && listViewGroup.Items[e.Index].SubItems[3].Text == "Unknown" )
			{
				MessageBox.Show(
					"The device IP is unknown! You cannot monitor this device!",
					"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.NewValue = CheckState.Unchecked;
				// Mono's ListView does not read NewValue back, so the check is taken off again.
				ListViewItem item = listViewGroup.Items[e.Index];
				BeginInvoke(new MethodInvoker(delegate { item.Checked = false; }));
			}
		}

		private void buttonSyncAll_Click(object sender, EventArgs e)
		{
			if( m_bWithKey == false )
			{
				MessageBox.Show(
					"The registration key was not found! This function is disabled!",
					"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			
			// ipList and timeoutList are filled in parallel, so index n in both refers to the same
			// device.
			ArrayList ipList = new ArrayList();
			ArrayList timeoutList = new ArrayList();
			foreach( ListViewItem item in listViewGroup.Items )
			{
				// Every resolved row counts here whether it is checked or not; only rows marked
				// "Unknown" are skipped.
				if( item.SubItems[3].Text != "Unknown" )
				{
					ipList.Add(item.SubItems[3].Text);
					timeoutList.Add(item.SubItems[2].Text);
				}
			}

			if( ipList.Count > 0 )
			{
				if( DialogResult.Yes == MessageBox.Show(
					"Are you sure to synchronize all device(s) in the group with this PC?",
					"DiagAnywhere", MessageBoxButtons.YesNo, MessageBoxIcon.Question) )
				{
					// The lists go by ref into the search dialog; the two port properties are set
					// before ShowDialog.
					DialogFormSearch dialogFormSearch =	new DialogFormSearch(ref ipList, ref timeoutList);

					dialogFormSearch.SearchPort = m_iSearchPort;
					dialogFormSearch.AgentPort = m_iAgentPort;

					dialogFormSearch.ShowDialog();
					dialogFormSearch.Dispose();
					dialogFormSearch = null;
				}
			}
			else
			{
				MessageBox.Show(
					"No device has valid IP!",
					"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void buttonSyncHighlight_Click(object sender, EventArgs e)
		{
			ArrayList ipList = new ArrayList();
			ArrayList timeoutList = new ArrayList();
			int iCount, i;
			for( iCount = listViewGroup.Items.Count, i = 0; i < iCount; i ++ )
			{
				// Only items that are both checked and resolved are collected; with no
				// registration, exactly one such item is allowed.
				if( listViewGroup.Items[i].Checked &&
					listViewGroup.Items[i].SubItems[3].Text != "Unknown" )
				{
					ipList.Add(listViewGroup.Items[i].SubItems[3].Text);
					timeoutList.Add(listViewGroup.Items[i].SubItems[2].Text);
				}
			}

			if( ipList.Count > 0 )
			{
				if( m_bWithKey == false && ipList.Count > 1 )
				{
					MessageBox.Show(
						"The registration key was not found! This function can only work for one device!",
						"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				if( DialogResult.Yes == MessageBox.Show(
					"Are you sure to synchronize the checked device(s) in the group with this PC?",
					"DiagAnywhere", MessageBoxButtons.YesNo, MessageBoxIcon.Question) )
				{
					DialogFormSearch dialogFormSearch =
						new DialogFormSearch(ref ipList, ref timeoutList);
					
					dialogFormSearch.SearchPort = m_iSearchPort;
					dialogFormSearch.AgentPort = m_iAgentPort;
					
					dialogFormSearch.ShowDialog();
					dialogFormSearch.Dispose();
					dialogFormSearch = null;
				}
			}
			else
			{
				MessageBox.Show(
					"No device is checked or has valid IP!",
					"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void buttonHealthAll_Click(object sender, EventArgs e)
		{
			if( m_bWithKey == false )
			{
				MessageBox.Show(
					"The registration key was not found! This function is disabled!",
					"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// Passes true and the whole list view; the checked-devices button makes the same call
			// with false.
			FormHealthCheck formHealthCheck = 
				new FormHealthCheck(true, listViewGroup, m_szGroupName, m_iTimeout, m_iAgentPort);
			formHealthCheck.ShowDialog();
			formHealthCheck.Dispose();
			formHealthCheck = null;
		}

		private void buttonHealthHighlight_Click(object sender, EventArgs e)
		{
			if( m_bWithKey == false && listViewGroup.SelectedItems.Count > 1 )
			{
				MessageBox.Show(
					"The registration key was not found! This function can only work for one device!",
					"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			FormHealthCheck formHealthCheck =
				new FormHealthCheck(false, listViewGroup, m_szGroupName, m_iTimeout, m_iAgentPort);
			formHealthCheck.ShowDialog();
			formHealthCheck.Dispose();
			formHealthCheck = null;
		}

		private void buttonWakeHighlight_Click(object sender, EventArgs e)
		{
			ArrayList mac = new ArrayList();
			int iCount, i;
			for( iCount = listViewGroup.Items.Count, i = 0; i < iCount; i ++ )
			{
				// Only checked rows whose MAC sub-item is exactly 12 characters long are used; an
				// empty or differently formatted MAC skips the row.
				if( listViewGroup.Items[i].Checked &&
					listViewGroup.Items[i].SubItems[4].Text.Length == 12 )
				{
					mac.Add(listViewGroup.Items[i].SubItems[4].Text);
				}
			}

			if( mac.Count > 0 )
			{
				if( m_bWithKey == false && mac.Count > 1 )
				{
					MessageBox.Show(
						"The registration key was not found! This function can only work for one device!",
						"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				if( DialogResult.Yes == MessageBox.Show(
					"Are you sure to wake up the checked device(s) in the group with this PC?",
					"DiagAnywhere", MessageBoxButtons.YesNo, MessageBoxIcon.Question) )
				{
					// The MAC-only constructor is used, and no port properties are set on this
					// dialog.
					DialogFormSearch dialogFormSearch =	new DialogFormSearch(ref mac);
					dialogFormSearch.ShowDialog();
					dialogFormSearch.Dispose();
					dialogFormSearch = null;
				}
			}
			else
			{
				MessageBox.Show(
					"No device is checked or has valid MAC!",
					"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void buttonShutdown_Click(object sender, EventArgs e)
		{
			ArrayList ipList = new ArrayList();
			ArrayList pwdList = new ArrayList();
			ArrayList timeoutList = new ArrayList();
			int iCount, i;
			for( iCount = listViewGroup.Items.Count, i = 0; i < iCount; i ++ )
			{
				// Password and timeout are taken from the same row as the resolved IP, so the
				// three lists stay aligned by index.
				if( listViewGroup.Items[i].Checked &&
					listViewGroup.Items[i].SubItems[3].Text != "Unknown" )
				{
					ipList.Add(listViewGroup.Items[i].SubItems[3].Text);
					pwdList.Add(listViewGroup.Items[i].SubItems[5].Text);
					timeoutList.Add(listViewGroup.Items[i].SubItems[2].Text);
				}
			}

			if( ipList.Count > 0 )
			{
				// Without registration, shutdown of more than one resolved checked device is
				// refused before any confirmation is asked.
				if( m_bWithKey == false && ipList.Count > 1 )
				{
					MessageBox.Show(
						"The registration key was not found! This function can only work for one device!",
						"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				if( DialogResult.Yes == MessageBox.Show(
					"Are you sure to shutdown the checked device(s) in the group with this PC?",
					"DiagAnywhere", MessageBoxButtons.YesNo, MessageBoxIcon.Question) )
				{
					DialogFormSearch dialogFormSearch =
						new DialogFormSearch(ref ipList, ref pwdList, ref timeoutList);
					
					dialogFormSearch.SearchPort = m_iSearchPort;
					dialogFormSearch.AgentPort = m_iAgentPort;
					
					dialogFormSearch.ShowDialog();
					dialogFormSearch.Dispose();
					dialogFormSearch = null;
				}
			}
			else
			{
				MessageBox.Show(
					"No device is checked!",
					"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
