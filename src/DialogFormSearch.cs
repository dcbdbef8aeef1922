/*
 * The dialog that talks to the devices (shared device-protocol.md): LAN or remote agent search,
 * reading and applying a device's network setting, and the group actions (time sync, wake-up,
 * shutdown). The work runs on a thread while the progress bar counts the timeout; a search or
 * network dialog closes itself when it is done, a group action lists each device's result and stays
 * open until the user closes it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Advantech.Adam;

namespace DiagAnywhereUtility
{
	public class DialogFormSearch : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.ListBox listBoxResult;
		private System.Windows.Forms.Button buttonClose;
		private Thread m_thread;
		private volatile bool m_bDone;
		private DateTime m_dtStart;
		private ArrayList m_lstRemoteDevice;
		private ArrayList m_lstIP;
		private ArrayList m_lstPassword;
		private ArrayList m_lstTimeout;
		private ArrayList m_lstMac;
		private int m_iMode = -1;
		private int m_iTimeout;
		private string m_szAgent;
		private int m_iSearchPort = 5048;
		private int m_iAgentPort = 2394;
		private byte[] m_byMac = new byte[6];
		private int m_iDhcpEnable;
		private byte[] m_byIP = new byte[4];
		private byte[] m_bySubnet = new byte[4];
		private byte[] m_byGateway = new byte[4];
		private int m_iDhcpOK;

		public DialogFormSearch(ref ArrayList lstRemoteDevice, int iTimeout, string szAgent)
		{
			InitializeComponent();
			m_lstRemoteDevice = lstRemoteDevice;
			m_iTimeout = iTimeout;
			m_szAgent = szAgent;
		}

		public DialogFormSearch(int iMode, int iTimeout)
		{
			InitializeComponent();
			m_iMode = iMode;
			m_iTimeout = iTimeout;
		}

		public DialogFormSearch(ref ArrayList ipList, ref ArrayList timeoutList)
		{
			InitializeComponent();
			m_lstIP = ipList;
			m_lstTimeout = timeoutList;
		}

		public DialogFormSearch(ref ArrayList mac)
		{
			InitializeComponent();
			m_lstMac = mac;
		}

		public DialogFormSearch(ref ArrayList ipList, ref ArrayList pwdList, ref ArrayList timeoutList)
		{
			InitializeComponent();
			m_lstIP = ipList;
			m_lstPassword = pwdList;
			m_lstTimeout = timeoutList;
		}

		public int SearchPort { set { m_iSearchPort = value; } }
		public int AgentPort { set { m_iAgentPort = value; } }
		public byte[] Mac { set { m_byMac = value; } }
		public int DhcpEnable { get { return m_iDhcpEnable; } set { m_iDhcpEnable = value; } }
		public byte[] NetworkIP { get { return m_byIP; } set { m_byIP = value; } }
		public byte[] Subnet { get { return m_bySubnet; } set { m_bySubnet = value; } }
		public byte[] Gateway { get { return m_byGateway; } set { m_byGateway = value; } }
		public int DhcpOK { get { return m_iDhcpOK; } }

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.labelStatus = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.listBoxResult = new System.Windows.Forms.ListBox();
			this.buttonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelStatus
			// 
			this.labelStatus.Location = new System.Drawing.Point(12, 12);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(300, 20);
			this.labelStatus.Text = "Searching the devices, please wait...";
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(12, 38);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(300, 20);
			// 
			// timer1
			// 
			this.timer1.Interval = 100;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// listBoxResult
			// 
			this.listBoxResult.Location = new System.Drawing.Point(12, 66);
			this.listBoxResult.Name = "listBoxResult";
			this.listBoxResult.Size = new System.Drawing.Size(300, 160);
			this.listBoxResult.Visible = false;
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonClose.Enabled = false;
			this.buttonClose.Location = new System.Drawing.Point(237, 234);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(75, 23);
			this.buttonClose.Text = "Close";
			this.buttonClose.Visible = false;
			// 
			// DialogFormSearch
			// 
			this.AcceptButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(324, 70);
			this.ControlBox = false;
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.listBoxResult);
			this.Controls.Add(this.buttonClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "DialogFormSearch";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "DiagAnywhere";
			this.Shown += new System.EventHandler(this.DialogFormSearch_Shown);
			this.ResumeLayout(false);
		}
		#endregion

		private bool GroupMode
		{
			get { return m_lstIP != null || m_lstMac != null; }
		}

		private void DialogFormSearch_Shown(object sender, System.EventArgs e)
		{
			if (m_iMode >= 0 || GroupMode)
				labelStatus.Text = "Communicating with the device, please wait...";
			if (GroupMode) {
				ClientSize = new System.Drawing.Size(324, 266);
				listBoxResult.Visible = buttonClose.Visible = true;
			}
			m_dtStart = DateTime.Now;
			m_thread = new Thread(new ThreadStart(Run));
			m_thread.IsBackground = true;
			m_thread.Start();
			timer1.Enabled = true;
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			double dblPart = (DateTime.Now - m_dtStart).TotalMilliseconds / Math.Max(1, m_iTimeout);
			progressBar1.Value = (int)(Math.Min(1.0, dblPart) * progressBar1.Maximum);
			if (m_bDone) {
				timer1.Enabled = false;
				if (GroupMode) {
					labelStatus.Text = "Done.";
					progressBar1.Value = progressBar1.Maximum;
					buttonClose.Enabled = true;
				} else {
					DialogResult = DialogResult.OK;
				}
			}
		}

		private void Run()
		{
			try {
				if (m_lstRemoteDevice != null) {
					if (m_szAgent == null || m_szAgent.Length == 0)
						SearchLan();
					else
						SearchAgent();
				} else if (m_iMode == 0) {
					ReadNetwork();
				} else if (m_iMode == 1) {
					ApplyNetwork();
				} else if (m_lstMac != null) {
					WakeUp();
				} else {
					for (int i = 0; i < m_lstIP.Count; i++)
						Report(m_lstIP[i] + ": " + (m_lstPassword == null ? TimeSync(i) : Shutdown(i)));
				}
			} catch {
			}
			m_bDone = true;
		}

		#region Device protocol
		/// <summary>
		/// The directed broadcast address (address OR NOT mask) of each local IPv4 adapter.
		/// </summary>
		private static ArrayList GetBroadcasts()
		{
			ArrayList lstBroadcast = new ArrayList();
			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces()) {
				if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
					continue;
				foreach (UnicastIPAddressInformation ua in nic.GetIPProperties().UnicastAddresses) {
					if (ua.Address.AddressFamily != AddressFamily.InterNetwork || ua.IPv4Mask == null)
						continue;
					byte[] byIP = ua.Address.GetAddressBytes();
					byte[] byMask = ua.IPv4Mask.GetAddressBytes();
					for (int i = 0; i < 4; i++)
						byIP[i] = (byte)(byIP[i] | ~byMask[i]);
					lstBroadcast.Add(new IPAddress(byIP));
				}
			}
			return lstBroadcast;
		}

		/// <summary>
		/// Sends the request to every adapter's broadcast address on SearchPort and collects the
		/// answers that start with byReply until the timeout, or until the first one.
		/// </summary>
		private ArrayList Exchange(byte[] byRequest, byte byReply, bool bFirstOnly)
		{
			ArrayList lstReply = new ArrayList();
			using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0))) {
				udp.EnableBroadcast = true;
				foreach (IPAddress broadcast in GetBroadcasts()) {
					try {
						udp.Send(byRequest, byRequest.Length, new IPEndPoint(broadcast, m_iSearchPort));
					} catch (SocketException) {
					}
				}
				DateTime dtEnd = DateTime.Now.AddMilliseconds(m_iTimeout);
				while (DateTime.Now < dtEnd) {
					udp.Client.ReceiveTimeout = Math.Max(1, (int)(dtEnd - DateTime.Now).TotalMilliseconds);
					IPEndPoint from = null;
					byte[] by;
					try {
						by = udp.Receive(ref from);
					} catch (SocketException) {
						break;
					}
					if (by.Length >= 2 && by[0] == byReply) {
						lstReply.Add(by);
						if (bFirstOnly)
							break;
					}
				}
			}
			return lstReply;
		}

		/// <summary>
		/// Reads device record R (IP[4] MAC[6] HardwareType NameLength Name) at iOffset; returns
		/// the offset after it.
		/// </summary>
		private static int ReadRecord(byte[] by, int iOffset, out AdamInformation adamObject)
		{
			adamObject = new AdamInformation();
			adamObject.IP = new byte[4];
			adamObject.Mac = new byte[6];
			Array.Copy(by, iOffset, adamObject.IP, 0, 4);
			Array.Copy(by, iOffset + 4, adamObject.Mac, 0, 6);
			adamObject.HardwareType = by[iOffset + 10];
			int iLength = by[iOffset + 11];
			adamObject.DeviceName = Encoding.ASCII.GetString(by, iOffset + 12, iLength);
			return iOffset + 12 + iLength;
		}

		private void AddDevice(AdamInformation adamObject)
		{
			lock (m_lstRemoteDevice.SyncRoot) {
				foreach (AdamInformation old in m_lstRemoteDevice) {
					if (new IPAddress(old.IP).Equals(new IPAddress(adamObject.IP)))
						return;
				}
				m_lstRemoteDevice.Add(adamObject);
			}
		}

		private void SearchLan()
		{
			foreach (byte[] by in Exchange(new byte[] { 0x01 }, 0x01, false)) {
				AdamInformation adamObject;
				if (by[1] == 0x01 && by.Length >= 14) {
					ReadRecord(by, 2, out adamObject);
					AddDevice(adamObject);
				}
			}
		}

		private void SearchAgent()
		{
			using (TcpClient tcp = new TcpClient()) {
				IAsyncResult ar = tcp.BeginConnect(m_szAgent, m_iAgentPort, null, null);
				if (!ar.AsyncWaitHandle.WaitOne(m_iTimeout))
					return;
				tcp.EndConnect(ar);
				tcp.ReceiveTimeout = m_iTimeout;
				NetworkStream stream = tcp.GetStream();
				byte[] byHeader = new byte[14];
				byHeader[0] = 0x84;
				stream.Write(byHeader, 0, byHeader.Length);
				MemoryStream ms = new MemoryStream();
				stream.CopyTo(ms);
				byte[] by = ms.ToArray();
				if (by.Length < 3 || by[0] != 0x84 || by[1] != 0x01)
					return;
				int iOffset = 3;
				for (int i = 0; i < by[2]; i++) {
					AdamInformation adamObject;
					iOffset = ReadRecord(by, iOffset, out adamObject);
					AddDevice(adamObject);
				}
			}
		}

		private void ReadNetwork()
		{
			byte[] byRequest = new byte[7];
			byRequest[0] = 0x02;
			Array.Copy(m_byMac, 0, byRequest, 1, 6);
			foreach (byte[] by in Exchange(byRequest, 0x02, true)) {
				if (by[1] == 0x01 && by.Length >= 15) {
					m_iDhcpEnable = by[2];
					m_byIP = new byte[4];
					m_bySubnet = new byte[4];
					m_byGateway = new byte[4];
					Array.Copy(by, 3, m_byIP, 0, 4);
					Array.Copy(by, 7, m_bySubnet, 0, 4);
					Array.Copy(by, 11, m_byGateway, 0, 4);
					m_iDhcpOK = 1;
				}
			}
		}

		private void ApplyNetwork()
		{
			byte[] byRequest = new byte[20];
			byRequest[0] = 0x03;
			Array.Copy(m_byMac, 0, byRequest, 1, 6);
			byRequest[7] = (byte)m_iDhcpEnable;
			// With DHCP on, an address left unparseable in the dialog goes as 0.0.0.0.
			if (m_byIP != null)
				Array.Copy(m_byIP, 0, byRequest, 8, 4);
			if (m_bySubnet != null)
				Array.Copy(m_bySubnet, 0, byRequest, 12, 4);
			if (m_byGateway != null)
				Array.Copy(m_byGateway, 0, byRequest, 16, 4);
			foreach (byte[] by in Exchange(byRequest, 0x03, true))
				m_iDhcpOK = by[1];
		}

		private void Report(string sz)
		{
			BeginInvoke(new MethodInvoker(() => listBoxResult.Items.Add(sz)));
		}

		/// <summary>
		/// One request on the device's agent port with its own timeout; returns the reply, or null.
		/// </summary>
		private byte[] AgentRequest(int i, byte[] byRequest, int iReply)
		{
			int iTimeout = Convert.ToInt32(m_lstTimeout[i]);
			try {
				using (TcpClient tcp = new TcpClient()) {
					IAsyncResult ar = tcp.BeginConnect(m_lstIP[i].ToString(), m_iAgentPort, null, null);
					if (!ar.AsyncWaitHandle.WaitOne(iTimeout))
						return null;
					tcp.EndConnect(ar);
					tcp.ReceiveTimeout = iTimeout;
					NetworkStream stream = tcp.GetStream();
					stream.Write(byRequest, 0, byRequest.Length);
					byte[] by = new byte[iReply];
					int iRead = 0, n;
					while (iRead < iReply && (n = stream.Read(by, iRead, iReply - iRead)) > 0)
						iRead += n;
					return iRead == iReply ? by : null;
				}
			} catch {
				return null;
			}
		}

		/// <summary>0x82: sets the device's clock to this PC's local time.</summary>
		private string TimeSync(int i)
		{
			DateTime dtNow = DateTime.Now;
			byte[] byHeader = new byte[14];
			byHeader[0] = 0x82;
			BitConverter.GetBytes((ushort)dtNow.Year).CopyTo(byHeader, 1);
			byHeader[3] = (byte)dtNow.Month;
			byHeader[4] = (byte)dtNow.Day;
			byHeader[5] = (byte)dtNow.Hour;
			byHeader[6] = (byte)dtNow.Minute;
			byHeader[7] = (byte)dtNow.Second;
			byte[] by = AgentRequest(i, byHeader, 2);
			return (by != null && by[0] == 0x82 && by[1] == 0x01) ? "Synchronized" : "Failed";
		}

		/// <summary>0x83 with the device's own password.</summary>
		private string Shutdown(int i)
		{
			byte[] byPassword = Encoding.ASCII.GetBytes(m_lstPassword[i].ToString());
			byte[] byRequest = new byte[14 + byPassword.Length];
			byRequest[0] = 0x83;
			byRequest[13] = (byte)byPassword.Length;
			byPassword.CopyTo(byRequest, 14);
			byte[] by = AgentRequest(i, byRequest, 2);
			if (by == null || by[0] != 0x83)
				return "Failed";
			return by[1] == 1 ? "Shutting down" : "Wrong password";
		}

		/// <summary>The magic packet (6 x 0xFF, the MAC 16 times) to every adapter's broadcast address on port 9.</summary>
		private void WakeUp()
		{
			using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0))) {
				udp.EnableBroadcast = true;
				foreach (string szMac in m_lstMac) {
					byte[] byPacket = new byte[102];
					for (int i = 0; i < 6; i++)
						byPacket[i] = 0xFF;
					for (int i = 0; i < 96; i++)
						byPacket[6 + i] = Convert.ToByte(szMac.Substring((i % 6) * 2, 2), 16);
					int iSent = 0;
					foreach (IPAddress broadcast in GetBroadcasts()) {
						try {
							udp.Send(byPacket, byPacket.Length, new IPEndPoint(broadcast, 9));
							iSent++;
						} catch (SocketException) {
						}
					}
					Report(szMac + ": " + (iSent > 0 ? "Magic packet sent" : "Failed"));
				}
			}
		}
		#endregion
	}
}
