/*
 * Stand-in for the device maker's remote-screen control (namespace Advantech.Graph). It speaks the
 * device protocol on ControlPort and FtpPort (shared device-protocol.md): Start connects and sends
 * the password, a reader thread keeps the newest frame, OnPaint draws it scaled with Title on it,
 * and mouse and key input is forwarded while CanControl is set.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Advantech.Graph
{
	public class AdamRemote : Control
	{
		private string m_szTitle;
		private string m_szRemoteIP;
		private int m_iConnectionTimeout = 5000;
		private int m_iControlPort = 987;
		private int m_iFtpPort = 2395;
		private string m_szRegistration = "";
		private bool m_bSendMouseMove;
		private bool m_bDrawHighQuality;
		private bool m_bCanControl = true;
		private int m_iUpdateFrameInterval;
		private string m_szPassword;
		private TcpClient m_tcpClient;
		private NetworkStream m_stream;
		private Thread m_thread;
		private Bitmap m_bmpFrame;
		private int m_iFrameCount;
		private volatile bool m_bAlive;
		private readonly object m_lock = new object();

		public AdamRemote()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.Selectable, true);
			BackColor = Color.Black;
		}

		public string Title { get { return m_szTitle; } set { m_szTitle = value; Invalidate(); } }
		public string RemoteIP { get { return m_szRemoteIP; } set { m_szRemoteIP = value; } }
		public int ConnectionTimeout { get { return m_iConnectionTimeout; } set { m_iConnectionTimeout = value; } }
		public int ControlPort { get { return m_iControlPort; } set { m_iControlPort = value; } }
		public int FtpPort { get { return m_iFtpPort; } set { m_iFtpPort = value; } }
		public string Registration { get { return m_szRegistration; } set { m_szRegistration = value; } }
		public bool SendMouseMove { get { return m_bSendMouseMove; } set { m_bSendMouseMove = value; } }
		public bool DrawHighQuality { get { return m_bDrawHighQuality; } set { m_bDrawHighQuality = value; Invalidate(); } }
		public bool CanControl { get { return m_bCanControl; } set { m_bCanControl = value; } }
		public int UpdateFrameInterval { get { return m_iUpdateFrameInterval; } set { m_iUpdateFrameInterval = value; } }
		public bool ConnectionAlive { get { return m_bAlive; } }

		/// <summary>Connects in the background; ConnectionAlive turns true once the device accepts the password.</summary>
		public void Start(string szPassword)
		{
			Stop();
			m_szPassword = szPassword == null ? "" : szPassword;
			m_thread = new Thread(new ThreadStart(ReceiveProc));
			m_thread.IsBackground = true;
			m_thread.Start();
		}

		public void Stop()
		{
			m_bAlive = false;
			TcpClient tcpClient = m_tcpClient;
			m_tcpClient = null;
			if (tcpClient != null)
				tcpClient.Close();
			if (m_thread != null && m_thread != Thread.CurrentThread)
				m_thread.Join(2000);
			m_thread = null;
		}

		public Bitmap CaptureScreen()
		{
			lock (m_lock)
			{
				return m_bmpFrame == null ? null : new Bitmap(m_bmpFrame);
			}
		}

		public void CaptureSnapshot()
		{
			Bitmap bmp = CaptureScreen();
			if (bmp == null)
				return;
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				dlg.Filter = "PNG files (*.png)|*.png|Bitmap files (*.bmp)|*.bmp";
				dlg.DefaultExt = "png";
				if (dlg.ShowDialog() == DialogResult.OK)
					bmp.Save(dlg.FileName, dlg.FileName.ToLower().EndsWith(".bmp") ? System.Drawing.Imaging.ImageFormat.Bmp : System.Drawing.Imaging.ImageFormat.Png);
			}
			bmp.Dispose();
		}

		public void RunFileTransfer()
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				if (dlg.ShowDialog() != DialogResult.OK)
					return;
				bool bStored = false;
				try
				{
					using (TcpClient tcpClient = Connect(m_iFtpPort))
					using (NetworkStream stream = tcpClient.GetStream())
					{
						byte[] byName = Encoding.ASCII.GetBytes(Path.GetFileName(dlg.FileName));
						byte[] byData = File.ReadAllBytes(dlg.FileName);
						MemoryStream ms = new MemoryStream();
						WriteString(ms, m_szPassword);
						ms.WriteByte((byte)byName.Length);
						ms.Write(byName, 0, byName.Length);
						ms.Write(BitConverter.GetBytes((long)byData.Length), 0, 8);
						ms.Write(byData, 0, byData.Length);
						stream.Write(ms.ToArray(), 0, (int)ms.Length);
						bStored = stream.ReadByte() == 1;
					}
				}
				catch
				{
				}
				MessageBox.Show(bStored ? "The file has been transferred!" : "Failed to transfer the file!", "DiagAnywhere",
					MessageBoxButtons.OK, bStored ? MessageBoxIcon.Asterisk : MessageBoxIcon.Hand);
			}
		}

		private TcpClient Connect(int iPort)
		{
			TcpClient tcpClient = new TcpClient();
			IAsyncResult ar = tcpClient.BeginConnect(m_szRemoteIP, iPort, null, null);
			if (!ar.AsyncWaitHandle.WaitOne(m_iConnectionTimeout))
			{
				tcpClient.Close();
				throw new TimeoutException();
			}
			tcpClient.EndConnect(ar);
			tcpClient.ReceiveTimeout = m_iConnectionTimeout;
			return tcpClient;
		}

		private static void WriteString(Stream stream, string sz)
		{
			byte[] by = Encoding.ASCII.GetBytes(sz);
			stream.WriteByte((byte)by.Length);
			stream.Write(by, 0, by.Length);
		}

		private static byte[] ReadExactly(Stream stream, int iLength)
		{
			byte[] by = new byte[iLength];
			int iRead = 0;
			while (iRead < iLength)
			{
				int n = stream.Read(by, iRead, iLength - iRead);
				if (n <= 0)
					throw new IOException("closed");
				iRead += n;
			}
			return by;
		}

		private void ReceiveProc()
		{
			TcpClient tcpClient = null;
			try
			{
				tcpClient = Connect(m_iControlPort);
				m_tcpClient = tcpClient;
				NetworkStream stream = tcpClient.GetStream();
				MemoryStream ms = new MemoryStream();
				WriteString(ms, m_szPassword);
				stream.Write(ms.ToArray(), 0, (int)ms.Length);
				if (stream.ReadByte() != 1)
					return;
				m_stream = stream;
				m_bAlive = true;
				while (m_bAlive)
				{
					int iLength = BitConverter.ToInt32(ReadExactly(stream, 4), 0);
					Bitmap bmp = new Bitmap(new MemoryStream(ReadExactly(stream, iLength)));
					lock (m_lock)
					{
						if (m_bmpFrame != null)
							m_bmpFrame.Dispose();
						m_bmpFrame = bmp;
					}
					// UpdateFrameInterval n paints one frame in n+1.
					if (m_iFrameCount++ % (Math.Max(0, m_iUpdateFrameInterval) + 1) == 0 && IsHandleCreated)
						BeginInvoke(new MethodInvoker(Invalidate));
				}
			}
			catch
			{
			}
			finally
			{
				m_bAlive = false;
				m_stream = null;
				if (tcpClient != null)
					tcpClient.Close();
			}
		}

		private void SendEvent(byte byType, int iX, int iY, byte byValue)
		{
			NetworkStream stream = m_stream;
			if (!m_bAlive || !m_bCanControl || stream == null)
				return;
			byte[] by = new byte[6];
			by[0] = byType;
			Bitmap bmp = m_bmpFrame;
			if (bmp != null && Width > 0 && Height > 0)
			{
				iX = iX * bmp.Width / Width;
				iY = iY * bmp.Height / Height;
			}
			BitConverter.GetBytes((ushort)Math.Max(0, iX)).CopyTo(by, 1);
			BitConverter.GetBytes((ushort)Math.Max(0, iY)).CopyTo(by, 3);
			by[5] = byValue;
			try { stream.Write(by, 0, 6); } catch { }
		}

		private static byte ButtonValue(MouseButtons button)
		{
			return (byte)(button == MouseButtons.Right ? 2 : 1);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			SendEvent(2, e.X, e.Y, ButtonValue(e.Button));
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			SendEvent(3, e.X, e.Y, ButtonValue(e.Button));
			base.OnMouseUp(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (m_bSendMouseMove)
				SendEvent(1, e.X, e.Y, 0);
			base.OnMouseMove(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			SendEvent(4, 0, 0, (byte)e.KeyCode);
			base.OnKeyDown(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			return true;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(BackColor);
			g.InterpolationMode = m_bDrawHighQuality ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
			lock (m_lock)
			{
				if (m_bmpFrame != null)
					g.DrawImage(m_bmpFrame, ClientRectangle);
			}
			if (!string.IsNullOrEmpty(m_szTitle))
				g.DrawString(m_szTitle, Font, Brushes.Yellow, 2, 2);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Stop();
			base.Dispose(disposing);
		}
	}
}
