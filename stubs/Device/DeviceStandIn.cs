/*
 * Stand-in for the embedded devices (shared device-protocol.md). Serves every device listed in the
 * device file, each on its own address: search, network setting read and apply on the UDP search
 * port, the remote agent search on the TCP agent port, the remote screen on the control port and
 * file transfer on the FTP port, health, time sync and shutdown on the agent port, and Wake-on-LAN on
 * UDP port 9: a device that was shut down answers nothing but its magic packet. Its screen is a picture it draws: the device's name, its clock and
 * the last input it received. Files sent to it land in $TMPDIR/device-standin/<address>/.
 * Prints one line per request it serves.
 * Usage: mono Device.exe [devices.txt] [searchPort] [agentPort] [controlPort] [ftpPort]
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceStandIn
{
	class Device
	{
		public byte[] IP;
		public byte[] Mac;
		public int HardwareType;
		public string Password;
		public string Name;
		public double[] Sensors;
		public int Dhcp;
		public byte[] SetIP, Mask = { 255, 255, 255, 0 }, Gateway;
		public string LastInput = "none";
		public TimeSpan ClockOffset;
		public volatile bool Down;

		/// <summary>Device record R: IP[4] MAC[6] HardwareType[1] NameLength[1] Name.</summary>
		public byte[] Record()
		{
			byte[] byName = Encoding.ASCII.GetBytes(Name);
			return IP.Concat(Mac).Concat(new[] { (byte)HardwareType, (byte)byName.Length }).Concat(byName).ToArray();
		}
	}

	class Program
	{
		static readonly List<Device> m_devices = new List<Device>();
		static readonly object m_lock = new object();

		static void Log(string sz)
		{
			lock (m_lock)
				Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + sz);
		}

		static void Main(string[] args)
		{
			string szFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.txt");
			int iSearchPort = args.Length > 1 ? int.Parse(args[1]) : 5048;
			int iAgentPort = args.Length > 2 ? int.Parse(args[2]) : 2394;
			int iControlPort = args.Length > 3 ? int.Parse(args[3]) : 987;
			int iFtpPort = args.Length > 4 ? int.Parse(args[4]) : 2395;
			foreach (string szLine in File.ReadAllLines(szFile)) {
				string[] f = szLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (f.Length < 5 || f[0].StartsWith("#"))
					continue;
				Device d = new Device();
				d.IP = IPAddress.Parse(f[0]).GetAddressBytes();
				d.Mac = Enumerable.Range(0, 6).Select(i => Convert.ToByte(f[1].Substring(i * 2, 2), 16)).ToArray();
				d.HardwareType = int.Parse(f[2]);
				d.Password = f[3];
				d.Name = f[4];
				d.Sensors = f.Skip(5).Select(s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
				d.SetIP = (byte[])d.IP.Clone();
				d.Gateway = new byte[] { d.IP[0], d.IP[1], d.IP[2], 1 };
				m_devices.Add(d);
				Log("device " + f[0] + " " + d.Name);
			}
			new Thread(() => ServeTcp(iAgentPort, ServeAgent)) { IsBackground = true }.Start();
			new Thread(() => ServeTcp(iControlPort, ServeControl)) { IsBackground = true }.Start();
			new Thread(() => ServeTcp(iFtpPort, ServeFtp)) { IsBackground = true }.Start();
			// One socket per device network, bound to its broadcast address (a /24), so that a
			// request is known to be sent to that network. Networks the machine has no adapter
			// for cannot be bound, and are reached only through the remote agent.
			foreach (string szNetwork in m_devices.Select(d => d.IP[0] + "." + d.IP[1] + "." + d.IP[2] + ".255").Distinct()) {
				Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				try {
					sock.Bind(new IPEndPoint(IPAddress.Parse(szNetwork), iSearchPort));
				} catch (SocketException) {
					Log("no adapter for " + szNetwork);
					continue;
				}
				new Thread(() => ServeUdp(sock)) { IsBackground = true }.Start();
				Socket wol = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				wol.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				wol.Bind(new IPEndPoint(IPAddress.Parse(szNetwork), 9));
				new Thread(() => ServeWakeOnLan(wol)) { IsBackground = true }.Start();
			}
			Thread.Sleep(Timeout.Infinite);
		}

		static Device ByMac(byte[] by, int iOffset)
		{
			return m_devices.FirstOrDefault(d => d.Mac.SequenceEqual(by.Skip(iOffset).Take(6)));
		}

		static bool SameNetwork(byte[] a, byte[] b)
		{
			return a[0] == b[0] && a[1] == b[1] && a[2] == b[2];
		}

		static void ServeUdp(Socket sock)
		{
			byte[] buf = new byte[1500];
			IPAddress network = ((IPEndPoint)sock.LocalEndPoint).Address;
			byte[] to = network.GetAddressBytes();
			while (true) {
				EndPoint from = new IPEndPoint(IPAddress.Any, 0);
				int n = sock.ReceiveFrom(buf, ref from);
				if (n < 1)
					continue;
				if (buf[0] == 0x01) {
					// Only the devices on the network the request was sent to answer.
					foreach (Device d in m_devices.Where(d => SameNetwork(d.IP, to) && !d.Down)) {
						sock.SendTo(new byte[] { 0x01, 0x01 }.Concat(d.Record()).ToArray(), from);
						Log("search from " + from + " to " + network + ": " + new IPAddress(d.IP) + " " + d.Name);
					}
				} else if (buf[0] == 0x02 && n >= 7) {
					Device d = ByMac(buf, 1);
					if (d == null || !SameNetwork(d.IP, to) || d.Down)
						continue;
					sock.SendTo(new byte[] { 0x02, 0x01, (byte)d.Dhcp }.Concat(d.SetIP).Concat(d.Mask).Concat(d.Gateway).ToArray(), from);
					Log("network read " + d.Name + ": dhcp " + d.Dhcp + " " + new IPAddress(d.SetIP) + " " + new IPAddress(d.Mask) + " " + new IPAddress(d.Gateway));
				} else if (buf[0] == 0x03 && n >= 20) {
					Device d = ByMac(buf, 1);
					if (d == null || !SameNetwork(d.IP, to) || d.Down)
						continue;
					byte[] ip = buf.Skip(8).Take(4).ToArray();
					byte byStatus;
					if (buf[7] == 0 && m_devices.Any(o => o != d && o.SetIP.SequenceEqual(ip))) {
						byStatus = 2;
					} else {
						d.Dhcp = buf[7];
						d.SetIP = ip;
						d.Mask = buf.Skip(12).Take(4).ToArray();
						d.Gateway = buf.Skip(16).Take(4).ToArray();
						byStatus = 1;
					}
					sock.SendTo(new byte[] { 0x03, byStatus }, from);
					Log("network apply " + d.Name + ": dhcp " + buf[7] + " " + new IPAddress(ip) + (byStatus == 2 ? " conflict" : " applied"));
				}
			}
		}

		static void ServeTcp(int iPort, Action<Device, NetworkStream> serve)
		{
			TcpListener listener = new TcpListener(IPAddress.Any, iPort);
			listener.Start();
			while (true) {
				TcpClient client = listener.AcceptTcpClient();
				new Thread(() => {
					using (client) {
						try {
							byte[] local = ((IPEndPoint)client.Client.LocalEndPoint).Address.GetAddressBytes();
							Device d = m_devices.FirstOrDefault(x => x.IP.SequenceEqual(local));
							if (d != null && !d.Down)
								serve(d, client.GetStream());
						} catch (Exception e) {
							Log("tcp " + iPort + ": " + e.Message);
						}
					}
				}) { IsBackground = true }.Start();
			}
		}

		static byte[] ReadExactly(Stream stream, int iLength)
		{
			byte[] by = new byte[iLength];
			for (int i = 0; i < iLength; ) {
				int n = stream.Read(by, i, iLength - i);
				if (n <= 0)
					throw new IOException("closed");
				i += n;
			}
			return by;
		}

		static void ServeAgent(Device d, NetworkStream stream)
		{
			byte[] header = ReadExactly(stream, 14);
			if (header[0] == 0x84) {
				// As remote agent it lists every device it knows.
				byte[] reply = new byte[] { 0x84, 0x01, (byte)m_devices.Count }.Concat(m_devices.SelectMany(x => x.Record())).ToArray();
				stream.Write(reply, 0, reply.Length);
				Log("agent search at " + d.Name + ": " + m_devices.Count + " devices");
			} else if (header[0] == 0x81) {
				int[] iValues = new int[8];
				iValues[0] = CpuPercent();
				iValues[1] = MemoryPercent();
				for (int i = 0; i < 6; i++) {
					double dbl = i < d.Sensors.Length ? d.Sensors[i] : -1;
					iValues[2 + i] = dbl < 0 ? -1 : (int)Math.Round(dbl * (i < 2 ? 10 : 100));
				}
				byte[] reply = new byte[35];
				reply[0] = 0x81;
				reply[1] = 0x01;
				for (int i = 0; i < 8; i++)
					BitConverter.GetBytes(iValues[i]).CopyTo(reply, 2 + i * 4);
				stream.Write(reply, 0, reply.Length);
				Log("health " + d.Name + ": cpu " + iValues[0] + "% memory " + iValues[1] + "%");
			} else if (header[0] == 0x82) {
				DateTime dt = new DateTime(BitConverter.ToUInt16(header, 1), header[3], header[4], header[5], header[6], header[7]);
				d.ClockOffset = dt - DateTime.Now;
				stream.Write(new byte[] { 0x82, 0x01 }, 0, 2);
				Log("time sync " + d.Name + ": " + dt.ToString("yyyy-MM-dd HH:mm:ss"));
			} else if (header[0] == 0x83) {
				string szPassword = Encoding.ASCII.GetString(ReadExactly(stream, header[13]));
				bool bOK = szPassword == d.Password;
				stream.Write(new byte[] { 0x83, (byte)(bOK ? 1 : 0) }, 0, 2);
				d.Down = bOK;
				Log("shutdown " + d.Name + ": " + (bOK ? "shutting down" : "wrong password"));
			}
		}

		static long[] CpuTimes()
		{
			string[] f = File.ReadAllLines("/proc/stat")[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			long[] times = f.Skip(1).Select(long.Parse).ToArray();
			return new[] { times.Sum(), times[3] + (times.Length > 4 ? times[4] : 0) };
		}

		static int CpuPercent()
		{
			long[] a = CpuTimes();
			Thread.Sleep(100);
			long[] b = CpuTimes();
			long lTotal = b[0] - a[0];
			return lTotal <= 0 ? 0 : (int)(100 * (lTotal - (b[1] - a[1])) / lTotal);
		}

		static int MemoryPercent()
		{
			Dictionary<string, long> mem = File.ReadAllLines("/proc/meminfo").Select(l => l.Split(':'))
				.ToDictionary(p => p[0], p => long.Parse(p[1].Trim().Split(' ')[0]));
			return (int)(100 - 100 * mem["MemAvailable"] / mem["MemTotal"]);
		}

		static void ServeWakeOnLan(Socket sock)
		{
			byte[] buf = new byte[1500];
			while (true) {
				EndPoint from = new IPEndPoint(IPAddress.Any, 0);
				int n = sock.ReceiveFrom(buf, ref from);
				if (n < 102 || buf.Take(6).Any(b => b != 0xFF))
					continue;
				Device d = ByMac(buf, 6);
				if (d == null)
					continue;
				d.Down = false;
				Log("wake-on-lan " + d.Name + ": up");
			}
		}
	
		static string ReadString(Stream stream)
		{
			int n = ReadExactly(stream, 1)[0];
			return Encoding.ASCII.GetString(ReadExactly(stream, n));
		}

		static byte[] DrawScreen(Device d)
		{
			using (Bitmap bmp = new Bitmap(320, 240))
			using (Graphics g = Graphics.FromImage(bmp))
			using (Font font = new Font(FontFamily.GenericSansSerif, 14)) {
				g.Clear(Color.DarkSlateBlue);
				g.DrawString(d.Name, font, Brushes.White, 10, 20);
				g.DrawString((DateTime.Now + d.ClockOffset).ToString("yyyy-MM-dd HH:mm:ss"), font, Brushes.White, 10, 80);
				g.DrawString("input: " + d.LastInput, font, Brushes.Yellow, 10, 140);
				MemoryStream ms = new MemoryStream();
				bmp.Save(ms, ImageFormat.Png);
				return ms.ToArray();
			}
		}

		static void ServeControl(Device d, NetworkStream stream)
		{
			bool bOK = ReadString(stream) == d.Password;
			stream.WriteByte((byte)(bOK ? 1 : 0));
			Log("control " + d.Name + ": " + (bOK ? "password accepted" : "wrong password"));
			if (!bOK)
				return;
			Thread reader = new Thread(() => {
				try {
					string[] szTypes = { "", "move", "down", "up", "key" };
					while (true) {
						byte[] e = ReadExactly(stream, 6);
						string sz = (e[0] < szTypes.Length ? szTypes[e[0]] : "type " + e[0]) + " " + BitConverter.ToUInt16(e, 1) + "," + BitConverter.ToUInt16(e, 3) + " " + e[5];
						d.LastInput = sz;
						Log("control " + d.Name + " input: " + sz);
					}
				} catch (Exception) {
				}
			}) { IsBackground = true };
			reader.Start();
			while (reader.IsAlive) {
				byte[] png = DrawScreen(d);
				stream.Write(BitConverter.GetBytes(png.Length), 0, 4);
				stream.Write(png, 0, png.Length);
				Thread.Sleep(500);
			}
			Log("control " + d.Name + ": closed");
		}

		static void ServeFtp(Device d, NetworkStream stream)
		{
			bool bOK = ReadString(stream) == d.Password;
			string szName = Path.GetFileName(ReadString(stream));
			long lLength = BitConverter.ToInt64(ReadExactly(stream, 8), 0);
			byte[] by = ReadExactly(stream, (int)lLength);
			if (bOK) {
				string szDir = Path.Combine(Path.GetTempPath(), "device-standin", new IPAddress(d.IP).ToString());
				Directory.CreateDirectory(szDir);
				File.WriteAllBytes(Path.Combine(szDir, szName), by);
			}
			stream.WriteByte((byte)(bOK ? 1 : 0));
			Log("file " + szName + " (" + lLength + " bytes) to " + d.Name + ": " + (bOK ? "stored" : "wrong password"));
		}
	}
}
