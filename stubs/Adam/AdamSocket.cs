/*
 * Stand-in for the device maker's Adam library: only the member the program calls.
 * GetLocalNetwork lists this machine's adapter addresses (IPv4 and IPv6); the loopback interface and
 * loopback addresses are left out.
 */
using System.Collections;
using System.Net;
using System.Net.NetworkInformation;

namespace Advantech.Adam
{
	public class AdamSocket
	{
		public static bool GetLocalNetwork(out string[] szIPs)
		{
			ArrayList lstIP = new ArrayList();
			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback ||
					(nic.OperationalStatus != OperationalStatus.Up && nic.OperationalStatus != OperationalStatus.Unknown))
					continue;
				foreach (UnicastIPAddressInformation ua in nic.GetIPProperties().UnicastAddresses)
				{
					if (!IPAddress.IsLoopback(ua.Address))
						lstIP.Add(ua.Address.ToString());
				}
			}
			szIPs = (string[])lstIP.ToArray(typeof(string));
			return true;
		}
	}
}
