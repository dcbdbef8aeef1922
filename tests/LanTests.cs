/*
 * Jobs 4, 5 and 10 on the private LAN (stubs/privlan.sh) with the device stand-in.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DiagAnywhereUtility.Tests
{
	public class LanTests
	{
		static string[] Devices(TreeNode node)
		{
			return node.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(s => s).ToArray();
		}

		[Fact]
		public void SearchTheLanListsTheDevicesUnderTheirAdapter()
		{
			using (Modal modal = new Modal()) {
				FormMain form = Ui.StartAndSearch(modal);
				try {
					TreeNode lan = Ui.Get<TreeView>(form, "treeViewMain").Nodes[0];
					Assert.Equal(new[] { "198.51.100.1", "Others" }, lan.Nodes.Cast<TreeNode>().Select(n => n.Text));
					Assert.Equal(new[] { "198.51.100.11-[Press]", "198.51.100.12-[Oven]", "198.51.100.13-[Legacy]" }, Devices(lan.Nodes[0]));
					Assert.Empty(lan.Nodes[1].Nodes);
				} finally {
					Ui.Stop(form);
				}
			}
		}

		[Fact]
		public void SearchByRemoteAgentListsTheAgentsDevicesOthersUnderOthers()
		{
			using (Modal modal = new Modal()) {
				FormMain form = Ui.StartFresh(modal);
				try {
					TreeView tree = Ui.Get<TreeView>(form, "treeViewMain");
					tree.SelectedNode = tree.Nodes[0];
					Ui.Get<TextBox>(Ui.Get<Form>(form, "m_frmTCPIP"), "textBoxAgent").Text = "198.51.100.11";
					Ui.Call(form, "contextMenuStripLan_Opening", null, new System.ComponentModel.CancelEventArgs());
					Assert.True(Ui.Get<ToolStripMenuItem>(form, "menuItemCtxSearchRemote").Enabled);
					Ui.Get<int[]>(form, "m_iTimeout")[0] = 1000;
					Ui.Click(form, "menuItemCtxSearchRemote");
					Assert.Equal(new[] { "198.51.100.11-[Press]", "198.51.100.12-[Oven]", "198.51.100.13-[Legacy]" }, Devices(tree.Nodes[0].Nodes[0]));
					Assert.Equal(new[] { "203.0.113.21-[Remote]" }, Devices(tree.Nodes[0].Nodes[1]));
				} finally {
					Ui.Stop(form);
				}
			}
		}

		[Fact]
		public void NetworkSettingReadsAppliesReportsConflictAndRefusesOldHardware()
		{
			using (Modal modal = new Modal()) {
				FormMain form = Ui.StartAndSearch(modal);
				try {
					TreeView tree = Ui.Get<TreeView>(form, "treeViewMain");
					TreeNode[] nodes = tree.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().ToArray();
					modal.Messages.Clear();
					// Selecting a found device opens its session, which asks for a password.
					modal.Answer<FormPassword>(f => f.DialogResult = DialogResult.Cancel);
					tree.SelectedNode = nodes.First(n => n.Text.Contains("[Oven]"));
					Ui.Pump(() => modal.Done, 5000);

					modal.Answer<DialogFormNetwork>(f => {
						Assert.Equal(new byte[] { 198, 51, 100, 12 }, f.NetworkIP);
						Assert.Equal(new byte[] { 255, 255, 255, 0 }, f.Subnet);
						Assert.Equal(0, f.DhcpEnable);
						Ui.Get<TextBox>(f, "textBoxIP").Text = "198.51.100.300";
						Ui.Click(f, "buttonOK");
					});
					modal.Message(DialogResult.OK);
					modal.Answer<DialogFormNetwork>(f => { Ui.Get<TextBox>(f, "textBoxIP").Text = "198.51.100.11"; Ui.Click(f, "buttonOK"); });
					modal.Message(DialogResult.OK);
					modal.Answer<DialogFormNetwork>(f => { Ui.Get<TextBox>(f, "textBoxIP").Text = "198.51.100.52"; Ui.Click(f, "buttonOK"); });
					modal.Message(DialogResult.OK);
					Ui.Click(form, "menuItemCtxNetworkSetting");
					modal.Answer<DialogFormNetwork>(f => {
						Assert.Equal(new byte[] { 198, 51, 100, 52 }, f.NetworkIP);
						// With DHCP ticked the address is not needed, even when it cannot be parsed.
						Ui.Get<TextBox>(f, "textBoxIP").Text = "300.1.1.1";
						Ui.Get<CheckBox>(f, "checkBoxDhcp").Checked = true;
						Ui.Click(f, "buttonOK");
					});
					modal.Message(DialogResult.OK);
					// Read back as DHCP on; had the apply failed, this would answer the reopened dialog.
					modal.Answer<DialogFormNetwork>(f => {
						Assert.Equal(1, f.DhcpEnable);
						Ui.Click(f, "buttonCancel");
					});
					Ui.Click(form, "menuItemCtxNetworkSetting");
					Assert.Contains("Network Setting has been changed", modal.Messages[3]);
					Ui.Click(form, "menuItemCtxNetworkSetting");
					Assert.True(modal.Done);
					Assert.Contains("four numbers", modal.Messages[0]);
					Assert.Contains("conflict for the IP", modal.Messages[1]);
					Assert.Contains("Network Setting has been changed", modal.Messages[2]);

					modal.Answer<FormPassword>(f => f.DialogResult = DialogResult.Cancel);
					tree.SelectedNode = nodes.First(n => n.Text.Contains("[Legacy]"));
					Ui.Pump(() => modal.Done, 5000);
					modal.Message(DialogResult.OK);
					Ui.Click(form, "menuItemCtxNetworkSetting");
					Assert.Contains("must be updated", modal.Messages[4]);
				} finally {
					Ui.Stop(form);
				}
			}
		}
	}
}
