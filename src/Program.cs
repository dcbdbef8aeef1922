using System;
using System.Windows.Forms;

namespace DiagAnywhereUtility
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new FormMain());
		}
	}
}
