/*
 * Stand-in for the device maker's Adam library: the record of one device found on the network,
 * with the members the program reads and DialogFormSearch fills.
 */
namespace Advantech.Adam
{
	public class AdamInformation
	{
		private byte[] m_byIP = new byte[4];
		private byte[] m_byMac = new byte[6];
		private string m_szDeviceName = "";
		private int m_iHardwareType;
		private string m_szPassword;
		private int m_iHostIdleTime;

		public byte[] IP { get { return m_byIP; } set { m_byIP = value; } }
		public byte[] Mac { get { return m_byMac; } set { m_byMac = value; } }
		public string DeviceName { get { return m_szDeviceName; } set { m_szDeviceName = value; } }
		public int HardwareType { get { return m_iHardwareType; } set { m_iHardwareType = value; } }
		public string Password { get { return m_szPassword; } set { m_szPassword = value; } }
		public int HostIdleTime { get { return m_iHostIdleTime; } set { m_iHostIdleTime = value; } }
	}
}
