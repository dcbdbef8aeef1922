/*
 * Writer of uncompressed 24-bit AVI files for the remote window's recorder. Filled by the AVI issue.
 */
using System;
using System.Drawing;

namespace DiagAnywhereUtility
{
	public class AviManager
	{
		private string m_szFile;

		public AviManager(string szFile, bool bOpen)
		{
			m_szFile = szFile;
		}

		public VideoStream AddVideoStream(bool bCompress, int iRate, Bitmap first)
		{
			throw new NotImplementedException();
		}

		public void Close()
		{
		}
	}

	public class VideoStream
	{
		public void AddFrame(Bitmap bmp)
		{
			throw new NotImplementedException();
		}
	}
}
