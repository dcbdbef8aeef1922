/*
 * Jobs 15, 17-20 on the private LAN: the favourites group view and its health, time sync,
 * shutdown and wake-up actions, through FormFavoritesGroup as the program joins it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DiagAnywhereUtility.Tests
{
	public class GroupActionTests
	{
		static FormMain StartWithGroup(Modal modal)
		{
			FormMain form = Ui.StartWith(modal, Ui.Group("Line", "Oven 198.51.100.12 pw12 1000 00D0C9000012",
				"Legacy 198.51.100.13 not-it 1000 00D0C9000013", "Ghost no-such-host.invalid x 1000"));
			Ui.Get<int[]>(form, "m_iTimeout")[0] = 1000;
			return form;
		}

		static Form OpenGroup(FormMain form)
		{
			TreeView tree = Ui.Get<TreeView>(form, "treeViewMain");
			tree.SelectedNode = tree.Nodes[1].Nodes[0];
			Form group = Ui.Get<Form>(form, "m_frmFavoritesGroup");
			Ui.Pump(() => Ui.Get<ListView>(group, "listViewGroup").Items.Count == 3 && !Ui.Get<Timer>(group, "timer1").Enabled, 8000);
			return group;
		}

		static void CheckOnly(Form group, int iRow)
		{
			foreach (ListViewItem item in Ui.Get<ListView>(group, "listViewGroup").Items)
				item.Checked = item.Index == iRow;
		}

		/// <summary>Confirms the action, then reads the results the search dialog lists.</summary>
		static string[] RunAction(Modal modal, Form group, string szButton)
		{
			string[] szResults = null;
			modal.Message(DialogResult.Yes);
			modal.Answer<DialogFormSearch>(f => {
				Ui.Pump(() => Ui.Get<Button>(f, "buttonClose").Enabled, 10000);
				szResults = Ui.Get<ListBox>(f, "listBoxResult").Items.Cast<string>().ToArray();
				Ui.Click(f, "buttonClose");
			});
			Ui.Click(group, szButton);
			Assert.True(modal.Done);
			return szResults;
		}

		[Fact]
		public void GroupViewResolvesChecksAndKeepsItsSettings()
		{
			using (Modal modal = new Modal()) {
				FormMain form = StartWithGroup(modal);
				try {
					Form group = OpenGroup(form);
					ListView list = Ui.Get<ListView>(group, "listViewGroup");
					Assert.Equal(new[] { "198.51.100.12", "198.51.100.13", "Unknown" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[3].Text));
					Assert.Equal(new[] { true, true, false }, list.Items.Cast<ListViewItem>().Select(i => i.Checked));
					modal.Messages.Clear();
					modal.Message(DialogResult.OK);
					list.Items[2].Checked = true;
					Ui.Pump(() => !list.Items[2].Checked, 1000);
					Assert.Contains("The device IP is unknown", modal.Messages[0]);
					Assert.False(list.Items[2].Checked);

					Ui.Get<CheckBox>(group, "checkBoxReconnect").Checked = true;
					Ui.Get<ComboBox>(group, "comboBoxArrange").SelectedIndex = 3;
					Ui.Get<ComboBox>(group, "comboBoxUpdateRate").SelectedIndex = 2;
					TreeView tree = Ui.Get<TreeView>(form, "treeViewMain");
					tree.SelectedNode = tree.Nodes[1];
					group = OpenGroup(form);
					Assert.True(Ui.Get<CheckBox>(group, "checkBoxReconnect").Checked);
					Assert.Equal(3, Ui.Get<ComboBox>(group, "comboBoxArrange").SelectedIndex);
					Assert.Equal(2, Ui.Get<ComboBox>(group, "comboBoxUpdateRate").SelectedIndex);
				} finally {
					Ui.Stop(form);
				}
			}
		}

		[Fact]
		public void HealthMonitorFillsValuesRepeatsAndMarksUnreachableFailed()
		{
			using (Modal modal = new Modal()) {
				FormMain form = StartWithGroup(modal);
				try {
					Form group = OpenGroup(form);
					CheckOnly(group, 0);
					string[] szFirst = null, szF = null;
					modal.Answer<FormHealthCheck>(f => {
						ListView rows = Ui.Get<ListView>(f, "listViewGroup");
						Ui.Get<NumericUpDown>(f, "numericUpDownInterval").Value = 1;
						Ui.Click(f, "buttonStart");
						Ui.Pump(() => rows.Items[0].SubItems[7].Text == "Success" || rows.Items[0].SubItems[7].Text == "Failed", 5000);
						szFirst = rows.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
						Ui.Get<RadioButton>(f, "radioButtonTempF").Checked = true;
						Ui.Pump(() => rows.Items[0].SubItems[4].Text.EndsWith("F"), 5000);
						szF = rows.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
						f.Close();
					});
					Ui.Click(group, "buttonHealthHighlight");
					Assert.True(modal.Done);
					Assert.Equal("Success", szFirst[7]);
					Assert.EndsWith("%", szFirst[2]);
					Assert.Equal("52.0 'C", szFirst[4]);
					Assert.Equal("41.5 'C", szFirst[5]);
					Assert.StartsWith("3.30 / 5.00 / -0.01", szFirst[6]);
					Assert.Equal("125.6 'F", szF[4]);

					// An address no device answers on is marked Failed.
					Ui.Get<ListView>(group, "listViewGroup").Items[0].SubItems[3].Text = "198.51.100.99";
					string szStatus = null;
					modal.Answer<FormHealthCheck>(f => {
						ListView rows = Ui.Get<ListView>(f, "listViewGroup");
						Ui.Click(f, "buttonStart");
						Ui.Pump(() => rows.Items[0].SubItems[7].Text == "Success" || rows.Items[0].SubItems[7].Text == "Failed", 10000);
						szStatus = rows.Items[0].SubItems[7].Text;
						f.Close();
					});
					Ui.Click(group, "buttonHealthHighlight");
					Assert.Equal("Failed", szStatus);
				} finally {
					Ui.Stop(form);
				}
			}
		}

		[Fact]
		public void TimeSyncShutdownAndWakeUpOneDeviceEach()
		{
			using (Modal modal = new Modal()) {
				FormMain form = StartWithGroup(modal);
				try {
					Form group = OpenGroup(form);
					CheckOnly(group, 0);
					Assert.Equal(new[] { "198.51.100.12: Synchronized" }, RunAction(modal, group, "buttonSyncHighlight"));

					CheckOnly(group, 1);
					Assert.Equal(new[] { "198.51.100.13: Wrong password" }, RunAction(modal, group, "buttonShutdown"));
					CheckOnly(group, 0);
					Assert.Equal(new[] { "198.51.100.12: Shutting down" }, RunAction(modal, group, "buttonShutdown"));
					Assert.Equal(new[] { "198.51.100.12: Failed" }, RunAction(modal, group, "buttonSyncHighlight"));

					Assert.Equal(new[] { "00D0C9000012: Magic packet sent" }, RunAction(modal, group, "buttonWakeHighlight"));
					Ui.Pump(() => false, 300);
					Assert.Equal(new[] { "198.51.100.12: Synchronized" }, RunAction(modal, group, "buttonSyncHighlight"));

					string szLog = Environment.GetEnvironmentVariable("DEVICE_LOG");
					if (szLog != null && File.Exists(szLog))
						Assert.Contains("time sync Oven: " + DateTime.Now.ToString("yyyy-MM-dd"), File.ReadAllText(szLog));
				} finally {
					Ui.Stop(form);
				}
			}
		}

		[Fact]
		public void WithoutKeyAllActionsAreDisabledAndCheckedActionsTakeOneDevice()
		{
			using (Modal modal = new Modal()) {
				FormMain form = StartWithGroup(modal);
				try {
					Form group = OpenGroup(form);
					modal.Messages.Clear();
					foreach (string szButton in new[] { "buttonHealthAll", "buttonSyncAll", "buttonSyncHighlight", "buttonShutdown", "buttonWakeHighlight" }) {
						modal.Message(DialogResult.OK);
						Ui.Click(group, szButton);
					}
					Assert.True(modal.Done);
					Assert.All(modal.Messages.Take(2), m => Assert.Contains("This function is disabled", m));
					Assert.All(modal.Messages.Skip(2), m => Assert.Contains("can only work for one device", m));
				} finally {
					Ui.Stop(form);
				}
			}
		}
	}
}
