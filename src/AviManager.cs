/*
 * Writer of uncompressed 24-bit AVI files for the remote window's recorder: RIFF "AVI " with hdrl
 * (avih, one strl with strh and strf), a "movi" list with one "00db" chunk per frame, and idx1.
 * The headers are written again with the final counts on Close. No compressor is used.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace DiagAnywhereUtility
{
	public class AviManager
	{
		private FileStream m_stream;
		private BinaryWriter m_writer;
		private VideoStream m_videoStream;

		public AviManager(string szFile, bool bOpen)
		{
			m_stream = new FileStream(szFile, bOpen ? FileMode.Open : FileMode.Create, FileAccess.ReadWrite);
			m_writer = new BinaryWriter(m_stream, Encoding.ASCII);
		}

		/// <summary>
		/// Starts the one video stream at iRate frames a second with the size of the first frame,
		/// which is written as frame 0. bCompress asks for a compressor; none is available, so the
		/// frames are stored uncompressed.
		/// </summary>
		public VideoStream AddVideoStream(bool bCompress, int iRate, Bitmap first)
		{
			m_videoStream = new VideoStream(m_writer, iRate, first.Width, first.Height);
			m_videoStream.WriteHeaders();
			m_videoStream.AddFrame(first);
			return m_videoStream;
		}

		public void Close()
		{
			if (m_videoStream != null)
				m_videoStream.Finish();
			m_writer.Close();
		}
	}

	public class VideoStream
	{
		private const int HEADER_SIZE = 224;	// RIFF header through the "movi" list header
		private BinaryWriter m_writer;
		private int m_iRate, m_iWidth, m_iHeight, m_iFrameSize;
		private ArrayList m_lstOffsets = new ArrayList();

		internal VideoStream(BinaryWriter writer, int iRate, int iWidth, int iHeight)
		{
			m_writer = writer;
			m_iRate = iRate;
			m_iWidth = iWidth;
			m_iHeight = iHeight;
			m_iFrameSize = ((iWidth * 3 + 3) & ~3) * iHeight;
		}

		private void Fourcc(string sz)
		{
			m_writer.Write(Encoding.ASCII.GetBytes(sz));
		}

		internal void WriteHeaders()
		{
			int iFrames = m_lstOffsets.Count;
			int iMovi = 4 + iFrames * (8 + m_iFrameSize);
			m_writer.Seek(0, SeekOrigin.Begin);
			Fourcc("RIFF");
			m_writer.Write(HEADER_SIZE - 8 + iMovi - 4 + 8 + iFrames * 16);
			Fourcc("AVI ");
			Fourcc("LIST");
			m_writer.Write(192);
			Fourcc("hdrl");
			Fourcc("avih");
			m_writer.Write(56);
			m_writer.Write(1000000 / m_iRate);	// microseconds per frame
			m_writer.Write(m_iFrameSize * m_iRate);	// max bytes per second
			m_writer.Write(0);	// padding granularity
			m_writer.Write(0x10);	// AVIF_HASINDEX
			m_writer.Write(iFrames);
			m_writer.Write(0);	// initial frames
			m_writer.Write(1);	// streams
			m_writer.Write(m_iFrameSize);	// suggested buffer size
			m_writer.Write(m_iWidth);
			m_writer.Write(m_iHeight);
			m_writer.Write(new byte[16]);
			Fourcc("LIST");
			m_writer.Write(116);
			Fourcc("strl");
			Fourcc("strh");
			m_writer.Write(56);
			Fourcc("vids");
			Fourcc("DIB ");
			m_writer.Write(0);	// flags
			m_writer.Write(0);	// priority and language
			m_writer.Write(0);	// initial frames
			m_writer.Write(1);	// scale
			m_writer.Write(m_iRate);	// rate: rate / scale frames a second
			m_writer.Write(0);	// start
			m_writer.Write(iFrames);	// length
			m_writer.Write(m_iFrameSize);	// suggested buffer size
			m_writer.Write(-1);	// quality
			m_writer.Write(0);	// sample size
			m_writer.Write((short)0);
			m_writer.Write((short)0);
			m_writer.Write((short)m_iWidth);
			m_writer.Write((short)m_iHeight);
			Fourcc("strf");
			m_writer.Write(40);
			m_writer.Write(40);	// BITMAPINFOHEADER
			m_writer.Write(m_iWidth);
			m_writer.Write(m_iHeight);
			m_writer.Write((short)1);
			m_writer.Write((short)24);
			m_writer.Write(0);	// BI_RGB
			m_writer.Write(m_iFrameSize);
			m_writer.Write(new byte[16]);
			Fourcc("LIST");
			m_writer.Write(iMovi);
			Fourcc("movi");
			m_writer.Seek(0, SeekOrigin.End);
		}

		/// <summary>
		/// Appends one frame, scaled to the stream's size if it differs, as a bottom-up 24-bit DIB.
		/// </summary>
		public void AddFrame(Bitmap bmp)
		{
			Bitmap frame = new Bitmap(m_iWidth, m_iHeight, PixelFormat.Format24bppRgb);
			using (Graphics g = Graphics.FromImage(frame))
				g.DrawImage(bmp, 0, 0, m_iWidth, m_iHeight);
			frame.RotateFlip(RotateFlipType.RotateNoneFlipY);
			BitmapData data = frame.LockBits(new Rectangle(0, 0, m_iWidth, m_iHeight), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			int iStride = (m_iWidth * 3 + 3) & ~3;
			byte[] by = new byte[m_iFrameSize];
			for (int y = 0; y < m_iHeight; y++)
				Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), by, y * iStride, m_iWidth * 3);
			frame.UnlockBits(data);
			frame.Dispose();
			m_lstOffsets.Add((int)(m_writer.BaseStream.Position - (HEADER_SIZE - 4)));
			Fourcc("00db");
			m_writer.Write(m_iFrameSize);
			m_writer.Write(by);
		}

		internal void Finish()
		{
			Fourcc("idx1");
			m_writer.Write(m_lstOffsets.Count * 16);
			foreach (int iOffset in m_lstOffsets) {
				Fourcc("00db");
				m_writer.Write(0x10);	// AVIIF_KEYFRAME
				m_writer.Write(iOffset);
				m_writer.Write(m_iFrameSize);
			}
			WriteHeaders();
		}
	}
}
