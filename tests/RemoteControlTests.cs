/*
 * Jobs 7 and 8 on the private LAN: remote control of found and favourite devices, snapshot and file
 * transfer, through FormMain as the program joins it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Advantech.Graph;
using Xunit;

namespace DiagAnywhereUtility.Tests
{
	public class RemoteControlTests
	{
		static TreeNode Found(FormMain form, string szName)
		{
			return Ui.Get<TreeView>(form, "treeViewMain").Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text.Contains("[" + szName + "]"));
		}

		static string Status(FormMain form, int iWait)
		{
			Ui.Pump(() => false, iWait);
			return Ui.Get<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text;
		}

		static FormMain StartWithFavorites(Modal modal)
		{
			return Ui.StartWith(modal, Ui.Group("Plant", "Oven 198.51.100.12 pw12 2000 00D0C9000012",
				"Ghost no-such-host.invalid x 2000 000000000000"));
		}

		static AdamRemote Control(FormMain form)
		{
			return Ui.Get<AdamRemote>(Ui.Get<Form>(form, "m_frmSingle"), "adamRemote1");
		}

		[Fact]
		public void FoundDeviceAsksPasswordShowsScreenAndForwardsInput()
		{
			using (Modal modal = new Modal()) {
				FormMain form = Ui.StartAndSearch(modal);
				try {
					modal.Answer<FormPassword>(f => { Ui.Get<TextBox>(f, "textBoxPassword").Text = "pw12"; Ui.Click(f, "buttonOK"); });
					Ui.Get<TreeView>(form, "treeViewMain").SelectedNode = Found(form, "Oven");
					Assert.Equal("Connected to the device '198.51.100.12'!", Status(form, 3000));
					AdamRemote remote = Control(form);
					using (System.Drawing.Bitmap first = remote.CaptureScreen()) {
						Assert.Equal(320, first.Width);
					}
					Ui.Call(remote, "OnKeyDown", new KeyEventArgs(Keys.A));
					Ui.Pump(() => false, 500);
					string szLog = Environment.GetEnvironmentVariable("DEVICE_LOG");
					if (szLog != null && File.Exists(szLog))
						Assert.Contains("control Oven input: key 0,0 65", File.ReadAllText(szLog));
				} finally {
					Ui.Stop(form);
				}
			}
		}

		[Fact]
		public void WrongPasswordNotConnectedThenNewPasswordAndReconnect()
		{
			using (Modal modal = new Modal()) {
				FormMain form = Ui.StartAndSearch(modal);
				try {
					modal.Answer<FormPassword>(f => { Ui.Get<TextBox>(f, "textBoxPassword").Text = "bad"; Ui.Click(f, "buttonOK"); });
					Ui.Get<TreeView>(form, "treeViewMain").SelectedNode = Found(form, "Press");
					Assert.Equal("Not connected to the device '198.51.100.11'!", Status(form, 3000));

					modal.Answer<FormPassword>(f => { Ui.Get<TextBox>(f, "textBoxPassword").Text = "pw11"; Ui.Click(f, "buttonOK"); });
					Ui.Click(form, "menuItemCtxReconNewPwd");
					Assert.Equal("Connected to the device '198.51.100.11'!", Status(form, 3000));

					// Reconnect reuses the password that worked: no prompt.
					Ui.Click(form, "menuItemCtxReconnect");
					Assert.Equal("Connected to the device '198.51.100.11'!", Status(form, 3000));
					Assert.True(modal.Done);
				} finally {
					Ui.Stop(form);
				}
			}
		}

		[Fact]
		public void FavoriteDeviceUsesStoredPasswordAndUnknownHostIsReported()
		{
			using (Modal modal = new Modal()) {
				FormMain form = StartWithFavorites(modal);
				try {
					TreeView tree = Ui.Get<TreeView>(form, "treeViewMain");
					tree.SelectedNode = tree.Nodes[1].Nodes[0].Nodes[0];
					Assert.Equal("Connected to the device '198.51.100.12'!", Status(form, 3000));
					Assert.Equal(2000, Control(form).ConnectionTimeout);

					modal.Messages.Clear();
					modal.Message(DialogResult.OK);
					tree.SelectedNode = tree.Nodes[1].Nodes[0].Nodes[1];
					Ui.Pump(() => modal.Done, 10000);
					Assert.Contains("Cannot resolve the Host Name 'no-such-host.invalid'", modal.Messages[0]);
				} finally {
					Ui.Stop(form);
				}
			}
		}

		[Fact]
		public void MaximizeWindowOpensModalSessionWithMouseMoveAndHighQuality()
		{
			using (Modal modal = new Modal()) {
				FormMain form = StartWithFavorites(modal);
				try {
					foreach (string szItem in new[] { "menuItemMaximizeWin", "menuItemSendMouseMove", "menuItemDrawHighQuality" })
						Ui.Click(form, szItem);
					bool bModal = false, bMouseMove = false, bHighQuality = false;
					modal.Answer<FormRemoteCtl>(f => {
						AdamRemote remote = Ui.Get<AdamRemote>(f, "adamRemote1");
						bModal = f.Modal;
						bMouseMove = remote.SendMouseMove;
						bHighQuality = remote.DrawHighQuality;
						f.Close();
					});
					TreeView tree = Ui.Get<TreeView>(form, "treeViewMain");
					tree.SelectedNode = tree.Nodes[1].Nodes[0].Nodes[0];
					Assert.True(modal.Done);
					Assert.True(bModal && bMouseMove && bHighQuality);
					Assert.Null(Ui.Get<Form>(form, "m_frmSingle"));
				} finally {
					Ui.Stop(form);
				}
			}
		}

		[Fact]
		public void SnapshotAndFileTransferNeedASession()
		{
			string szDir = Path.Combine(Path.GetTempPath(), "diagremote-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(szDir);
			// Mono's file dialog warns on a missing Desktop folder before it opens.
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
			string szSource = Path.Combine(szDir, "report.txt");
			File.WriteAllText(szSource, "line 1\nline 2\n");
			using (Modal modal = new Modal()) {
				FormMain form = StartWithFavorites(modal);
				try {
					modal.Messages.Clear();
					modal.Message(DialogResult.OK).Message(DialogResult.OK);
					Ui.Click(form, "menuItemSnapshot");
					Ui.Click(form, "menuItemFileTransfer");
					Assert.Equal(new[] { "No remote device is connected!", "No remote device is connected!" }, modal.Messages);

					TreeView tree = Ui.Get<TreeView>(form, "treeViewMain");
					tree.SelectedNode = tree.Nodes[1].Nodes[0].Nodes[0];
					Assert.Equal("Connected to the device '198.51.100.12'!", Status(form, 3000));
					string szSnap = Path.Combine(szDir, "snap.png");
					FormMainTests.AnswerFile(modal, szSnap);
					Ui.Click(form, "menuItemSnapshot");
					using (System.Drawing.Image img = System.Drawing.Image.FromFile(szSnap))
						Assert.Equal(240, img.Height);

					modal.Messages.Clear();
					FormMainTests.AnswerFile(modal, szSource);
					modal.Message(DialogResult.OK);
					Ui.Click(form, "menuItemFileTransfer");
					Assert.Equal("The file has been transferred!", modal.Messages[0]);
					Assert.Equal("line 1\nline 2\n", File.ReadAllText(Path.Combine(Path.GetTempPath(), "device-standin", "198.51.100.12", "report.txt")));
				} finally {
					Ui.Stop(form);
					Directory.Delete(szDir, true);
				}
			}
		}
	}
}
