/*
 * Jobs 6, 11, 12 and 14: Organize Favorites, the TCP/IP view, Configure Port and the Setup settings,
 * through FormMain and FormOrganize as the program joins them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Advantech.Adam;
using Microsoft.Win32;
using Xunit;

namespace DiagAnywhereUtility.Tests
{
	public class OrganizeAndSettingsTests
	{
		static void Fill(DialogFormNewDevice f, string szName, string szIP, string szTimeout, string szMac)
		{
			Ui.Get<TextBox>(f, "textBoxName").Text = szName;
			Ui.Get<TextBox>(f, "textBoxIP").Text = szIP;
			Ui.Get<TextBox>(f, "textBoxPassword").Text = "pw-" + szName;
			Ui.Get<TextBox>(f, "textBoxTimeout").Text = szTimeout;
			Ui.Get<TextBox>(f, "textBoxMac").Text = szMac;
			Ui.Click(f, "buttonOK");
		}

		static void NewDevice(Modal modal, string szName, string szIP)
		{
			modal.Answer<DialogFormNewDevice>(f => Fill(f, szName, szIP, "3000", "00D0C90000A1"));
		}

		static string[] Rows(DataSet ds, string szGroup)
		{
			return ds.Tables[szGroup].Rows.Cast<DataRow>().Select(r => r["IP"] + "-[" + r["Name"] + "]").ToArray();
		}

		/// <summary>The organizer's tree shows exactly its DataSet.</summary>
		static void AssertInStep(FormOrganize f)
		{
			DataSet ds = Ui.Get<DataSet>(f, "m_dataSetFavorites");
			TreeNode root = Ui.Get<TreeView>(f, "treeViewFavorites").Nodes[0];
			Assert.Equal(ds.Tables.Cast<DataTable>().Select(t => t.TableName), root.Nodes.Cast<TreeNode>().Select(n => n.Text));
			foreach (TreeNode group in root.Nodes)
				Assert.Equal(Rows(ds, group.Text), group.Nodes.Cast<TreeNode>().Select(n => n.Text));
		}

		static TreeNode Node(FormOrganize f, string szGroup, string szDevice)
		{
			TreeNode group = Ui.Get<TreeView>(f, "treeViewFavorites").Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == szGroup);
			return szDevice == null ? group : group.Nodes.Cast<TreeNode>().First(n => n.Text.EndsWith("[" + szDevice + "]"));
		}

		static void Select(FormOrganize f, string szGroup, string szDevice)
		{
			Ui.Get<TreeView>(f, "treeViewFavorites").SelectedNode = Node(f, szGroup, szDevice);
		}

		[Fact]
		public void OrganizeEditsGroupsAndDevicesOkAppliesCancelDoesNot()
		{
			using (Modal modal = new Modal()) {
				FormMain form = Ui.StartFresh(modal);
				try {
					ArrayList found = Ui.Get<ArrayList>(form, "m_lstRemoteDevice");
					found.Add(new AdamInformation { IP = new byte[] { 203, 0, 113, 21 }, Mac = new byte[] { 0, 0xD0, 0xC9, 1, 2, 0x0A }, DeviceName = "Panel", Password = "p1" });
					found.Add(new AdamInformation { IP = new byte[] { 203, 0, 113, 22 }, Mac = new byte[] { 0, 0xD0, 0xC9, 1, 2, 0x0B }, DeviceName = "Kiosk" });

					// Cancel changes nothing.
					modal.Answer<FormOrganize>(f => { Ui.Click(f, "buttonNewGroup"); Ui.Click(f, "buttonCancel"); });
					modal.Answer<DialogFormNewGroup>(f => Ui.Click(f, "buttonOK"));
					Ui.Click(form, "menuItemOrganize");
					Assert.True(modal.Done);
					Assert.Null(Ui.Get<DataSet>(form, "m_dataSetFavorites"));
					Assert.False(Ui.Get<bool>(form, "m_bDataChanged"));

					modal.Messages.Clear();
					modal.Answer<FormOrganize>(f => {
						Ui.Click(f, "buttonNewGroup");
						Ui.Click(f, "buttonNewGroup");
						Select(f, "MyGroup_0", null);
						foreach (int i in new[] { 1, 2, 3, 4 })
							Ui.Click(f, "buttonNewDevice");
						AssertInStep(f);
						Assert.Equal(new[] { "198.51.100.13-[A]", "10.10.100.200-[B]", "198.51.100.12-[C]", "198.51.100.11-[D]" }, Rows(Ui.Get<DataSet>(f, "m_dataSetFavorites"), "MyGroup_0"));

						Select(f, "MyGroup_0", "C");
						Ui.Click(f, "buttonUp");
						Select(f, "MyGroup_0", "A");
						Ui.Click(f, "buttonDown");
						Assert.Equal(new[] { "C", "A", "B", "D" }, Node(f, "MyGroup_0", null).Nodes.Cast<TreeNode>().Select(n => n.Text.Substring(15, 1)));
						AssertInStep(f);
						Ui.Click(f, "buttonSortIP");
						Assert.Equal(new[] { "B", "D", "C", "A" }, Rows(Ui.Get<DataSet>(f, "m_dataSetFavorites"), "MyGroup_0").Select(s => s.Substring(15, 1)));
						AssertInStep(f);
						Ui.Click(f, "buttonSortName");
						Assert.Equal(new[] { "A", "B", "C", "D" }, Rows(Ui.Get<DataSet>(f, "m_dataSetFavorites"), "MyGroup_0").Select(s => s.Substring(15, 1)));
						AssertInStep(f);

						Select(f, "MyGroup_0", "C");
						Ui.Click(f, "buttonModify");
						AssertInStep(f);
						foreach (string szDevice in new[] { "A", "D", "B" }) {
							// The first, then the last, then the only one left.
							Select(f, "MyGroup_0", szDevice);
							Ui.Click(f, "buttonDelete");
							AssertInStep(f);
						}

						Select(f, "Lab", null);
						ListBox list = Ui.Get<ListBox>(f, "listBoxDevices");
						list.SetSelected(0, true);
						list.SetSelected(1, true);
						Ui.Click(f, "buttonAdd");
						AssertInStep(f);

						Select(f, "MyGroup_0", null);
						Ui.Click(f, "buttonModify");
						Select(f, "Old", null);
						Ui.Click(f, "buttonDelete");
						AssertInStep(f);
						Ui.Click(f, "buttonOK");
					});
					modal.Answer<DialogFormNewGroup>(f => {
						Assert.Equal("MyGroup_0", Ui.Get<TextBox>(f, "textBoxGroup").Text);
						Ui.Click(f, "buttonOK");
					});
					// A name another group has, and an empty one, are refused.
					foreach (string szName in new[] { "MyGroup_0", " " }) {
						modal.Answer<DialogFormNewGroup>(f => { Ui.Get<TextBox>(f, "textBoxGroup").Text = szName; Ui.Click(f, "buttonOK"); });
						modal.Message(DialogResult.OK);
					}
					modal.Answer<DialogFormNewGroup>(f => { Ui.Get<TextBox>(f, "textBoxGroup").Text = "Lab"; Ui.Click(f, "buttonOK"); });
					// Unusable device values are refused one by one.
					string[][] bad = { new[] { "", "198.51.100.13", "3000", "00D0C90000A1" }, new[] { "A", "", "3000", "00D0C90000A1" },
						new[] { "A", "198.51.100.13", "3 s", "00D0C90000A1" }, new[] { "A", "198.51.100.13", "3000", "00D0C90000G1" } };
					foreach (string[] v in bad) {
						modal.Answer<DialogFormNewDevice>(f => Fill(f, v[0], v[1], v[2], v[3]));
						modal.Message(DialogResult.OK);
					}
					NewDevice(modal, "A", "198.51.100.13");
					NewDevice(modal, "B", "10.10.100.200");
					NewDevice(modal, "C", "198.51.100.12");
					NewDevice(modal, "D", "198.51.100.11");
					modal.Answer<DialogFormNewDevice>(f => { Ui.Get<ComboBox>(f, "comboBoxGroup").SelectedItem = "Lab"; Ui.Click(f, "buttonOK"); });
					foreach (int i in new[] { 1, 2, 3 })
						modal.Message(DialogResult.Yes);
					modal.Answer<DialogFormNewDevice>(f => {
						Assert.Equal(" 1/2", Ui.Get<Label>(f, "labelStatus").Text);
						Assert.Equal("00D0C901020A", f.MacAddress);
						Ui.Click(f, "buttonOkAll");
					});
					modal.Answer<DialogFormNewGroup>(f => { Ui.Get<TextBox>(f, "textBoxGroup").Text = "Old"; Ui.Click(f, "buttonOK"); });
					modal.Message(DialogResult.Yes);
					Ui.Click(form, "toolStripButtonOrganize");
					Assert.True(modal.Done);
					Assert.Equal(10, modal.Messages.Count);

					DataSet ds = Ui.Get<DataSet>(form, "m_dataSetFavorites");
					Assert.Equal(new[] { "Lab" }, ds.Tables.Cast<DataTable>().Select(t => t.TableName));
					Assert.Equal(new[] { "198.51.100.12-[C]", "203.0.113.21-[Panel]", "203.0.113.22-[Kiosk]" }, Rows(ds, "Lab"));
					Assert.Equal("pw-C", ds.Tables["Lab"].Rows[0]["Pwd"]);
					Assert.Equal("p1", ds.Tables["Lab"].Rows[1]["Pwd"]);
					Assert.True(Ui.Get<bool>(form, "m_bDataChanged"));
					Assert.Contains(" *'", form.Text);
					TreeNode fav = Ui.Get<TreeView>(form, "treeViewMain").Nodes[1];
					Assert.Equal("Lab", fav.Nodes[0].Text);
					Assert.Equal(Rows(ds, "Lab"), fav.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
				} finally {
					Ui.Stop(form);
				}
			}
		}

		[Fact]
		public void TcpIpViewEditsTimeoutAndAgentAndRefreshReopensIt()
		{
			using (Modal modal = new Modal()) {
				FormMain form = Ui.StartFresh(modal);
				try {
					TreeView tree = Ui.Get<TreeView>(form, "treeViewMain");
					tree.SelectedNode = tree.Nodes[0];
					Form tcpip = Ui.Get<Form>(form, "m_frmTCPIP");
					Assert.Same(tcpip, form.ActiveMdiChild);
					Assert.Equal(Ui.Get<string>(form, "m_szAdapters"), Ui.Get<Label>(tcpip, "labelAdapters").Text);
					Assert.True(Ui.Get<GroupBox>(tcpip, "groupBoxSearch").Visible);
					Ui.Get<NumericUpDown>(tcpip, "numericUpDownTimeout").Value = 1500;
					Ui.Get<TextBox>(tcpip, "textBoxAgent").Text = "";
					Ui.Call(form, "contextMenuStripLan_Opening", null, new CancelEventArgs());
					Assert.False(Ui.Get<ToolStripMenuItem>(form, "menuItemCtxSearchRemote").Enabled);

					Ui.Click(form, "menuItemRefreshLan");
					Form reopened = Ui.Get<Form>(form, "m_frmTCPIP");
					Assert.NotSame(tcpip, reopened);
					Assert.True(tcpip.IsDisposed);
					Assert.Equal(1500, Registry.LocalMachine.OpenSubKey(Ui.RegistryPath).GetValue("ConnectTimeout"));
					Assert.Equal(1500m, Ui.Get<NumericUpDown>(reopened, "numericUpDownTimeout").Value);

					tree.SelectedNode = tree.Nodes[0].Nodes[0];
					Assert.False(Ui.Get<GroupBox>(Ui.Get<Form>(form, "m_frmTCPIP"), "groupBoxSearch").Visible);
				} finally {
					Ui.Stop(form);
				}
			}
		}

		[Fact]
		public void ConfigurePortSavesPortsForLaterUse()
		{
			using (Modal modal = new Modal()) {
				FormMain form = Ui.StartFresh(modal);
				modal.Answer<DialogFormPort>(f => Ui.Click(f, "buttonCancel"));
				Ui.Click(form, "menuItemConfigPort");
				Assert.Equal(5048, Ui.Get<int>(form, "m_iSearchPort"));
				modal.Answer<DialogFormPort>(f => {
					Ui.Get<NumericUpDown>(f, "numericUpDownSearch").Value = 6048;
					Ui.Get<NumericUpDown>(f, "numericUpDownControl").Value = 1987;
					Ui.Get<NumericUpDown>(f, "numericUpDownFtp").Value = 3395;
					Ui.Get<NumericUpDown>(f, "numericUpDownAgent").Value = 3394;
					Ui.Click(f, "buttonOK");
				});
				modal.Message(DialogResult.OK);
				Ui.Click(form, "menuItemConfigPort");
				Assert.True(modal.Done);
				Ui.Stop(form);

				form = Ui.Start(modal);
				try {
					Assert.Equal(new[] { 6048, 1987, 3395, 3394 },
						new[] { "m_iSearchPort", "m_iControlPort", "m_iFtpPort", "m_iAgentPort" }.Select(s => Ui.Get<int>(form, s)));
				} finally {
					Ui.Stop(form);
				}
			}
		}

		[Fact]
		public void SetupTogglesAreSavedAndLastFavoritesReopenAtStart()
		{
			string szFile = Path.Combine(Path.GetTempPath(), "diaglast-" + Guid.NewGuid().ToString("N") + ".xml");
			string[] szItems = { "menuItemLoadLast", "menuItemMaximizeWin", "menuItemEnableRecorder", "menuItemSendMouseMove", "menuItemDrawHighQuality" };
			using (Modal modal = new Modal()) {
				FormMain form = Ui.StartFresh(modal);
				foreach (string szItem in szItems)
					Ui.Click(form, szItem);
				Ui.Click(form, "menuItemDrawHighQuality");
				Ui.Set(form, "m_dataSetFavorites", Ui.Group("Plant", "Press 198.51.100.11 x 3000 00D0C9000001"));
				Ui.Call(form, "SaveDataset", szFile);
				Ui.Stop(form);

				RegistryKey key = Registry.LocalMachine.OpenSubKey(Ui.RegistryPath);
				Assert.Equal(new object[] { 1, 1, 1, 1, 0 }, new[] { "LoadLastFavorites", "MaxWindow", "EnableRecorder", "SendMouseMove", "DrawHighQuality" }.Select(s => key.GetValue(s)));
				Assert.Equal(szFile, key.GetValue("LastFavorites"));

				form = Ui.Start(modal);
				try {
					Assert.Equal(new[] { true, true, true, true, false }, szItems.Select(s => Ui.Get<ToolStripMenuItem>(form, s).Checked));
					Assert.Equal("Plant", Ui.Get<TreeView>(form, "treeViewMain").Nodes[1].Nodes[0].Text);
					Assert.Contains("'" + Path.GetFileName(szFile) + "'", form.Text);
				} finally {
					Ui.Stop(form);
					File.Delete(szFile);
				}
			}
		}
	}
}
