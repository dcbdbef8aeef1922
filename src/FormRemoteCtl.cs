/*
 * Shows a remote-control view of a device through adamRemote1 and can record that view to an AVI
 * file. On load, timer2 first connects (resolving a host name if needed), then polls the
 * connection every 2 s and reports it on the shared status bar. For recording, timer1 runs on the
 * UI thread, captures frames and enqueues them into m_bmpQueue. A worker thread running AviProc
 * dequeues those frames and writes them to the file. Capturing sets m_bBufferDone to end the
 * session, AviProc sets m_bThreadDone when it exits, and timer1 then reports m_szMsg and resets
 * the controls.
 */
using System;
using System.IO;
using System.Net;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace DiagAnywhereUtility
{
	public class FormRemoteCtl : System.Windows.Forms.Form
	{
		private ToolStripStatusLabel m_statusBarMain;
		// Declarations	for AVI
		private Advantech.Graph.AdamRemote	adamRemote1;
		private System.Windows.Forms.Panel panelAvi;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label labelCurrentFile;
		private System.Windows.Forms.Label labelFileLen;
		private System.Windows.Forms.TextBox txtPos;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Label labelResidual;
		private System.Windows.Forms.Button btnRecord;
		private System.Windows.Forms.Button btnStop;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown numericUpDownInterval;
		private System.Windows.Forms.NumericUpDown numericUpDownFrame;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnSaveFile;
		private System.Windows.Forms.TextBox txtFilePath;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.Timer timer2;
		private System.Windows.Forms.ToolTip toolTipBtn;

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Shared between timer1_Tick, which enqueues, and AviProc, which dequeues; every access
		/// locks SyncRoot.
		/// </summary>
		private System.Collections.Queue m_bmpQueue;
		private Thread	m_AviThread; 
		private System.Drawing.Bitmap	m_bmp;
		private double m_dblTotalSpace, m_dblFreeSpace;
		/// <summary>
		/// m_iRate is frames per second (1 or 2 from its spinner), m_iDuration is seconds (1 to
		/// 3600), and m_iCapNum counts frames captured in the current session.
		/// </summary>
		private	int	m_iCapNum, m_iRate, m_iDuration;
		/// <summary>
		/// Once set, AviProc exits as soon as the queue is empty, so frames already queued are
		/// still written.
		/// </summary>
		private bool m_bBufferDone;
		/// <summary>
		/// Holds true while no worker runs; btnRecord_Click clears it before starting one, and
		/// AviProc sets it on every exit path.
		/// </summary>
		private bool m_bThreadDone;
		private bool m_bConnected;
		private string m_szMsg;
		private string m_szPassword;
		/// <summary>
		/// Stays null until a poll first finds the connection alive, then keeps the password that
		/// was used.
		/// </summary>
		private string m_szCorrectPassword;

		public FormRemoteCtl(ToolStripStatusLabel statusBarMain, string szTitle, string szIP, string szPassword, int iTimeout, 
			int iControlPort, int iFtpPort, bool bEnableRecorder, string szRegistration, bool bSendMouseMove, bool bDrawHighQuality)
		{	//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_statusBarMain = statusBarMain;
			// Initialize DiagAnywhere
			adamRemote1.Title = szTitle;
			adamRemote1.RemoteIP = szIP;
			adamRemote1.ConnectionTimeout = iTimeout;
			adamRemote1.ControlPort = iControlPort;
			adamRemote1.FtpPort = iFtpPort;
			adamRemote1.Registration = szRegistration;
			adamRemote1.SendMouseMove = bSendMouseMove;
			adamRemote1.DrawHighQuality = bDrawHighQuality;
			//
			// Initialize the tool tip
			//
			toolTipBtn.SetToolTip(btnSaveFile, "Press the button to open a file dialog to setup the target AVI file!");
			toolTipBtn.SetToolTip(btnStop, "Press the button to stop AVI recording!");
			toolTipBtn.SetToolTip(btnRecord, "Press the button to start AVI recording!");
			// Start to connect in the Form_Load()
			m_szCorrectPassword = null;
			m_szPassword = szPassword;
			m_bThreadDone = true;
			m_bConnected = false;
			m_bmpQueue = new System.Collections.Queue();
			m_AviThread = null;
			m_bBufferDone=false;
			// The recorder panel is shown only when recording is enabled by the caller.
			panelAvi.Visible = bEnableRecorder;
		}
		public void SetAviPanelVisable(bool bVisable)
		{
			panelAvi.Visible = bVisable;
		}
		/// <summary>
		/// Also resets the frame counter and progress display so the next recording starts from
		/// zero.
		/// </summary>
		private void EnableButtons()
		{
			btnSaveFile.Enabled=true;
			btnRecord.Enabled=true;
			btnStop.Enabled=false;
			numericUpDownInterval.Enabled=true;			
			numericUpDownFrame.Enabled=true;
			m_iCapNum = 0;
			progressBar1.Value=0;
			txtPos.Text = "0";
		}
		private void DisableButtons()
		{
			btnSaveFile.Enabled=false;
			btnRecord.Enabled=false;
			btnStop.Enabled=true;
			numericUpDownInterval.Enabled=false;			
			numericUpDownFrame.Enabled=false;
		}
		public string CorrectPassword
		{
			get
			{
				return m_szCorrectPassword;
			}
		}
		public bool ConnectionAlive
		{
			get
			{
				return adamRemote1.ConnectionAlive;
			}
		}
		/// <summary>
		/// Does nothing while the connection is down; RunFileTransfer below follows the same rule.
		/// </summary>
		public void CaptureSnapshot()
		{
			if(adamRemote1.ConnectionAlive)
			{
				adamRemote1.CaptureSnapshot();
			}
		}
		public void RunFileTransfer()
		{
			if(adamRemote1.ConnectionAlive)
			{
				adamRemote1.RunFileTransfer();
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormRemoteCtl));
			this.adamRemote1 = new Advantech.Graph.AdamRemote();
			this.panelAvi = new System.Windows.Forms.Panel();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.labelCurrentFile = new System.Windows.Forms.Label();
			this.labelFileLen = new System.Windows.Forms.Label();
			this.txtPos = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.labelResidual = new System.Windows.Forms.Label();
			this.btnRecord = new System.Windows.Forms.Button();
			this.btnStop = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.numericUpDownInterval = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownFrame = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.btnSaveFile = new System.Windows.Forms.Button();
			this.txtFilePath = new System.Windows.Forms.TextBox();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.timer2 = new System.Windows.Forms.Timer(this.components);
			this.toolTipBtn = new System.Windows.Forms.ToolTip(this.components);
			this.panelAvi.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownInterval)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownFrame)).BeginInit();
			this.SuspendLayout();
			// 
			// adamRemote1
			// 
			this.adamRemote1.CanControl = true;
			this.adamRemote1.ConnectionTimeout = 5000;
			this.adamRemote1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.adamRemote1.DrawHighQuality = false;
			this.adamRemote1.Location = new System.Drawing.Point(0, 0);
			this.adamRemote1.Name = "adamRemote1";
			this.adamRemote1.Registration = "";
			this.adamRemote1.RemoteIP = null;
			this.adamRemote1.SendMouseMove = false;
			this.adamRemote1.Size = new System.Drawing.Size(751, 405);
			this.adamRemote1.TabIndex = 5;
			this.adamRemote1.Text = "adamRemote1";
			this.adamRemote1.Title = null;
			this.adamRemote1.UpdateFrameInterval = 1;
			// 
			// panelAvi
			// 
			this.panelAvi.BackColor = System.Drawing.Color.Silver;
			this.panelAvi.Controls.Add(this.groupBox2);
			this.panelAvi.Controls.Add(this.groupBox1);
			this.panelAvi.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelAvi.Location = new System.Drawing.Point(0, 405);
			this.panelAvi.Name = "panelAvi";
			this.panelAvi.Size = new System.Drawing.Size(751, 104);
			this.panelAvi.TabIndex = 4;
			this.panelAvi.Visible = false;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.labelCurrentFile);
			this.groupBox2.Controls.Add(this.labelFileLen);
			this.groupBox2.Controls.Add(this.txtPos);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.progressBar1);
			this.groupBox2.Controls.Add(this.labelResidual);
			this.groupBox2.Controls.Add(this.btnRecord);
			this.groupBox2.Controls.Add(this.btnStop);
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox2.Location = new System.Drawing.Point(280, 0);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(471, 104);
			this.groupBox2.TabIndex = 31;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Capture action";
			// 
			// labelCurrentFile
			// 
			this.labelCurrentFile.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelCurrentFile.Location = new System.Drawing.Point(64, 48);
			this.labelCurrentFile.Name = "labelCurrentFile";
			this.labelCurrentFile.Size = new System.Drawing.Size(112, 16);
			this.labelCurrentFile.TabIndex = 32;
			this.labelCurrentFile.Text = "Current File Length is:";
			// 
			// labelFileLen
			// 
			this.labelFileLen.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelFileLen.Location = new System.Drawing.Point(184, 48);
			this.labelFileLen.Name = "labelFileLen";
			this.labelFileLen.Size = new System.Drawing.Size(224, 16);
			this.labelFileLen.TabIndex = 31;
			this.labelFileLen.Text = "0 Bytes";
			// 
			// txtPos
			// 
			this.txtPos.Location = new System.Drawing.Point(112, 72);
			this.txtPos.Name = "txtPos";
			this.txtPos.ReadOnly = true;
			this.txtPos.Size = new System.Drawing.Size(56, 22);
			this.txtPos.TabIndex = 30;
			this.txtPos.Text = "0";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(64, 72);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(40, 16);
			this.label3.TabIndex = 26;
			this.label3.Text = "Frame";
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(168, 72);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(240, 22);
			this.progressBar1.Step = 1;
			this.progressBar1.TabIndex = 25;
			// 
			// labelResidual
			// 
			this.labelResidual.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelResidual.Location = new System.Drawing.Point(64, 24);
			this.labelResidual.Name = "labelResidual";
			this.labelResidual.Size = new System.Drawing.Size(344, 16);
			this.labelResidual.TabIndex = 22;
			this.labelResidual.Text = "Residual Capacity is   :";
			// 
			// btnRecord
			// 
			this.btnRecord.Image = ((System.Drawing.Image)(resources.GetObject("btnRecord.Image")));
			this.btnRecord.Location = new System.Drawing.Point(8, 64);
			this.btnRecord.Name = "btnRecord";
			this.btnRecord.Size = new System.Drawing.Size(48, 32);
			this.btnRecord.TabIndex = 0;
			this.btnRecord.Click += new System.EventHandler(this.btnRecord_Click);
			// 
			// btnStop
			// 
			this.btnStop.Enabled = false;
			this.btnStop.Image = ((System.Drawing.Image)(resources.GetObject("btnStop.Image")));
			this.btnStop.Location = new System.Drawing.Point(8, 24);
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size(48, 32);
			this.btnStop.TabIndex = 0;
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.numericUpDownInterval);
			this.groupBox1.Controls.Add(this.numericUpDownFrame);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.btnSaveFile);
			this.groupBox1.Controls.Add(this.txtFilePath);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Left;
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(280, 104);
			this.groupBox1.TabIndex = 29;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Capture setting";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(160, 48);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(112, 16);
			this.label5.TabIndex = 30;
			this.label5.Text = "frames / second";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(160, 24);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(112, 16);
			this.label4.TabIndex = 29;
			this.label4.Text = "seconds (Max: 3600)";
			// 
			// numericUpDownInterval
			// 
			this.numericUpDownInterval.Location = new System.Drawing.Point(80, 40);
			this.numericUpDownInterval.Maximum = new decimal(new int[] {2, 0, 0, 0});
			this.numericUpDownInterval.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.numericUpDownInterval.Name = "numericUpDownInterval";
			this.numericUpDownInterval.ReadOnly = true;
			this.numericUpDownInterval.Size = new System.Drawing.Size(72, 22);
			this.numericUpDownInterval.TabIndex = 28;
			this.numericUpDownInterval.Value = new decimal(new int[] {1, 0, 0, 0});
			// 
			// numericUpDownFrame
			// 
			this.numericUpDownFrame.Location = new System.Drawing.Point(80, 16);
			this.numericUpDownFrame.Maximum = new decimal(new int[] {3600, 0, 0, 0});
			this.numericUpDownFrame.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.numericUpDownFrame.Name = "numericUpDownFrame";
			this.numericUpDownFrame.Size = new System.Drawing.Size(72, 22);
			this.numericUpDownFrame.TabIndex = 28;
			this.numericUpDownFrame.Value = new decimal(new int[] {60, 0, 0, 0});
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.TabIndex = 26;
			this.label2.Text = "Rate:";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 26;
			this.label1.Text = "Duration:";
			// 
			// btnSaveFile
			// 
			this.btnSaveFile.BackColor = System.Drawing.SystemColors.Control;
			this.btnSaveFile.Image = ((System.Drawing.Image)(resources.GetObject("btnSaveFile.Image")));
			this.btnSaveFile.Location = new System.Drawing.Point(240, 72);
			this.btnSaveFile.Name = "btnSaveFile";
			this.btnSaveFile.Size = new System.Drawing.Size(32, 22);
			this.btnSaveFile.TabIndex = 21;
			this.btnSaveFile.UseVisualStyleBackColor = false;
			this.btnSaveFile.Click += new System.EventHandler(this.btnSaveFile_Click);
			// 
			// txtFilePath
			// 
			this.txtFilePath.Location = new System.Drawing.Point(8, 72);
			this.txtFilePath.Name = "txtFilePath";
			this.txtFilePath.ReadOnly = true;
			this.txtFilePath.Size = new System.Drawing.Size(232, 22);
			this.txtFilePath.TabIndex = 24;
			// 
			// timer1
			// 
			this.timer1.Interval = 1;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.DefaultExt = "avi";
			this.saveFileDialog1.FileName = "DiagAVI";
			this.saveFileDialog1.Filter = "avi file (*.avi)|*.avi";
			this.saveFileDialog1.InitialDirectory = "C:";
			this.saveFileDialog1.OverwritePrompt = false;
			this.saveFileDialog1.RestoreDirectory = true;
			this.saveFileDialog1.Title = "DiagAnywhere AVI recording";
			// 
			// timer2
			// 
			this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
			// 
			// toolTipBtn
			// 
			this.toolTipBtn.IsBalloon = true;
			this.toolTipBtn.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
			this.toolTipBtn.ToolTipTitle = "Hint";
			// 
			// FormRemoteCtl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(751, 509);
			this.ControlBox = false;
			this.Controls.Add(this.adamRemote1);
			this.Controls.Add(this.panelAvi);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormRemoteCtl";
			this.ShowInTaskbar = false;
			this.Text = "DiagAnywhere Remote Control";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.SizeChanged += new System.EventHandler(this.FormRemoteCtl_SizeChanged);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormRemoteCtl_FormClosing);
			this.Load += new System.EventHandler(this.FormRemoteCtl_Load);
			this.panelAvi.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownInterval)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownFrame)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region Event Handler
		#region Form
		/// <summary>
		/// Only enables timer2; its interval is still the default 100 ms, which makes the first
		/// tick take the connect branch.
		/// </summary>
		private void FormRemoteCtl_Load(object sender, System.EventArgs e)
		{	//
			// Start to connect the device
			//
			timer2.Enabled = true;
		}

		/// <summary>
		/// Timers stop first so no tick enqueues frames or polls during shutdown; StopAviRecord
		/// then joins the worker so the AVI is closed before the remote session stops.
		/// </summary>
		private void FormRemoteCtl_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			timer2.Enabled = false;
			timer1.Enabled = false;
			// Stop worker thread for this thread....
			StopAviRecord();	
			// EndOfPorg....
			adamRemote1.Stop();
		}

		private void timer2_Tick(object sender, System.EventArgs e)
		{
			DialogResult result;
			// Disabled at entry so the modal dialogs and DNS lookup below cannot cause re-entrant
			// ticks; each path that continues re-enables it.
			timer2.Enabled = false;
			// An interval of 100 marks the first tick; setting it to 2000 after Start turns every
			// later tick into a connection poll.
			if(timer2.Interval==100)
			{	// Connect....
				result = DialogResult.OK;
				// Init the available space....
				GetDriveFreeSpace("C:");
				// A null password makes the form prompt for one; cancelling leaves result not OK
				// and the form closes.
				if(m_szPassword==null)
				{	// Input password....
					FormPassword	frmPassword = new FormPassword();
					result = frmPassword.ShowDialog();
					m_szPassword = frmPassword.Password;
					frmPassword.Dispose();
					frmPassword	= null;
				}
				if(result==DialogResult.OK)
				{	//
					// Check this remote IP is number or not?
					//
					bool bRet;
					// A literal address leaves RemoteIP as given; anything that fails to parse is
					// treated as a host name and replaced by the first address DNS returns.
					try
					{
						IPAddress.Parse(adamRemote1.RemoteIP);
						bRet = true;
					}catch
					{
						bRet = false;
					}
					if(!bRet)
					{	//
						// Try to resolve the host name....
						//
						try
						{
							m_statusBarMain.Text = "Resolving the Host Name '" + adamRemote1.RemoteIP + "'...";
							IPHostEntry Remote = Dns.GetHostEntry(adamRemote1.RemoteIP);
							adamRemote1.RemoteIP = Remote.AddressList[0].ToString();
						}catch
						{
							m_statusBarMain.Text = "Cannot resolve the Host Name '" + adamRemote1.RemoteIP + "'!";
							MessageBox.Show("Cannot resolve the Host Name '" + adamRemote1.RemoteIP + 
											"'! Please check the Host Name or the DNS!",
											"DiagAnywhere", 
											MessageBoxButtons.OK, 
											MessageBoxIcon.Error);
							Close();
							return;
						}
					}
					//
					// Connect the device....
					//
					m_statusBarMain.Text = "Connecting the device '" + adamRemote1.RemoteIP + "'...";
					adamRemote1.Start(m_szPassword);
					timer2.Interval = 2000;
					timer2.Enabled = true;
				}else
				{
					Close();
				}
			}else
			{	// Check Connection....
				bool	bStatus;
				bStatus = adamRemote1.ConnectionAlive;
				if(bStatus)
				{
					if(m_szCorrectPassword==null)
					{
						// Only the first successful poll records the password; later polls keep
						// it.
						m_szCorrectPassword = m_szPassword;
					}
					// The status bar is updated only when the state changes, so polling every 2 s
					// does not rewrite the same text; until a session was accepted once, a failed
					// poll replaces the "Connecting" text.
					if(bStatus!=m_bConnected)
					{
						m_statusBarMain.Text = "Connected to the device '" + adamRemote1.RemoteIP + "'!";
						m_bConnected = bStatus;
					}
				}else
				{
					if(bStatus!=m_bConnected || m_szCorrectPassword==null)
					{
						m_statusBarMain.Text = "Not connected to the device '" + adamRemote1.RemoteIP + "'!";
						m_bConnected = bStatus;
					}
				}
				timer2.Enabled = true;
			}
		}
		#endregion

		#region Button
		private void btnSaveFile_Click(object sender, System.EventArgs e)
		{
			SelectFilePath();
		}

		/// <summary>
		/// timer1 stops before the join so no new frames are queued; the worker still writes what
		/// is queued. m_bThreadDone then becomes true with timer1 off, so the message is shown here
		/// instead.
		/// </summary>
		private void btnStop_Click(object sender, System.EventArgs e)
		{
			timer1.Enabled = false;			
			StopAviRecord();
			MessageBox.Show("Capture AVI file done!", "DiagAnywhere");
			EnableButtons();
		}

		private void btnRecord_Click(object sender, System.EventArgs e)
		{
			// An empty path opens the file dialog, and cancelling it aborts the recording.
			if((txtFilePath.Text.Length==0)&&(!SelectFilePath()))
				return;
			// An existing file is removed so recording starts fresh; if the delete fails, its
			// message is shown and nothing starts.
			if(File.Exists(txtFilePath.Text))
			{	
				try
				{
					File.Delete(txtFilePath.Text);
				}catch(Exception Err)
				{
					MessageBox.Show(Err.Message,"DiagAnywhere");
					return;
				}
			}
			m_iRate	= Convert.ToInt32(numericUpDownInterval.Value);
			m_iDuration	= Convert.ToInt32(numericUpDownFrame.Value);
			// Total frames are seconds times rate, e.g. 60 s at 2 fps gives 120.
			progressBar1.Maximum = m_iDuration * m_iRate;
			DisableButtons();
			// Queue and flags are reset before timer1 and the worker start, so neither sees state
			// left from the last session.
			m_bmpQueue.Clear();
			m_bThreadDone = false;
			m_bBufferDone = false;
			m_szMsg = "OK";
			// 1000 / rate gives the tick spacing: 1000 ms at rate 1, 500 ms at rate 2.
			timer1.Interval	= 1000 / m_iRate;
			timer1.Enabled = true;//start to read AVI
			StartAviRecord();
		}
		#endregion
		#endregion

		#region Private methods
		private bool SelectFilePath()
		{
			if ( saveFileDialog1.ShowDialog() == DialogResult.OK )
			{							
				txtFilePath.Text = saveFileDialog1.FileName;
				// The first two characters serve as the drive, e.g. "D:\a.avi" gives "D:".
				GetDriveFreeSpace(txtFilePath.Text.Substring(0, 2));
				return true;
			}
			return false;
		}
		/// <summary>
		/// Stores free and total space in bytes and shows them in Mb, e.g. 5368709120 bytes shows
		/// as 5120.0. Any failure disables the whole recorder panel.
		/// </summary>
		private void GetDriveFreeSpace(string strDrive)
		{
			try
			{
				DriveInfoSystem di = DriveInfo.GetInfo(strDrive);
				m_dblFreeSpace = Convert.ToDouble(di.Available);
				m_dblTotalSpace = Convert.ToDouble(di.Total);
				double	dblFree, dblTotal;
				dblFree = m_dblFreeSpace / 1024 / 1024;
				dblTotal = m_dblTotalSpace / 1024 / 1024;
				labelResidual.Text = strDrive + "Residual Capacity is   :  " + 
					dblFree.ToString("0.0") + " Mb(free) / " + dblTotal.ToString("0.0") + " Mb(total)";
				panelAvi.Enabled = true;
			}
			catch
			{
				labelResidual.Text = "GetDriveFreeSpace() failed!";
				panelAvi.Enabled = false;
			}
		}
		#endregion Private methods

		#region AVI methods
		private void StartAviRecord()
		{
			m_AviThread = new Thread(new ThreadStart(AviProc));
			m_AviThread.Start();
		}
		/// <summary>
		/// Harmless when nothing is recording. Otherwise it signals the end and blocks the UI
		/// thread until AviProc has drained the queue and closed the file.
		/// </summary>
		private void StopAviRecord()
		{
			if(m_AviThread!=null)
			{
				m_bBufferDone = true;
				m_AviThread.Join();
				m_AviThread = null;
			}
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{	// Capture screen....
			// Re-enabled below either to capture the next frame or to keep waiting for the worker
			// to finish.
			timer1.Enabled = false;
			// The worker has exited, by finishing or by an exception. The reference is cleared so
			// a later StopAviRecord does not join it again.
			if(m_bThreadDone)
			{
				m_AviThread = null;
				MessageBox.Show(m_szMsg, "DiagAnywhere");
				EnableButtons();
				return;
			}
			// Each failure, and reaching the last frame, records a message and falls through to
			// mark the buffer done. Later ticks then only wait for the worker.
			if(!m_bBufferDone && m_iCapNum < progressBar1.Maximum)
			{	
				if(adamRemote1.ConnectionAlive)
				{
					m_bmp = adamRemote1.CaptureScreen();
					if(m_bmp!=null)
					{
						lock(m_bmpQueue.SyncRoot)
						{
							m_bmpQueue.Enqueue(m_bmp);
						}
						m_iCapNum++;
						// Checked after the frame is queued, so the frame that crosses the limit
						// is still written.
						if(CheckFileLen())
						{
							progressBar1.Value = m_iCapNum;
							txtPos.Text = m_iCapNum.ToString();
							if(m_iCapNum < progressBar1.Maximum)
							{
								timer1.Enabled = true;
								return;
							}else
							{
								m_szMsg = "Capture AVI file done!";
							}
						}else
						{
							m_szMsg = "Residual Capacity is not enough!";
						}
					}else
					{
						m_szMsg = "Failed to capture the image!";
					}
				}else
				{
					m_szMsg = "There is no connection!";
				}
			}
			m_bBufferDone = true;
			timer1.Enabled = true;
		}
		/// <summary>
		/// The first dequeued bitmap creates the video stream at m_iRate, and each later one is
		/// added as a frame. Every bitmap is disposed after being handed to the writer.
		/// </summary>
		private void AviProc()
		{
			AviManager	aviManager;
			VideoStream	aviStream = null;
			Bitmap		bmp;
			bool		bFirst = true;

			try
			{
				aviManager = new AviManager (txtFilePath.Text, false);
				while(true)
				{
					lock(m_bmpQueue.SyncRoot)
					{
						if(m_bmpQueue.Count>0)
						{
							bmp = (Bitmap)m_bmpQueue.Dequeue();
						}else
						{
							bmp = null;
						}
					}
					if(bmp!=null)
					{
						if( bFirst )
						{
							aviStream = aviManager.AddVideoStream(true, m_iRate, bmp);
							bFirst = false;
						}else
						{
							aviStream.AddFrame(bmp);
						}
					}else if(m_bBufferDone)
					{	// End AVI....
						break;
					}
					// The 10 ms sleep keeps the loop from spinning while the queue is empty.
					Thread.Sleep(10);
					if(bmp!=null)
					{
						bmp.Dispose();
					}
				}
				aviManager.Close();
			}
			catch(Exception Err)
			{
				// A file that cannot be created or written ends the recording with its message.
				m_szMsg = Err.Message;
			}
			aviManager	= null;
			// Also reached after an exception, so timer1 always learns that the worker is gone.
			m_bThreadDone = true;
		}

		/// <summary>
		/// Compares the growing file with the free space measured when the drive was chosen, minus
		/// 10485760 bytes. For example, 104857600 free gives a limit of 94371840. A file not yet
		/// created passes.
		/// </summary>
		private bool CheckFileLen()
		{
			FileInfo fileInfo = new FileInfo(txtFilePath.Text);
			if( fileInfo.Exists )
			{
				if(fileInfo.Length > (m_dblFreeSpace - 10485760))
				{
					return false;
				}
				RefreshFileLen(fileInfo.Length);
			}
			return true;
		}
		/// <summary>
		/// Picks the unit by powers of 1024, e.g. 1572864 shows as "1.5 MB". Sizes of
		/// 1125899906842624 or more leave the text unchanged.
		/// </summary>
		private void RefreshFileLen(long lFileLen)
		{
			double	dblLen;
			if(lFileLen < 1024)
			{
				dblLen	= lFileLen;
				labelFileLen.Text = dblLen.ToString("0.0") + " Bytes";
			}else if(lFileLen < 1048576)
			{
				dblLen	= lFileLen / 1024.0;
				labelFileLen.Text = dblLen.ToString("0.0") + " KB";
			}else if(lFileLen < 1073741824)
			{
				dblLen	= lFileLen;
				dblLen	= dblLen / 1024 / 1024;
				labelFileLen.Text = dblLen.ToString("0.0") + " MB";
			}else if(lFileLen < 1099511627776)
			{
				dblLen	= lFileLen / 1024.0 / 1024 / 1024;
				labelFileLen.Text = dblLen.ToString("0.0") + " GB";
			}else if(lFileLen < 1125899906842624)
			{
				dblLen	= lFileLen / 1024.0 / 1024 / 1024 / 1024;
				labelFileLen.Text = dblLen.ToString("0.0") + " TB";
			}
			// Repaints at once because the UI thread stays busy inside the timer tick.
			labelFileLen.Update();
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Disposes the remote view and the timer/tooltip container before the base form.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				adamRemote1.Dispose();
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion Protected methods

		/// <summary>
		/// Keeps the borderless form maximized; any attempt to restore or resize snaps it back.
		/// </summary>
		private void FormRemoteCtl_SizeChanged(object sender, System.EventArgs e)
		{
			if(WindowState != FormWindowState.Maximized)
				WindowState = FormWindowState.Maximized;
		}
	}
}
