/*
 * Free and total space of the drive or folder a path lies on, for the AVI recorder.
 */
using System;
using System.IO;

namespace DiagAnywhereUtility
{
	public class DriveInfoSystem
	{
		private long m_lAvailable;
		private long m_lTotal;

		public DriveInfoSystem(long lAvailable, long lTotal)
		{
			m_lAvailable = lAvailable;
			m_lTotal = lTotal;
		}

		public long Available { get { return m_lAvailable; } }
		public long Total { get { return m_lTotal; } }
	}

	public class DriveInfo
	{
		public static DriveInfoSystem GetInfo(string szDrive)
		{
			System.IO.DriveInfo di = new System.IO.DriveInfo(Path.GetFullPath(szDrive));
			return new DriveInfoSystem(di.AvailableFreeSpace, di.TotalSize);
		}
	}
}
