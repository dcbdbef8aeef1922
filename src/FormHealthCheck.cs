/*
 * Polls a list of devices one at a time over TCP and fills a results table with each device's CPU
 * load, memory use, temperatures and voltages. On load, the form copies device names and IP
 * addresses from the caller's list view into its own list. It keeps m_lstIPs and the rows in the
 * same order, so one index, m_iCount, addresses both. The Start button runs timer1, whose tick
 * handler is a three-step state machine: begin a connect, wait for it, then exchange data and fill
 * the row. After the last row, the timer pauses for the chosen interval and the pass starts again
 * at the first device.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;

namespace DiagAnywhereUtility
{
	/// <summary>
	/// Summary description for FormHealthCheck.
	/// </summary>
	public class FormHealthCheck : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		private string m_szGroupName;
		private int m_iRowTotal;
		/// <summary>
		/// Step of the per-device cycle in timer1_Tick: 0 starts a connect, 1 waits for it, 2
		/// exchanges data and closes the socket before going back to 0.
		/// </summary>
		private int m_iStatus;
		private int m_iCount;
		/// <summary>
		/// Timeout in milliseconds. Poll takes microseconds, hence the multiplication by 1000 in
		/// the socket helpers.
		/// </summary>
		private int m_iTimeout;
		private int m_iRetry;
		private bool m_bRunning;
		private bool m_bForAll;
		/// <summary>
		/// The caller's device list, read only in FormHealthCheck_Load; its sub-item 3 holds the IP
		/// text.
		/// </summary>
		private System.Windows.Forms.ListView m_listViewGroup;
		/// <summary>
		/// Socket for the device being checked, null between devices; ConnectCallback compares
		/// against it to spot a connect that finished too late.
		/// </summary>
		private System.Net.Sockets.Socket m_tcpSocket;
		private System.Net.IPAddress m_ipCurrent;
		private System.Collections.ArrayList m_lstIPs;
		private System.Windows.Forms.ListView listViewGroup;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label labelGroup;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown numericUpDownInterval;
		private System.Windows.Forms.RadioButton radioButtonTempF;
		private System.Windows.Forms.RadioButton radioButtonTempC;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonStart;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.ColumnHeader columnHeader8;

		private int m_iAgentPort;

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormHealthCheck));
			this.listViewGroup = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
			this.panel2 = new System.Windows.Forms.Panel();
			this.labelGroup = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.numericUpDownInterval = new System.Windows.Forms.NumericUpDown();
			this.radioButtonTempF = new System.Windows.Forms.RadioButton();
			this.radioButtonTempC = new System.Windows.Forms.RadioButton();
			this.label4 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonStart = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownInterval)).BeginInit();
			this.SuspendLayout();
			// 
			// listViewGroup
			// 
			this.listViewGroup.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
	this.columnHeader1,
	this.columnHeader2,
	this.columnHeader3,
	this.columnHeader4,
	this.columnHeader5,
	this.columnHeader6,
	this.columnHeader7,
	this.columnHeader8});
			this.listViewGroup.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewGroup.FullRowSelect = true;
			this.listViewGroup.HideSelection = false;
			this.listViewGroup.Location = new System.Drawing.Point(0, 24);
			this.listViewGroup.Name = "listViewGroup";
			this.listViewGroup.Size = new System.Drawing.Size(744, 446);
			this.listViewGroup.TabIndex = 6;
			this.listViewGroup.UseCompatibleStateImageBehavior = false;
			this.listViewGroup.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Device Name";
			this.columnHeader1.Width = 142;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "IP";
			this.columnHeader2.Width = 93;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "CPU";
			this.columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader3.Width = 40;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Memory";
			this.columnHeader4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader4.Width = 58;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "CPU Temp.";
			this.columnHeader5.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader5.Width = 76;
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "Board Temp.";
			this.columnHeader6.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader6.Width = 80;
			// 
			// columnHeader7
			// 
			this.columnHeader7.Text = "Voltages";
			this.columnHeader7.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader7.Width = 169;
			// 
			// columnHeader8
			// 
			this.columnHeader8.Text = "Status";
			this.columnHeader8.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader8.Width = 79;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.labelGroup);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(744, 24);
			this.panel2.TabIndex = 5;
			// 
			// labelGroup
			// 
			this.labelGroup.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelGroup.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.labelGroup.Location = new System.Drawing.Point(0, 0);
			this.labelGroup.Name = "labelGroup";
			this.labelGroup.Size = new System.Drawing.Size(744, 24);
			this.labelGroup.TabIndex = 1;
			this.labelGroup.Text = "Group";
			this.labelGroup.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.numericUpDownInterval);
			this.panel1.Controls.Add(this.radioButtonTempF);
			this.panel1.Controls.Add(this.radioButtonTempC);
			this.panel1.Controls.Add(this.label4);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.buttonStart);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(744, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(144, 470);
			this.panel1.TabIndex = 4;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(80, 136);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 23);
			this.label2.TabIndex = 16;
			this.label2.Text = "Seconds";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numericUpDownInterval
			// 
			this.numericUpDownInterval.Location = new System.Drawing.Point(8, 136);
			this.numericUpDownInterval.Maximum = new System.Decimal(new int[] {
	30,
	0,
	0,
	0});
			this.numericUpDownInterval.Minimum = new System.Decimal(new int[] {
	1,
	0,
	0,
	0});
			this.numericUpDownInterval.Name = "numericUpDownInterval";
			this.numericUpDownInterval.Size = new System.Drawing.Size(56, 22);
			this.numericUpDownInterval.TabIndex = 15;
			this.numericUpDownInterval.Value = new System.Decimal(new int[] {
	5,
	0,
	0,
	0});
			// 
			// radioButtonTempF
			// 
			this.radioButtonTempF.Location = new System.Drawing.Point(80, 56);
			this.radioButtonTempF.Name = "radioButtonTempF";
			this.radioButtonTempF.Size = new System.Drawing.Size(48, 24);
			this.radioButtonTempF.TabIndex = 14;
			this.radioButtonTempF.Text = "\'F";
			// 
			// radioButtonTempC
			// 
			this.radioButtonTempC.Checked = true;
			this.radioButtonTempC.Location = new System.Drawing.Point(8, 56);
			this.radioButtonTempC.Name = "radioButtonTempC";
			this.radioButtonTempC.Size = new System.Drawing.Size(48, 24);
			this.radioButtonTempC.TabIndex = 13;
			this.radioButtonTempC.TabStop = true;
			this.radioButtonTempC.Text = "\'C";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 104);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(128, 23);
			this.label4.TabIndex = 10;
			this.label4.Text = "Group Check Interval:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(128, 23);
			this.label1.TabIndex = 5;
			this.label1.Text = "Temperature Unit:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// buttonStart
			// 
			this.buttonStart.Enabled = false;
			this.buttonStart.Location = new System.Drawing.Point(8, 168);
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.Size = new System.Drawing.Size(128, 23);
			this.buttonStart.TabIndex = 1;
			this.buttonStart.Tag = "";
			this.buttonStart.Text = "Start";
			this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// FormHealthCheck
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(888, 470);
			this.Controls.Add(this.listViewGroup);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimizeBox = false;
			this.Name = "FormHealthCheck";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Health Check";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormHealthCheck_FormClosing);
			this.Load += new System.EventHandler(this.FormHealthCheck_Load);
			this.panel2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownInterval)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// When bForAll is set, every device with a known IP is taken; otherwise only the checked
		/// ones are. Each device is contacted on iAgentPort.
		/// </summary>
		public FormHealthCheck(bool bForAll, System.Windows.Forms.ListView listViewGroup, string szGroupName, int iTimeout, int iAgentPort)
		{
			InitializeComponent();
			
			m_bForAll = bForAll;
			m_tcpSocket = null;
			m_bRunning = false;
			m_listViewGroup = listViewGroup;
			m_szGroupName = szGroupName;
			m_iTimeout = iTimeout;	//will times 1000;
			m_iAgentPort = iAgentPort;
		}

		private void FormHealthCheck_Load(object sender, System.EventArgs e)
		{
			int		i;

			labelGroup.Text = m_szGroupName;
			m_iRowTotal = 0;
			//Load IP
			m_lstIPs = new ArrayList();
			listViewGroup.BeginUpdate();
			if (m_bForAll)
			{
				for (i=0; i<m_listViewGroup.Items.Count; i++)
				{
					// Rows reading Unknown are skipped, because IPAddress.Parse in timer1_Tick
					// needs a real address.
					if (m_listViewGroup.Items[i].SubItems[3].Text != "Unknown")
					{
						m_lstIPs.Add(m_listViewGroup.Items[i].SubItems[3].Text);
						listViewGroup.Items.Add(m_listViewGroup.Items[i].Text);
						// Six empty sub-items follow the IP, so indices 2 to 7 exist when
						// timer1_Tick writes results.
						listViewGroup.Items[m_iRowTotal].SubItems.Add(m_listViewGroup.Items[i].SubItems[3].Text);
						//CPU
						listViewGroup.Items[m_iRowTotal].SubItems.Add("");
						//Memory
						listViewGroup.Items[m_iRowTotal].SubItems.Add("");
						//CPU TEMP.
						listViewGroup.Items[m_iRowTotal].SubItems.Add("");
						//Board TEMP.
						listViewGroup.Items[m_iRowTotal].SubItems.Add("");
						//Voltages
						listViewGroup.Items[m_iRowTotal].SubItems.Add("");
						//Status
						listViewGroup.Items[m_iRowTotal].SubItems.Add("");
						m_iRowTotal = m_iRowTotal + 1;
					}
				}
			}
			else
			{
				for (i=0; i<m_listViewGroup.Items.Count; i++)
				{
					if (m_listViewGroup.Items[i].Checked && (m_listViewGroup.Items[i].SubItems[3].Text != "Unknown"))
					{
						m_lstIPs.Add(m_listViewGroup.Items[i].SubItems[3].Text);
						listViewGroup.Items.Add(m_listViewGroup.Items[i].Text);
						listViewGroup.Items[m_iRowTotal].SubItems.Add(m_listViewGroup.Items[i].SubItems[3].Text);
						//CPU
						listViewGroup.Items[m_iRowTotal].SubItems.Add("");
						//Memory
						listViewGroup.Items[m_iRowTotal].SubItems.Add("");
						//CPU TEMP.
						listViewGroup.Items[m_iRowTotal].SubItems.Add("");
						//Board TEMP.
						listViewGroup.Items[m_iRowTotal].SubItems.Add("");
						//Voltages
						listViewGroup.Items[m_iRowTotal].SubItems.Add("");
						//Status
						listViewGroup.Items[m_iRowTotal].SubItems.Add("");
						m_iRowTotal = m_iRowTotal + 1;
					}
				}
			}
			listViewGroup.EndUpdate();

			// Start stays disabled when no device qualified, so timer1_Tick never indexes an empty
			// list.
			if (listViewGroup.Items.Count > 0)
			{
				buttonStart.Enabled = true;
			}
		}

		/// <summary>
		/// The timer is stopped first so that no later tick uses the socket closed here.
		/// </summary>
		private void FormHealthCheck_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if (timer1.Enabled)
			{
				timer1.Enabled = false;
			}
			if (m_tcpSocket != null)
			{
				if (m_tcpSocket.Connected)
				{
					m_tcpSocket.Shutdown(SocketShutdown.Both);
				}
				m_tcpSocket.Close();
				m_tcpSocket = null;
			}
		}

		/// <summary>
		/// Starting resets m_iStatus and m_iCount, so each run begins with a fresh connect to the
		/// first device.
		/// </summary>
		private void buttonStart_Click(object sender, System.EventArgs e)
		{
			if (m_bRunning)
			{
				timer1.Enabled = false;
				m_bRunning = false;
				buttonStart.Text = "Start";
				// A connect still pending is dropped; Start begins again with a new socket.
				if (m_tcpSocket != null)
				{
					m_tcpSocket.Close();
					m_tcpSocket = null;
				}
			}
			else
			{
				buttonStart.Text = "Stop";
				m_bRunning = true;
				m_iStatus = 0;
				m_iCount = 0;
				timer1.Enabled = true;
			}
		}

		//Connect Complete Function.
		private void ConnectCallback(IAsyncResult ar)
		{
			try 
			{
			
				// Runs on a thread-pool thread. A failed connect throws in EndConnect and is
				// swallowed, leaving timer1_Tick to see an unconnected socket. If m_tcpSocket no
				// longer matches, this late socket is closed.
				Socket	s = (Socket) ar.AsyncState;
	            
				s.EndConnect(ar);
				if ((m_tcpSocket == null) || (s.Handle != m_tcpSocket.Handle))
				{
					s.Close();
				}
			} 
			catch
			{
			}
		}

		//Socket Send 
		private bool SocketSend(byte[] i_byData, int i_iLen)
		{
			int		iLen;

			// Waits up to m_iTimeout ms for writability and succeeds only if all i_iLen bytes go
			// out in one Send; a null socket or an exception gives false.
			try
			{
				if(m_tcpSocket != null)
				{	
					//Check whether local had message to sent
					if ( m_tcpSocket.Poll(m_iTimeout * 1000, SelectMode.SelectWrite))
					{	
						//SEND both header and everything to remote
						iLen = m_tcpSocket.Send(i_byData, i_iLen, SocketFlags.None);
						if (iLen == i_iLen)
						{
							return true;
						}
					}
				}
			}
			catch
			{
			}
			return false;
		}

		//Socket Receive 
		private bool SocketRecv(byte[] i_byData, out int o_iLen)
		{
			int		iLen = 0;
			int		iLenNeed;
			int		iTotalNeed;

			o_iLen = 0;
			// The reply length comes from the buffer size, which is 35 bytes for the health
			// request.
			iTotalNeed = i_byData.Length;
			try
			{
				if(m_tcpSocket != null)
				{
					while (o_iLen < iTotalNeed)
					{
						// Stops on silence past the timeout or on a dropped link; a closed peer
						// also polls readable, and then Receive returns 0 below.
						if ( (!m_tcpSocket.Poll(m_iTimeout * 1000, SelectMode.SelectRead)) || (!m_tcpSocket.Connected) )
						{
							break;
						}
						// Reads only what is buffered and never past the array end. For example,
						// with 20 of 35 bytes held and 40 available, 15 are requested.
						if (iTotalNeed-o_iLen < m_tcpSocket.Available)
							iLenNeed = iTotalNeed-o_iLen;
						else 
							iLenNeed = m_tcpSocket.Available;
						//Receive some data to i_byData
						iLen = m_tcpSocket.Receive(i_byData, o_iLen, iLenNeed, SocketFlags.None);
						if ( iLen == 0 ) 
						{
							break;
						}

						//Adjust the bytes received
						o_iLen = o_iLen + iLen;
					}
				}
			}
			catch
			{
			}

			return ( o_iLen == iTotalNeed );
		}
	//Socket End.

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			byte[]		byHeader = new byte[14];
			byte[]		byData = new byte[35];
			int			iLen;
			int			iCPU;
			int			iMemory;
			int			iCPUTemp;
			int			iBoardTemp;
			int			iV1;
			int			iV2;
			int			iV3;
			int			iV4;
			bool		bSuccess;

			// The timer is off while the handler runs, because Poll, Send and Receive may block
			// and must not be re-entered by another tick; it is re-enabled at the end.
			timer1.Enabled = false;
			if (m_iStatus == 0)
			{
				//Perfrom Connection
				m_ipCurrent = IPAddress.Parse((string)m_lstIPs[m_iCount]);
				IPEndPoint hostEndPoint = new IPEndPoint(m_ipCurrent, m_iAgentPort);
				listViewGroup.BeginUpdate();
				listViewGroup.Items[m_iCount].SubItems[7].Text = "Checking...";
				listViewGroup.EndUpdate();
				m_tcpSocket = new Socket(hostEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				m_tcpSocket.BeginConnect(hostEndPoint, new AsyncCallback(ConnectCallback), m_tcpSocket);
				m_iRetry = 0;
				m_iStatus = 1;
				timer1.Interval = 100;
			}
			else if (m_iStatus == 1)
			{
				//Wait until Timeout but m_tcpSocket is not connected.
				m_iRetry++;
				// Moves on once connected, or when m_iRetry * 100 (the tick interval) reaches
				// m_iTimeout (the second tick for 200). An unconnected socket still reaches step 2,
				// which marks the row Failed.
				if ( ((m_iRetry * 100) >= m_iTimeout) || (m_tcpSocket.Connected) )
				{
					m_iStatus = 2;
				}
			}
			else if (m_iStatus == 2)
			{
				//Perform Send/Recv.
				bSuccess = false;
				// -1 is shown as N/A; these defaults only reach the table when bSuccess is set.
				iCPU = -1;
				iMemory = 0;
				iCPUTemp = -1;
				iBoardTemp = -1;
				iV1 = -1;
				iV2 = -1;
				iV3 = -1;
				iV4 = -1;
				if (m_tcpSocket.Connected)
				{
					// The 14-byte request has 0x81 in byte 0 and zeros elsewhere, since the array
					// is new on each tick.
					byHeader[0] = 0x81;	//Send Header
					byHeader[13] = 0x00;
					if (SocketSend(byHeader, 14) && SocketRecv(byData, out iLen) && (iLen == 35))
					{
						// Byte 1 must be 0x01. Eight 32-bit integers in machine byte order follow
						// at offsets 2, 6, … 30.
						if (byData[1] == 0x01)
						{
							iCPU = BitConverter.ToInt32(byData, 2);
							iMemory = BitConverter.ToInt32(byData, 6);
							iCPUTemp = BitConverter.ToInt32(byData, 10);
							iBoardTemp = BitConverter.ToInt32(byData, 14);
							iV1 = BitConverter.ToInt32(byData, 18);
							iV2 = BitConverter.ToInt32(byData, 22);
							iV3 = BitConverter.ToInt32(byData, 26);
							iV4 = BitConverter.ToInt32(byData, 30);
							bSuccess = true;
						}
					}
				}
				//Complete
				if (m_tcpSocket.Connected)
				{
					m_tcpSocket.Shutdown(SocketShutdown.Both);
				}
				m_tcpSocket.Close();
				m_tcpSocket = null;

				//Set Status
				listViewGroup.BeginUpdate();
				if (bSuccess)
				{
					if (iCPU == -1)
						listViewGroup.Items[m_iCount].SubItems[2].Text = "N/A";
					else
						listViewGroup.Items[m_iCount].SubItems[2].Text = iCPU.ToString() + "%";
					listViewGroup.Items[m_iCount].SubItems[3].Text = iMemory.ToString() + "%";
					//CPU TEMP.
					if (iCPUTemp == -1)
						listViewGroup.Items[m_iCount].SubItems[4].Text = "N/A";
					else
					{
					
						// Tenths of a degree: 452 gives 45.2 'C, or 32 + 45.2 * 9 / 5 = 113.36,
						// shown as 113.4 'F.
						float fCPUTemp = iCPUTemp / 10F;
						if (radioButtonTempC.Checked)
						{
							listViewGroup.Items[m_iCount].SubItems[4].Text = fCPUTemp.ToString("0.0") + " '" + "C";
						}
						else
						{
							fCPUTemp = 32 + ((iCPUTemp / 10F) * 9F / 5F);
							listViewGroup.Items[m_iCount].SubItems[4].Text = fCPUTemp.ToString("0.0") + " '" + "F";
						}
					}
					//Board TEMP.
					if (iBoardTemp == -1)
						listViewGroup.Items[m_iCount].SubItems[5].Text = "N/A";
					else
					{
						float fBoardTemp = iBoardTemp / 10F;
						if (radioButtonTempC.Checked)
						{
							listViewGroup.Items[m_iCount].SubItems[5].Text = fBoardTemp.ToString("0.0") + " '" + "C";
						}
						else
						{
							fBoardTemp = 32 + ((iBoardTemp / 10F) * 9F / 5F);
							listViewGroup.Items[m_iCount].SubItems[5].Text = fBoardTemp.ToString("0.0") + " '" + "F";
						}
					}
					//Voltages
					if (iV1 == -1)
						listViewGroup.Items[m_iCount].SubItems[6].Text = "N/A";
					else
					{
						// Hundredths of a volt, so 330 shows as 3.30; only iV1 is tested for -1.
						float fV1 = iV1 / 100F;
						float fV2 = iV2 / 100F;
						float fV3 = iV3 / 100F;
						float fV4 = iV4 / 100F;
						listViewGroup.Items[m_iCount].SubItems[6].Text = fV1.ToString("0.00") + " / " + fV2.ToString("0.00") + " / " + fV3.ToString("0.00") + " / " + fV4.ToString("0.00") + " V";
					}
					//Status
					listViewGroup.Items[m_iCount].SubItems[7].Text = "Success";
				}
				else
				{
					//CPU
					listViewGroup.Items[m_iCount].SubItems[2].Text = "---";
					//Memory
					listViewGroup.Items[m_iCount].SubItems[3].Text = "---";
					//Temperature
					listViewGroup.Items[m_iCount].SubItems[4].Text = "---";
					listViewGroup.Items[m_iCount].SubItems[5].Text = "---";
					listViewGroup.Items[m_iCount].SubItems[6].Text = "---";
					//Status
					listViewGroup.Items[m_iCount].SubItems[7].Text = "Failed";
				}
				listViewGroup.EndUpdate();
				m_iCount++;
				// After the last row, the next tick waits the chosen seconds (5 gives 5000 ms),
				// and step 0 then restores 100 ms.
				if (m_iCount == m_iRowTotal)
				{
					//Check Start
					m_iCount = 0;
					timer1.Interval = (System.Convert.ToInt32(numericUpDownInterval.Value) * 1000);
				}
				m_iStatus = 0;
			}
			timer1.Enabled = true;
		}
	}
}
