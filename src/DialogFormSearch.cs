/*
 * The dialog that talks to the devices (shared device-protocol.md): LAN or remote agent search,
 * reading and applying a device's network setting, and the group actions (time sync, wake-up,
 * shutdown). The protocol work is filled by the device issues.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Advantech.Adam;

namespace DiagAnywhereUtility
{
	public class DialogFormSearch : System.Windows.Forms.Form
	{
		private ArrayList m_lstRemoteDevice;
		private ArrayList m_lstIP;
		private ArrayList m_lstPassword;
		private ArrayList m_lstTimeout;
		private ArrayList m_lstMac;
		private int m_iMode;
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
			m_lstRemoteDevice = lstRemoteDevice;
			m_iTimeout = iTimeout;
			m_szAgent = szAgent;
		}

		public DialogFormSearch(int iMode, int iTimeout)
		{
			m_iMode = iMode;
			m_iTimeout = iTimeout;
		}

		public DialogFormSearch(ref ArrayList ipList, ref ArrayList timeoutList)
		{
			m_lstIP = ipList;
			m_lstTimeout = timeoutList;
		}

		public DialogFormSearch(ref ArrayList mac)
		{
			m_lstMac = mac;
		}

		public DialogFormSearch(ref ArrayList ipList, ref ArrayList pwdList, ref ArrayList timeoutList)
		{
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
	}
}
