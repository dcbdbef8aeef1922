/*
 * Jobs 9 and 16 on the private LAN: AVI recording in the remote window and the full-screen group
 * monitor, through FormRemoteCtl and FormFavoritesGroup as the program joins them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Advantech.Graph;
using Xunit;

namespace DiagAnywhereUtility.Tests
{
	public class MonitorAndRecorderTests
	{
		static FormMain StartWithGroup(Modal modal)
		{
			return Ui.StartWith(modal, Ui.Group("Plant", "Press 198.51.100.11 pw11 2000 00D0C9000011",
				"Oven 198.51.100.12 pw12 2000 00D0C9000012", "Legacy 198.51.100.13 pw13 2000 00D0C9000013"));
		}

		/// <summary>Opens the group view and waits until every name is resolved.</summary>
		static Form OpenGroup(FormMain form)
		{
			TreeView tree = Ui.Get<TreeView>(form, "treeViewMain");
			tree.SelectedNode = tree.Nodes[1].Nodes[0];
			Form group = Ui.Get<Form>(form, "m_frmFavoritesGroup");
			ListView list = Ui.Get<ListView>(group, "listViewGroup");
			Ui.Pump(() => list.Items.Count == 3 && !Ui.Get<Timer>(group, "timer1").Enabled, 5000);
			Ui.Get<CheckBox>(group, "checkBoxReconnect").Checked = false;
			return group;
		}

		static bool Wait(Func<bool> done, int iTimeout)
		{
			Ui.Pump(done, iTimeout);
			return done();
		}

		[Fact]
		public void GroupMonitorTilesUseTheirOwnPasswordsRingSwapsAndRowsLayout()
		{
			using (Modal modal = new Modal()) {
				FormMain form = StartWithGroup(modal);
				try {
					Form group = OpenGroup(form);
					ListView list = Ui.Get<ListView>(group, "listViewGroup");
					Assert.True(list.Items.Cast<ListViewItem>().All(i => i.Checked));
					list.Items[0].Checked = false;

					bool bAllAlive = false, bSwapped = false;
					Ui.Get<ComboBox>(group, "comboBoxArrange").SelectedIndex = 0;
					modal.Answer<FormGroupMonitor>(f => {
						AdamRemote[] tiles = Ui.Get<AdamRemote[]>(f, "adamRemotes");
						bAllAlive = Wait(() => tiles.All(t => t.ConnectionAlive), 8000);
						Assert.Equal(new[] { "Oven", "Legacy" }, tiles.Select(t => t.Title));
						Assert.True(tiles[0].Width > tiles[1].Width);
						Ui.Call(f, "adamRemotes_Click", tiles[1], EventArgs.Empty);
						bSwapped = Wait(() => tiles[1].Width > tiles[0].Width && !Ui.Get<bool>(f, "m_bSwaping"), 5000);
						f.Close();
					});
					Ui.Click(group, "buttonScreen");
					Assert.True(modal.Done);
					Assert.True(bAllAlive);
					Assert.True(bSwapped);

					bool bRows = false;
					Ui.Get<ComboBox>(group, "comboBoxArrange").SelectedIndex = 2;
					list.Items[0].Checked = true;
					modal.Answer<FormGroupMonitor>(f => {
						AdamRemote[] tiles = Ui.Get<AdamRemote[]>(f, "adamRemotes");
						bRows = tiles[1].Top == tiles[0].Top && tiles[2].Top > tiles[0].Top && tiles[2].Left == tiles[0].Left
							&& Wait(() => tiles.All(t => t.ConnectionAlive), 8000);
						f.Close();
					});
					Ui.Click(group, "buttonScreen");
					Assert.True(bRows);
				} finally {
					Ui.Stop(form);
				}
			}
		}

		[Fact]
		public void GroupMonitorRefusesAfterTrialAndTurnsAutoReconnectOff()
		{
			using (Modal modal = new Modal()) {
				FormMain form = StartWithGroup(modal);
				try {
					Form group = OpenGroup(form);
					Ui.Get<CheckBox>(group, "checkBoxReconnect").Checked = true;
					modal.Messages.Clear();
					int iReconnect = -1;
					modal.Message(DialogResult.OK);
					modal.Answer<FormGroupMonitor>(f => { iReconnect = Ui.Get<int>(f, "m_iAutoReconnect"); f.Close(); });
					Ui.Click(group, "buttonScreen");
					Assert.Contains("Auto-Reconnect function will not work", modal.Messages[0]);
					Assert.Equal(0, iReconnect);

					Ui.Set(group, "m_dtStart", DateTime.Now.AddMinutes(-6));
					modal.Message(DialogResult.OK);
					Ui.Click(group, "buttonScreen");
					Assert.True(modal.Done);
					Assert.Contains("five minutes trial time is up", modal.Messages[1]);
				} finally {
					Ui.Stop(form);
				}
			}
		}

		[Fact]
		public void RecorderWritesAPlayableUncompressedAvi()
		{
			string szDir = Path.Combine(Path.GetTempPath(), "diagavi-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(szDir);
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
			string szAvi = Path.Combine(szDir, "oven.avi");
			using (Modal modal = new Modal()) {
				FormMain form = StartWithGroup(modal);
				try {
					Ui.Click(form, "menuItemEnableRecorder");
					TreeView tree = Ui.Get<TreeView>(form, "treeViewMain");
					tree.SelectedNode = tree.Nodes[1].Nodes[0].Nodes[1];
					Form remote = Ui.Get<Form>(form, "m_frmSingle");
					Assert.True(Ui.Get<Panel>(remote, "panelAvi").Visible);
					Assert.True(Wait(() => Ui.Get<AdamRemote>(remote, "adamRemote1").CaptureScreen() != null, 5000));
					Assert.Contains("Mb(free)", Ui.Get<Label>(remote, "labelResidual").Text);

					Ui.Get<NumericUpDown>(remote, "numericUpDownFrame").Value = 5;
					Ui.Get<NumericUpDown>(remote, "numericUpDownInterval").Value = 2;
					FormMainTests.AnswerFile(modal, szAvi);
					modal.Message(DialogResult.OK);
					Ui.Click(remote, "btnRecord");
					Assert.True(Wait(() => modal.Done, 15000));
					Assert.Equal("Capture AVI file done!", modal.Messages.Last());

					// The chosen folder is gone when recording starts: its error is shown and the window stays.
					string szGone = Path.Combine(szDir, "gone");
					Directory.CreateDirectory(szGone);
					FormMainTests.AnswerFile(modal, Path.Combine(szGone, "lost.avi"));
					Ui.Click(remote, "btnSaveFile");
					Directory.Delete(szGone);
					modal.Message(DialogResult.OK);
					Ui.Click(remote, "btnRecord");
					Assert.True(Wait(() => modal.Done, 15000));
					Assert.Contains("lost.avi", modal.Messages.Last());
					Assert.True(Ui.Get<Button>(remote, "btnRecord").Enabled);
				} finally {
					Ui.Stop(form);
				}
			}
			byte[] by = File.ReadAllBytes(szAvi);
			Directory.Delete(szDir, true);
			Func<int, string> cc = i => Encoding.ASCII.GetString(by, i, 4);
			Assert.Equal("RIFF", cc(0));
			Assert.Equal(by.Length - 8, BitConverter.ToInt32(by, 4));
			Assert.Equal("AVI ", cc(8));
			Assert.Equal("avih", cc(24));
			Assert.Equal(500000, BitConverter.ToInt32(by, 32));	// 2 frames a second
			Assert.Equal(10, BitConverter.ToInt32(by, 48));	// frames
			Assert.Equal("strh", cc(100));
			Assert.Equal("strf", cc(164));
			Assert.Equal(24, BitConverter.ToInt16(by, 186));
			Assert.Equal("movi", cc(220));
			int iFrame = 320 * 3 * 240;
			Assert.Equal("idx1", cc(224 + 10 * (8 + iFrame)));
		}
	}
}
