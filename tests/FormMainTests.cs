/*
 * Jobs 1, 2, 3, 13, 21 (About) and 22 through FormMain as the program joins it.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Advantech.Adam;
using Microsoft.Win32;
using Xunit;

namespace DiagAnywhereUtility.Tests
{
	public class FormMainTests
	{
		static DataSet MakeFavorites()
		{
			DataSet ds = new DataSet();
			string[][] groups = {
				new[] { "Office", "Door", "198.51.100.11", "door pw", "Hall", "198.51.100.12", "hall-2" },
				new[] { "Lab", "Bench", "bench.local", "s3cret!" },
				new[] { "Empty" } };
			foreach (string[] g in groups) {
				DataTable dt = ds.Tables.Add(g[0]);
				foreach (string c in new[] { "Name", "IP", "Pwd", "Tout", "Mac", "WolPwd" })
					dt.Columns.Add(c);
				for (int i = 1; i < g.Length; i += 3)
					dt.Rows.Add(g[i], g[i + 1], g[i + 2], "3000", "00D0C9000001", "");
			}
			return ds;
		}

		internal static void AnswerFile(Modal modal, string szPath)
		{
			modal.Answer<Form>(f => {
				ComboBox name = Ui.AllControls(f).OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList);
				name.Text = szPath;
				Ui.AllControls(f).OfType<Button>().First(b => b.Text.Contains("Save") || b.Text.Contains("Open")).PerformClick();
			});
		}

		[Fact]
		public void StartWritesDefaultsAndShowsTreePromptAndTrialNotice()
		{
			using (Modal modal = new Modal()) {
				FormMain form = Ui.StartFresh(modal);
				try {
					Assert.True(modal.Done);
					Assert.Contains("Remote function can only run for five minutes", modal.Messages[0]);
					TreeView tree = Ui.Get<TreeView>(form, "treeViewMain");
					Assert.Equal("Devices on LAN", tree.Nodes[0].Text);
					Assert.Equal("Favorites", tree.Nodes[1].Text);
					string[] szIPs;
					AdamSocket.GetLocalNetwork(out szIPs);
					string[] szIPv4 = szIPs.Where(s => s.Contains(".")).ToArray();
					TreeNodeCollection lan = tree.Nodes[0].Nodes;
					Assert.Equal(szIPv4, lan.Cast<TreeNode>().Take(lan.Count - 1).Select(n => n.Text).ToArray());
					Assert.Equal("Others", lan[lan.Count - 1].Text);
					Assert.NotNull(Ui.Get<Form>(form, "m_frmFavorites"));
					RegistryKey key = Registry.LocalMachine.OpenSubKey(Ui.RegistryPath);
					Assert.Equal(5000, key.GetValue("ConnectTimeout"));
					Assert.Equal("", key.GetValue("Registration"));
					Assert.Equal(0, key.GetValue("LoadLastFavorites"));
				} finally {
					Ui.Stop(form);
				}
			}
		}

		[Fact]
		public void RegisterRefusesBadKeysAndCancelKeepsTrial()
		{
			using (Modal modal = new Modal()) {
				FormMain form = Ui.StartFresh(modal);
				try {
					modal.Messages.Clear();
					// Too short, a character outside the alphabet, a pair over 255, and a
					// well-formed key that does not decrypt.
					foreach (string szKey in new[] { "CW2F9", "CW2F9EJK3IGLX4H#", "SSSSSSSSSSSSSSSS", "CCCCCCCCCCCCCCCC" }) {
						modal.Answer<DialogFormRegister>(f => {
							Ui.Get<TextBox>(f, "textBoxKey").Text = szKey;
							Ui.Click(f, "buttonOK");
						});
						modal.Message(DialogResult.OK);
					}
					modal.Answer<DialogFormRegister>(f => {
						Assert.Equal("", f.Registration);
						Ui.Click(f, "buttonCancel");
					});
					Ui.Click(form, "menuItemRegister");
					Assert.True(modal.Done);
					Assert.Equal(4, modal.Messages.Count);
					Assert.All(modal.Messages, m => Assert.Contains("registration key is not valid", m));
					Assert.False(Ui.Get<bool>(form, "m_bWithKey"));
					Assert.True(Ui.Get<ToolStripMenuItem>(form, "menuItemRegister").Enabled);
					Assert.Equal("", Registry.LocalMachine.OpenSubKey(Ui.RegistryPath).GetValue("Registration"));
				} finally {
					Ui.Stop(form);
				}
			}
		}

		[Fact]
		public void TrialRefusesRemoteControlAfterFiveMinutes()
		{
			using (Modal modal = new Modal()) {
				FormMain form = Ui.StartFresh(modal);
				try {
					Ui.Set(form, "m_dataSetFavorites", MakeFavorites());
					Ui.Call(form, "RefreshFavorites");
					Ui.Set(form, "m_dtStart", DateTime.Now.AddMinutes(-6));
					modal.Messages.Clear();
					modal.Message(DialogResult.OK);
					TreeView tree = Ui.Get<TreeView>(form, "treeViewMain");
					tree.SelectedNode = tree.Nodes[1].Nodes[0].Nodes[1];
					Assert.True(modal.Done);
					Assert.Contains("five minutes trial time is up", modal.Messages[0]);
					Assert.Null(Ui.Get<Form>(form, "m_frmSingle"));
				} finally {
					Ui.Stop(form);
				}
			}
		}

		[Fact]
		public void FavoritesSaveNewOpenRoundTripAndForeignFileRefused()
		{
			string szDir = Path.Combine(Path.GetTempPath(), "diagfav-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(szDir);
			string szFile = Path.Combine(szDir, "fav.xml");
			string szForeign = Path.Combine(szDir, "foreign.xml");
			File.WriteAllText(szForeign, "<Stock><Item><Name>x</Name></Item></Stock>");
			using (Modal modal = new Modal()) {
				FormMain form = Ui.StartFresh(modal);
				try {
					Ui.Get<FileDialog>(form, "openFileDialogMain").InitialDirectory = szDir;
					Ui.Get<FileDialog>(form, "saveFileDialogMain").InitialDirectory = szDir;
					Ui.Set(form, "m_dataSetFavorites", MakeFavorites());
					Ui.Call(form, "RefreshDataChange", true);
					Assert.Contains(" *'", form.Text);

					// Unsaved changes: New asks first; Cancel keeps the favourites.
					modal.Messages.Clear();
					modal.Message(DialogResult.Cancel);
					Ui.Click(form, "toolStripButtonNew");
					Assert.Contains("The Favorite has been changed", modal.Messages[0]);
					Assert.NotNull(Ui.Get<DataSet>(form, "m_dataSetFavorites"));

					// A file that cannot be written: its error is shown and the changes stay unsaved.
					AnswerFile(modal, Path.Combine(szDir, "gone", "fav.xml"));
					modal.Message(DialogResult.OK);
					Ui.Click(form, "toolStripButtonSave");
					Assert.True(modal.Done);
					Assert.Contains("gone", modal.Messages[1]);
					Assert.Contains(" *'", form.Text);

					AnswerFile(modal, szFile);
					Ui.Click(form, "toolStripButtonSave");
					Assert.True(modal.Done);
					Assert.DoesNotContain("*", form.Text);
					string szXml = File.ReadAllText(szFile);
					Assert.Contains("<DiagAnywhereDataset>", szXml);
					Assert.DoesNotContain("s3cret!", szXml);
					Assert.DoesNotContain("door pw", szXml);

					Ui.Click(form, "menuItemNewFavorites");
					Assert.Null(Ui.Get<DataSet>(form, "m_dataSetFavorites"));
					TreeView tree = Ui.Get<TreeView>(form, "treeViewMain");
					Assert.Empty(tree.Nodes[1].Nodes);

					AnswerFile(modal, szFile);
					Ui.Click(form, "toolStripButtonOpen");
					Assert.True(modal.Done);
					DataSet ds = Ui.Get<DataSet>(form, "m_dataSetFavorites");
					Assert.Equal(new[] { "Office", "Lab", "Empty" }, ds.Tables.Cast<DataTable>().Select(t => t.TableName).ToArray());
					Assert.Equal("door pw", ds.Tables["Office"].Rows[0]["Pwd"]);
					Assert.Equal("hall-2", ds.Tables["Office"].Rows[1]["Pwd"]);
					Assert.Equal("s3cret!", ds.Tables["Lab"].Rows[0]["Pwd"]);
					Assert.Equal(0, ds.Tables["Empty"].Rows.Count);
					Assert.Equal(3, tree.Nodes[1].Nodes.Count);
					Assert.Equal("198.51.100.12-[Hall]", tree.Nodes[1].Nodes[0].Nodes[1].Text);

					modal.Messages.Clear();
					AnswerFile(modal, szForeign);
					modal.Message(DialogResult.OK);
					Ui.Click(form, "menuItemOpenFavorites");
					Assert.True(modal.Done);
					Assert.Equal("It is not correct DiagAnywhere data file!", modal.Messages[0]);
					Assert.Null(Ui.Get<DataSet>(form, "m_dataSetFavorites"));
				} finally {
					Ui.Stop(form);
					Directory.Delete(szDir, true);
				}
			}
		}

		[Fact]
		public void AboutShowsTitleAndVersion()
		{
			using (Modal modal = new Modal()) {
				FormMain form = Ui.StartFresh(modal);
				try {
					string szText = null;
					modal.Answer<DialogFormAbout>(f => {
						szText = string.Join("|", Ui.AllControls(f).OfType<Label>().Select(l => l.Text));
						f.DialogResult = DialogResult.OK;
					});
					Ui.Click(form, "aboutAdvantechDiagAnywhereUtilityToolStripMenuItem");
					Assert.Equal("Fabrikam DiagAnywhere Utility|Version 2.03.02", szText);
				} finally {
					Ui.Stop(form);
				}
			}
		}

		[Fact]
		public void ExitAsksToSaveThenConfirms()
		{
			using (Modal modal = new Modal()) {
				FormMain form = Ui.StartFresh(modal);
				Ui.Set(form, "m_dataSetFavorites", MakeFavorites());
				Ui.Call(form, "RefreshDataChange", true);
				modal.Messages.Clear();
				modal.Message(DialogResult.No).Message(DialogResult.No);
				Ui.Click(form, "menuItemExit");
				Assert.True(modal.Done);
				Assert.Contains("The Favorite has been changed", modal.Messages[0]);
				Assert.Equal("Are you sure to exit?", modal.Messages[1]);
				Assert.False(form.IsDisposed);
				Assert.True(form.Visible);

				// Yes to save into a folder that is gone: the error is shown and the window stays.
				Ui.Get<FileDialog>(form, "saveFileDialogMain").InitialDirectory = Path.GetTempPath();
				modal.Message(DialogResult.Yes);
				AnswerFile(modal, Path.Combine(Path.GetTempPath(), "diagfav-" + Guid.NewGuid().ToString("N"), "fav.xml"));
				modal.Message(DialogResult.OK);
				Ui.Click(form, "menuItemExit");
				Assert.True(modal.Done);
				Assert.Contains("diagfav-", modal.Messages[3]);
				Assert.Equal(4, modal.Messages.Count);
				Assert.True(form.Visible);

				modal.Message(DialogResult.No).Message(DialogResult.Yes);
				form.Close();
				Assert.True(modal.Done);
				Assert.True(form.IsDisposed || !form.Visible);
				Assert.Null(Ui.Get<Form>(form, "m_frmFavorites"));
			}
		}
	}
}
