/*
 * Lets the user build named groups of favorite devices, seeded from a list of devices found on the
 * network, by editing a private copy of the favorites DataSet that the caller reads back through
 * DataSetFavorites. Each DataTable is one group and each row is one device, with Name, IP, Pwd,
 * Tout, Mac and WolPwd columns. The tree mirrors the DataSet: group node i under the root is table
 * i, and device node j is row j of that table. Every handler edits the table and the tree in step
 * to keep that mapping, then enables OK. RefreshButtons runs on each tree selection and enables
 * only the actions valid for the selected node, and the handlers rely on that gating.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Advantech.Adam;

namespace DiagAnywhereUtility
{
	/// <summary>
	/// Group nodes are always created with image index 6 and device nodes with 8, and the handlers
	/// tell node kinds apart by ImageIndex alone, so any new node kind needs a distinct index.
	/// </summary>
	public class FormOrganize : System.Windows.Forms.Form
	{

		#region private member data

		private System.Windows.Forms.Button buttonSortIP;
		private System.Windows.Forms.Button buttonSortName;
		private System.Windows.Forms.Button buttonNewDevice;
		private System.Windows.Forms.Button buttonDown;
		private System.Windows.Forms.Button buttonUp;
		private System.Windows.Forms.Button buttonDelete;
		private System.Windows.Forms.Button buttonModify;
		private System.Windows.Forms.Button buttonNewGroup;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.TreeView treeViewFavorites;
		private System.Windows.Forms.ListBox listBoxDevices;
		private System.Windows.Forms.ImageList imageListTreeView;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Holds AdamInformation entries in the same order as the list box items, so a selected
		/// list index is also an index into this list.
		/// </summary>
		ArrayList m_lstRemoteDevice;
		/// <summary>
		/// Working copy of the favorites, one table per group. It stays null until the first group
		/// is created if none was passed in, and it is reset to null if loading it into the tree
		/// fails.
		/// </summary>
		DataSet m_dataSetFavorites = null;
		#endregion

		#region Constructors

		/// <summary>
		/// Copies the passed DataSet so edits stay out of the caller's instance; the caller sees
		/// them only by reading DataSetFavorites. The device list is kept by reference.
		/// </summary>
		public FormOrganize(ArrayList lstRemoteDevice, DataSet dataSetFavorites)
		{
			this.InitializeComponent();

			m_lstRemoteDevice = lstRemoteDevice;
			if (dataSetFavorites != null)
			{
				m_dataSetFavorites = dataSetFavorites.Copy();
			}
			else
			{
				m_dataSetFavorites = null;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns the edited working copy, which may be null when no group exists.
		/// </summary>
		public DataSet DataSetFavorites
		{
			get { return m_dataSetFavorites; }
		}
		#endregion

		#region Overriden methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code


		/// <summary>
		/// 設計工具所需的方法 - 請勿使用程式碼編輯器修改這個方法
		/// 的內容。
		/// </summary>
		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormOrganize));
			System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Favorites", 5, 5);
			this.buttonSortIP = new System.Windows.Forms.Button();
			this.buttonSortName = new System.Windows.Forms.Button();
			this.buttonNewDevice = new System.Windows.Forms.Button();
			this.buttonDown = new System.Windows.Forms.Button();
			this.buttonUp = new System.Windows.Forms.Button();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.buttonModify = new System.Windows.Forms.Button();
			this.buttonNewGroup = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.treeViewFavorites = new System.Windows.Forms.TreeView();
			this.imageListTreeView = new System.Windows.Forms.ImageList(this.components);
			this.listBoxDevices = new System.Windows.Forms.ListBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonSortIP
			// 
			this.buttonSortIP.Enabled = false;
			this.buttonSortIP.Location = new System.Drawing.Point(584, 263);
			this.buttonSortIP.Name = "buttonSortIP";
			this.buttonSortIP.Size = new System.Drawing.Size(136, 24);
			this.buttonSortIP.TabIndex = 25;
			this.buttonSortIP.Text = "Sort by IP/Host Name";
			this.buttonSortIP.Click += new System.EventHandler(this.buttonSortIP_Click);
			// 
			// buttonSortName
			// 
			this.buttonSortName.Enabled = false;
			this.buttonSortName.Location = new System.Drawing.Point(584, 231);
			this.buttonSortName.Name = "buttonSortName";
			this.buttonSortName.Size = new System.Drawing.Size(136, 24);
			this.buttonSortName.TabIndex = 24;
			this.buttonSortName.Text = "Sort by Device Name";
			this.buttonSortName.Click += new System.EventHandler(this.buttonSortName_Click);
			// 
			// buttonNewDevice
			// 
			this.buttonNewDevice.Enabled = false;
			this.buttonNewDevice.Location = new System.Drawing.Point(584, 71);
			this.buttonNewDevice.Name = "buttonNewDevice";
			this.buttonNewDevice.Size = new System.Drawing.Size(136, 24);
			this.buttonNewDevice.TabIndex = 19;
			this.buttonNewDevice.Text = "New Device";
			this.buttonNewDevice.Click += new System.EventHandler(this.buttonNewDevice_Click);
			// 
			// buttonDown
			// 
			this.buttonDown.Enabled = false;
			this.buttonDown.Location = new System.Drawing.Point(584, 199);
			this.buttonDown.Name = "buttonDown";
			this.buttonDown.Size = new System.Drawing.Size(136, 24);
			this.buttonDown.TabIndex = 23;
			this.buttonDown.Text = "Move down";
			this.buttonDown.Click += new System.EventHandler(this.buttonDown_Click);
			// 
			// buttonUp
			// 
			this.buttonUp.Enabled = false;
			this.buttonUp.Location = new System.Drawing.Point(584, 167);
			this.buttonUp.Name = "buttonUp";
			this.buttonUp.Size = new System.Drawing.Size(136, 24);
			this.buttonUp.TabIndex = 22;
			this.buttonUp.Text = "Move up";
			this.buttonUp.Click += new System.EventHandler(this.buttonUp_Click);
			// 
			// buttonDelete
			// 
			this.buttonDelete.Enabled = false;
			this.buttonDelete.Location = new System.Drawing.Point(584, 135);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(136, 24);
			this.buttonDelete.TabIndex = 21;
			this.buttonDelete.Text = "Delete";
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// buttonModify
			// 
			this.buttonModify.Enabled = false;
			this.buttonModify.Location = new System.Drawing.Point(584, 103);
			this.buttonModify.Name = "buttonModify";
			this.buttonModify.Size = new System.Drawing.Size(136, 24);
			this.buttonModify.TabIndex = 20;
			this.buttonModify.Text = "Modify";
			this.buttonModify.Click += new System.EventHandler(this.buttonModify_Click);
			// 
			// buttonNewGroup
			// 
			this.buttonNewGroup.Location = new System.Drawing.Point(584, 39);
			this.buttonNewGroup.Name = "buttonNewGroup";
			this.buttonNewGroup.Size = new System.Drawing.Size(136, 24);
			this.buttonNewGroup.TabIndex = 18;
			this.buttonNewGroup.Text = "New Group";
			this.buttonNewGroup.Click += new System.EventHandler(this.buttonNewGroup_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(312, 15);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(264, 23);
			this.label2.TabIndex = 27;
			this.label2.Text = "Favorites to Organize";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(256, 23);
			this.label1.TabIndex = 26;
			this.label1.Text = "Device on LAN";
			// 
			// buttonAdd
			// 
			this.buttonAdd.Enabled = false;
			this.buttonAdd.Image = ((System.Drawing.Image)(resources.GetObject("buttonAdd.Image")));
			this.buttonAdd.Location = new System.Drawing.Point(272, 191);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(32, 32);
			this.buttonAdd.TabIndex = 16;
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// treeViewFavorites
			// 
			this.treeViewFavorites.HideSelection = false;
			this.treeViewFavorites.ImageIndex = 5;
			this.treeViewFavorites.ImageList = this.imageListTreeView;
			this.treeViewFavorites.Location = new System.Drawing.Point(312, 39);
			this.treeViewFavorites.Name = "treeViewFavorites";
			treeNode1.ImageIndex = 5;
			treeNode1.Name = "";
			treeNode1.SelectedImageIndex = 5;
			treeNode1.Text = "Favorites";
			this.treeViewFavorites.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
																						   treeNode1});
			this.treeViewFavorites.SelectedImageIndex = 0;
			this.treeViewFavorites.Size = new System.Drawing.Size(264, 352);
			this.treeViewFavorites.TabIndex = 17;
			this.treeViewFavorites.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewFavorites_AfterSelect);
			// 
			// imageListTreeView
			// 
			this.imageListTreeView.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTreeView.ImageStream")));
			this.imageListTreeView.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListTreeView.Images.SetKeyName(0, "");
			this.imageListTreeView.Images.SetKeyName(1, "");
			this.imageListTreeView.Images.SetKeyName(2, "");
			this.imageListTreeView.Images.SetKeyName(3, "");
			this.imageListTreeView.Images.SetKeyName(4, "");
			this.imageListTreeView.Images.SetKeyName(5, "");
			this.imageListTreeView.Images.SetKeyName(6, "");
			this.imageListTreeView.Images.SetKeyName(7, "");
			this.imageListTreeView.Images.SetKeyName(8, "");
			this.imageListTreeView.Images.SetKeyName(9, "");
			// 
			// listBoxDevices
			// 
			this.listBoxDevices.ItemHeight = 12;
			this.listBoxDevices.Location = new System.Drawing.Point(8, 39);
			this.listBoxDevices.Name = "listBoxDevices";
			this.listBoxDevices.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBoxDevices.Size = new System.Drawing.Size(256, 352);
			this.listBoxDevices.TabIndex = 15;
			this.listBoxDevices.SelectedIndexChanged += new System.EventHandler(this.listBoxDevices_SelectedIndexChanged);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(584, 367);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(136, 24);
			this.buttonCancel.TabIndex = 29;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Enabled = false;
			this.buttonOK.Location = new System.Drawing.Point(584, 335);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(136, 24);
			this.buttonOK.TabIndex = 28;
			this.buttonOK.Text = "OK";
			// 
			// FormOrganize
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(728, 406);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonSortIP);
			this.Controls.Add(this.buttonSortName);
			this.Controls.Add(this.buttonNewDevice);
			this.Controls.Add(this.buttonDown);
			this.Controls.Add(this.buttonUp);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.buttonModify);
			this.Controls.Add(this.buttonNewGroup);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.treeViewFavorites);
			this.Controls.Add(this.listBoxDevices);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormOrganize";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Organize Favorites";
			this.Load += new System.EventHandler(this.FormOrganize_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Fills both views once; RefreshFavorites ends by selecting the root, which runs
		/// RefreshButtons and sets the initial button state.
		/// </summary>
		private void FormOrganize_Load(object sender, System.EventArgs e)
		{
			RefreshDevices();
			RefreshFavorites();
		}

		#endregion

		#region Auxiliary methods
		/// <summary>
		/// Enables buttons by node kind. For a group (6), Move is off and sorting needs at least
		/// two devices. For a device (8), Up is off at index 0 and Down is off at the last index,
		/// which is what lets the move handlers assume a neighbour exists; sorting needs a sibling.
		/// For the root, New Device is on only when a group exists, because that handler then falls
		/// back to the first group.
		/// </summary>
		private void RefreshButtons(TreeNode node)
		{
			if (node.ImageIndex == (int)TreeIconIndex.GROUP_NORMAL_IDX)
			{
				buttonNewDevice.Enabled = true;
				buttonModify.Enabled = true;
				buttonDelete.Enabled = true;
				buttonUp.Enabled = false;
				buttonDown.Enabled = false;
				if (node.Nodes.Count > 1)
				{
					buttonSortName.Enabled = true;
					buttonSortIP.Enabled = true;
				}
				else
				{
					buttonSortName.Enabled = false;
					buttonSortIP.Enabled = false;
				}
			}
			else if (node.ImageIndex == (int)TreeIconIndex.DEVICE_NORMAL_IDX)
			{
				buttonNewDevice.Enabled = true;
				buttonModify.Enabled = true;
				buttonDelete.Enabled = true;
				if (node.Index == 0)
				{
					buttonUp.Enabled = false;
				}
				else
				{
					buttonUp.Enabled = true;
				}
				if (node.Index == (node.Parent.Nodes.Count - 1))
				{
					buttonDown.Enabled = false;
				}
				else
				{
					buttonDown.Enabled = true;
				}
				if (node.Parent.Nodes.Count > 1)
				{
					buttonSortName.Enabled = true;
					buttonSortIP.Enabled = true;
				}
				else
				{
					buttonSortName.Enabled = false;
					buttonSortIP.Enabled = false;
				}
			}
			else
			{
				if (treeViewFavorites.Nodes[0].Nodes.Count > 0)
				{
					buttonNewDevice.Enabled = true;
				}
				else
				{
					buttonNewDevice.Enabled = false;
				}
				buttonModify.Enabled = false;
				buttonDelete.Enabled = false;
				buttonUp.Enabled = false;
				buttonDown.Enabled = false;
				buttonSortName.Enabled = false;
				buttonSortIP.Enabled = false;
			}
		}

		private void RefreshDevices()
		{
			int i;

			int lstDeviceCount = m_lstRemoteDevice.Count;
			listBoxDevices.BeginUpdate();
			for (i = 0; i < lstDeviceCount; ++i)
			{
				string strIP;
				byte[] ip;
				AdamInformation adamInfo = (AdamInformation)m_lstRemoteDevice[i];
				ip = adamInfo.IP;
				strIP = string.Format( "{0}.{1}.{2}.{3}",
					ip[0], ip[1], ip[2], ip[3]);

				listBoxDevices.Items.Add(strIP + "-[" + adamInfo.DeviceName + "]");

			}
			listBoxDevices.EndUpdate();
		}
		/// <summary>
		/// Rebuilds the tree from the DataSet: one group node per table, named by TableName, and
		/// one child per row, labelled IP-[Name]. Tags carry the indices, but the handlers use node
		/// Index instead.
		/// </summary>
		private void RefreshFavorites()
		{
			int i, j;
			int rowCount;
			int tableCount;
			TreeNode groupNode;
			TreeNode deviceNode;

			treeViewFavorites.BeginUpdate();
			// Clears only the root's children, so the designer-made root node stays.
			treeViewFavorites.Nodes[0].Nodes.Clear();
			if (m_dataSetFavorites != null)
			{
				try
				{
					tableCount = m_dataSetFavorites.Tables.Count;
					for (i = 0; i < tableCount; i++)
					{
						groupNode = new TreeNode(m_dataSetFavorites.Tables[i].TableName, (int)TreeIconIndex.GROUP_NORMAL_IDX, (int)TreeIconIndex.GROUP_SELECT_IDX);
						groupNode.Tag = i;
						treeViewFavorites.Nodes[0].Nodes.Add(groupNode);

						rowCount = m_dataSetFavorites.Tables[i].Rows.Count;
						for (j = 0; j < rowCount; j++)
						{
							deviceNode = new TreeNode(m_dataSetFavorites.Tables[i].Rows[j]["IP"] + "-[" + m_dataSetFavorites.Tables[i].Rows[j]["Name"] + "]", (int)TreeIconIndex.DEVICE_NORMAL_IDX, (int)TreeIconIndex.DEVICE_SELECT_IDX);
							deviceNode.Tag = j;
							treeViewFavorites.Nodes[0].Nodes[i].Nodes.Add(deviceNode);
						}

					}
				}
				catch (Exception ex)
				{
					// Any exception while reading, such as a table lacking the IP or Name column,
					// drops the whole favorites set and leaves an empty tree, so DataSetFavorites
					// then returns null.
					m_dataSetFavorites.Dispose();
					m_dataSetFavorites = null;
					treeViewFavorites.Nodes[0].Nodes.Clear();

					MessageBox.Show(ex.Message,
						"DiagAnywhere", MessageBoxButtons.OK , MessageBoxIcon.Hand );
				}
			}
			treeViewFavorites.ExpandAll();			
			// Selecting the root raises AfterSelect, which resets the buttons for the rebuilt
			// tree.
			treeViewFavorites.SelectedNode = treeViewFavorites.Nodes[0];
			treeViewFavorites.EndUpdate();
		}
		#endregion

		#region Event Handlers

		private void listBoxDevices_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			AdjustAddButton();
		}

		private void treeViewFavorites_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			RefreshButtons(e.Node);
		}
		/// <summary>
		/// Turns on OK after the first change. Nothing shown turns it off again, so Cancel is the
		/// only way to close before an edit.
		/// </summary>
		private void CheckOKButton()
		{
			if (buttonOK.Enabled == false)
			{
				buttonOK.Enabled = true;
			}
		}


		/// <summary>
		/// Add needs at least one group to receive devices and at least one selected LAN device.
		/// </summary>
		private void AdjustAddButton()
		{
			if (treeViewFavorites.Nodes[0].Nodes.Count > 0)
			{
				if (listBoxDevices.SelectedIndices.Count > 0)
				{
					buttonAdd.Enabled = true;
				}
				else
				{
					buttonAdd.Enabled = false;
				}
			}
			else
			{
				buttonAdd.Enabled = false;
			}
		}

		/// <summary>
		/// Proposes the first free name from MyGroup_0 to MyGroup_255. With no DataSet the name is
		/// MyGroup_0, and if all 256 exist the loop ends holding MyGroup_255. groupName stays empty
		/// unless the dialog returns OK.
		/// </summary>
		private void buttonNewGroup_Click(object sender, System.EventArgs e)
		{


			int i, j;
			string groupName = "";
			string newGroupName = "MyGroup";
			for (i = 0; i < 256; i++)
			{
				newGroupName = "MyGroup_" + i;
				if (m_dataSetFavorites != null)
				{
					j = m_dataSetFavorites.Tables.IndexOf(newGroupName);
					if (j < 0)
					{
						break;
					}
				}
				else
				{
					break;
				}
			}

			DialogFormNewGroup dlgNewGroup = new DialogFormNewGroup(m_dataSetFavorites, true, newGroupName);
			if (dlgNewGroup.ShowDialog() == DialogResult.OK)
			{
				groupName = dlgNewGroup.GroupName;
			}
			dlgNewGroup.Dispose();
			dlgNewGroup = null;

			if (groupName.Length > 0)
			{
				if (m_dataSetFavorites == null)
				{
					// The DataSet is created lazily here; this is the only place a null working
					// copy becomes non-null.
					m_dataSetFavorites = new DataSet();
				}
				// Every table gets the same six columns that the device handlers read and write;
				// rows added later assume all six exist.
				DataTable newDataTable = new DataTable(groupName);
				newDataTable.Columns.Add("Name");
				newDataTable.Columns.Add("IP");

				// Add "Password", "Timeout"
				newDataTable.Columns.Add("Pwd");
				newDataTable.Columns.Add("Tout");

				// 2006/2/15 add WOL mac address & password
				newDataTable.Columns.Add("Mac");
				newDataTable.Columns.Add("WolPwd");

				m_dataSetFavorites.Tables.Add(newDataTable);

				TreeNode groupNode = new TreeNode(
					groupName, (int)TreeIconIndex.GROUP_NORMAL_IDX, (int)TreeIconIndex.GROUP_SELECT_IDX);

				treeViewFavorites.BeginUpdate();
				// The new group goes at the end of both the tables and the root's children, which
				// keeps table index and node index equal.
				treeViewFavorites.Nodes[0].Nodes.Add(groupNode);
				treeViewFavorites.Nodes[0].Expand();
				treeViewFavorites.SelectedNode = groupNode;

				treeViewFavorites.EndUpdate();

				// A first group can make Add possible, so its state is rechecked.
				AdjustAddButton();

				CheckOKButton();
			}
		}

		/// <summary>
		/// Uses the selected group, the parent of a selected device, or the first group when the
		/// root is selected. The last case needs a group to exist, which RefreshButtons ensures by
		/// disabling the button otherwise.
		/// </summary>
		private void buttonNewDevice_Click(object sender, System.EventArgs e)
		{
			int i;
			string groupName = "";
			string deviceName;
			string ipHostName = "";
			string password = "";
			string timeout = "";

			TreeNode groupTreeNode;
			TreeNode deviceNode;
			DataRow newRow;


			string mac = "";
			string wolpwd = "";


			if (treeViewFavorites.SelectedNode.ImageIndex == (int)TreeIconIndex.GROUP_NORMAL_IDX)
			{
				groupTreeNode = treeViewFavorites.SelectedNode;
			}
			else if (treeViewFavorites.SelectedNode.ImageIndex == (int)TreeIconIndex.DEVICE_NORMAL_IDX)
			{
				groupTreeNode = treeViewFavorites.SelectedNode.Parent;
			}
			else
			{
				groupTreeNode = treeViewFavorites.Nodes[0].Nodes[0];
			}
			deviceName = "MyDevice";

			// Passes -1 where ModifyDevice passes the row index. The defaults are a blank IP and
			// password, timeout 5000, and a MAC string of twelve zeros.
			DialogFormNewDevice dlgNewDevice = new DialogFormNewDevice(
				m_dataSetFavorites, 
				false, false, "", -1,
				groupTreeNode.Text, deviceName, "", "", "5000", "000000000000");
			if (dlgNewDevice.ShowDialog() == DialogResult.OK)
			{
				groupName = dlgNewDevice.GroupName;
				deviceName = dlgNewDevice.DeviceName;
				ipHostName = dlgNewDevice.IPHostName;

				password = dlgNewDevice.Password;
				timeout = dlgNewDevice.Timeout;

				mac = dlgNewDevice.MacAddress;



			}
			dlgNewDevice.Dispose();
			dlgNewDevice = null;

			// groupName stays empty unless the dialog returned OK.
			if (groupName.Length > 0)
			{
				// The dialog may return a different group, so the table is found by the returned
				// name. The tree node is found through Tables.IndexOf because table and node
				// orders match. WolPwd is always stored empty here.
				newRow = m_dataSetFavorites.Tables[groupName].NewRow();
				newRow["Name"] = deviceName;
				newRow["IP"] = ipHostName;

				newRow["Pwd"] = password;
				newRow["Tout"] = timeout;

				// 2006/2/15 add WOL mac address & password
				newRow["Mac"] = mac;
				newRow["WolPwd"] = wolpwd;


				m_dataSetFavorites.Tables[groupName].Rows.Add(newRow);

				deviceNode = new TreeNode(
					ipHostName + "-[" + deviceName + "]", (int)TreeIconIndex.DEVICE_NORMAL_IDX, (int)TreeIconIndex.DEVICE_SELECT_IDX);
				i = m_dataSetFavorites.Tables.IndexOf(groupName);
				treeViewFavorites.BeginUpdate();
				treeViewFavorites.Nodes[0].Nodes[i].Nodes.Add(deviceNode);
				treeViewFavorites.Nodes[0].Nodes[i].Expand();
				treeViewFavorites.SelectedNode = deviceNode;

				treeViewFavorites.EndUpdate();

				CheckOKButton();
			}
		}

		/// <summary>
		/// Renames the selected group's table and its node text together. Tables are later found by
		/// node text (Parent.Text), so both must change at once.
		/// </summary>
		private void ModifyGroup()
		{
			string tableName = "";
			string oldTableName;
			TreeNode groupTreeNode;

			groupTreeNode = treeViewFavorites.SelectedNode;
			oldTableName = treeViewFavorites.SelectedNode.Text;
			DialogFormNewGroup dlgNewGroup = new DialogFormNewGroup(m_dataSetFavorites, false, oldTableName);
			if (dlgNewGroup.ShowDialog() == DialogResult.OK)
			{
				tableName = dlgNewGroup.GroupName;
			}
			dlgNewGroup.Dispose();
			dlgNewGroup = null;

			if (tableName.Length > 0)
			{
				m_dataSetFavorites.Tables[oldTableName].TableName = tableName;

				treeViewFavorites.BeginUpdate();
				groupTreeNode.Text = tableName;
				treeViewFavorites.EndUpdate();

				CheckOKButton();
			}
		}

		/// <summary>
		/// Reads the selected device's row by node index from the table named by the parent node,
		/// and lets the dialog edit it. If the group is unchanged, the row and label are updated in
		/// place. If another group was chosen, the row is removed and a new one is appended to that
		/// group, and the tree node moves the same way. WolPwd is written as empty on both paths.
		/// </summary>
		private void ModifyDevice()
		{
			string groupName;
			string newGroupName = "";
			string deviceName;
			string ipHostName;
			string password;
			string timeout;

			int rowIndex;

			DialogResult nStatus;
			int nTableIndex;
			int nNewTableIndex;
			TreeNode deviceTreeNode;

			// 2006/2/15 add wol mac address & password
			string mac;
			string wolpwd;

			deviceTreeNode = treeViewFavorites.SelectedNode;
			rowIndex = deviceTreeNode.Index;
			groupName = deviceTreeNode.Parent.Text;
			deviceName = m_dataSetFavorites.Tables[groupName].Rows[rowIndex]["Name"].ToString();
			ipHostName = m_dataSetFavorites.Tables[groupName].Rows[rowIndex]["IP"].ToString();
			password = m_dataSetFavorites.Tables[groupName].Rows[rowIndex]["Pwd"].ToString();
			timeout = m_dataSetFavorites.Tables[groupName].Rows[rowIndex]["Tout"].ToString();

			// 2006/2/15 add wol mac address & password
			mac = m_dataSetFavorites.Tables[groupName].Rows[rowIndex]["Mac"].ToString();
			wolpwd = "";

			DialogFormNewDevice dlgNewDevice = new DialogFormNewDevice( 
				m_dataSetFavorites,
				false, false, 
				"", rowIndex, groupName, deviceName, ipHostName, password, timeout, 
				mac);
			nStatus = dlgNewDevice.ShowDialog();
			if ( nStatus == DialogResult.OK )
			{
				newGroupName = dlgNewDevice.GroupName;
				deviceName = dlgNewDevice.DeviceName;
				ipHostName = dlgNewDevice.IPHostName;

				password = dlgNewDevice.Password;
				timeout = dlgNewDevice.Timeout;

				mac = dlgNewDevice.MacAddress;
			}
			dlgNewDevice.Dispose();
			dlgNewDevice = null;

			if (newGroupName.Length > 0)
			{
				if (groupName == newGroupName)
				{
					m_dataSetFavorites.Tables[groupName].Rows[rowIndex]["Name"] = deviceName;
					m_dataSetFavorites.Tables[groupName].Rows[rowIndex]["IP"] = ipHostName;

					m_dataSetFavorites.Tables[groupName].Rows[rowIndex]["Pwd"] = password;
					m_dataSetFavorites.Tables[groupName].Rows[rowIndex]["Tout"] = timeout;

					// 2006/2/15 add wol mac address & password
					m_dataSetFavorites.Tables[groupName].Rows[rowIndex]["Mac"] = mac;
					m_dataSetFavorites.Tables[groupName].Rows[rowIndex]["WolPwd"] = wolpwd;


					nTableIndex = m_dataSetFavorites.Tables.IndexOf(groupName);
					treeViewFavorites.BeginUpdate();
					treeViewFavorites.Nodes[0].Nodes[nTableIndex].Nodes[rowIndex].Text = (ipHostName + "-[" + deviceName + "]");
					treeViewFavorites.EndUpdate();
				}
				else
				{
					DataRow newRow;


					// Removing a row does not change table positions, so nTableIndex looked up
					// afterwards still matches the old group's node.
					m_dataSetFavorites.Tables[groupName].Rows.RemoveAt(rowIndex);
					newRow = m_dataSetFavorites.Tables[newGroupName].NewRow();
					newRow["Name"] = deviceName;
					newRow["IP"] = ipHostName;

					newRow["Pwd"] = password;
					newRow["Tout"] = timeout;

					// 2006/2/15 add wol mac address & password
					newRow["Mac"] = mac;
					newRow["WolPwd"] = wolpwd;

					m_dataSetFavorites.Tables[newGroupName].Rows.Add(newRow);

					// The moved device is appended, so it becomes the last row and the last child
					// of the new group.
					deviceTreeNode = new TreeNode(
						ipHostName + "-[" + deviceName + "]", (int)TreeIconIndex.DEVICE_NORMAL_IDX, (int)TreeIconIndex.DEVICE_SELECT_IDX);
					nTableIndex = m_dataSetFavorites.Tables.IndexOf(groupName);
					nNewTableIndex = m_dataSetFavorites.Tables.IndexOf(newGroupName);

					treeViewFavorites.BeginUpdate();
					treeViewFavorites.Nodes[0].Nodes[nTableIndex].Nodes.RemoveAt(rowIndex);
					treeViewFavorites.Nodes[0].Nodes[nNewTableIndex].Nodes.Add(deviceTreeNode);
					treeViewFavorites.Nodes[0].Nodes[nNewTableIndex].Expand();

					treeViewFavorites.SelectedNode = deviceTreeNode;
					treeViewFavorites.EndUpdate();

				}
				CheckOKButton();
			}
		}



		/// <summary>
		/// Modify is enabled only for group and device nodes, so anything that is not a group here
		/// is handled as a device.
		/// </summary>
		private void buttonModify_Click(object sender, System.EventArgs e)
		{
			if (treeViewFavorites.SelectedNode.ImageIndex == (int)TreeIconIndex.GROUP_NORMAL_IDX)
			{
				ModifyGroup();
			}
			else
			{
				ModifyDevice();
			}
		}

		/// <summary>
		/// Asks before removing the table and its node. The count check runs before the node is
		/// removed, so it includes the group being deleted. When the first group is deleted, the
		/// new first group is selected after removal; otherwise the previous group is selected
		/// before removal, so the selection never lands on a removed node. Deleting the only group
		/// disables New Device.
		/// </summary>
		private void DeleteGroup()
		{
			string tableName;
			string message;
			TreeNode groupTreeNode;

			groupTreeNode = treeViewFavorites.SelectedNode;
			tableName = treeViewFavorites.SelectedNode.Text;
			message = "Delete '" + tableName + "' the whole group?";
			if (MessageBox.Show(message, 
				"DiagAnywhere", MessageBoxButtons.YesNo , MessageBoxIcon.Question ) == DialogResult.Yes)
			{
				m_dataSetFavorites.Tables.Remove(tableName);
				if (treeViewFavorites.Nodes[0].Nodes.Count > 1)
				{
					treeViewFavorites.BeginUpdate();
					if (treeViewFavorites.SelectedNode.Index == 0)
					{
						groupTreeNode.Remove();
						treeViewFavorites.SelectedNode = treeViewFavorites.Nodes[0].Nodes[0];
					}
					else
					{
						treeViewFavorites.SelectedNode = groupTreeNode.PrevNode;
						groupTreeNode.Remove();
					}
					treeViewFavorites.EndUpdate();
				}
				else
				{
					treeViewFavorites.BeginUpdate();
					groupTreeNode.Remove();
					treeViewFavorites.EndUpdate();
					buttonNewDevice.Enabled = false;
				}
				CheckOKButton();
			}

		}
		/// <summary>
		/// Follows the same pattern for one device: confirm, remove row rowIndex of table
		/// nTableIndex, then select a neighbouring device. If it was the group's only device, the
		/// node is just removed.
		/// </summary>
		private void DeleteDevice()
		{
			string groupName;
			string deviceName;
			string message;
			int rowIndex;
			int nTableIndex;
			TreeNode deviceTreeNode;

			deviceTreeNode = treeViewFavorites.SelectedNode;
			rowIndex = deviceTreeNode.Index;
			deviceName = deviceTreeNode.Text;
			groupName = deviceTreeNode.Parent.Text;
			nTableIndex = m_dataSetFavorites.Tables.IndexOf(groupName);
			message = "Delete the device '" + deviceName + "' from the group '" + groupName + "'?";
			if (MessageBox.Show(message, 
				"DiagAnywhere", MessageBoxButtons.YesNo , MessageBoxIcon.Question)	== DialogResult.Yes)
			{
				m_dataSetFavorites.Tables[nTableIndex].Rows.RemoveAt(rowIndex);
				if (treeViewFavorites.Nodes[0].Nodes[nTableIndex].Nodes.Count > 1)
				{
					treeViewFavorites.BeginUpdate();
					if (treeViewFavorites.SelectedNode.Index == 0)
					{
						deviceTreeNode.Remove();
						treeViewFavorites.SelectedNode = treeViewFavorites.Nodes[0].Nodes[nTableIndex].Nodes[0];
					}
					else
					{
						treeViewFavorites.SelectedNode = deviceTreeNode.PrevNode;
						deviceTreeNode.Remove();
					}
					treeViewFavorites.EndUpdate();
				}
				else
				{
					treeViewFavorites.BeginUpdate();
					deviceTreeNode.Remove();
					treeViewFavorites.EndUpdate();
				}
				CheckOKButton();
			}
		}
		/// <summary>
		/// Deleting a group can leave none, which must disable Add.
		/// </summary>
		private void buttonDelete_Click(object sender, System.EventArgs e)
		{
			if (treeViewFavorites.SelectedNode.ImageIndex == (int)TreeIconIndex.GROUP_NORMAL_IDX)
			{
				DeleteGroup();
				AdjustAddButton();
			}
			else
			{
				DeleteDevice();
			}
		}

		/// <summary>
		/// Moves the selected device up one place. A copy of the row is inserted above, and the
		/// original, now pushed down one place, is removed. For example, with rows A,B,C and C at
		/// index 2, inserting at 1 gives A,C',B,C, then RemoveAt(3) gives A,C',B. The tree does the
		/// same with a new node. Up is disabled at index 0, so rowIndex - 1 is never negative.
		/// </summary>
		private void buttonUp_Click(object sender, System.EventArgs e)
		{
			string groupName;
			int rowIndex;
			int nTableIndex;
			TreeNode deviceTreeNode;
			TreeNode movedDeviceTreeNode;


			deviceTreeNode = treeViewFavorites.SelectedNode;
			rowIndex = deviceTreeNode.Index;
			groupName = deviceTreeNode.Parent.Text;
			nTableIndex = m_dataSetFavorites.Tables.IndexOf(groupName);
			DataRow newRow = m_dataSetFavorites.Tables[nTableIndex].NewRow();
			newRow["Name"] = m_dataSetFavorites.Tables[nTableIndex].Rows[rowIndex]["Name"].ToString();
			newRow["IP"] = m_dataSetFavorites.Tables[nTableIndex].Rows[rowIndex]["IP"].ToString();
			// 2005/6/29 add "Password" "Timeout" --
			newRow["Pwd"] = 
				m_dataSetFavorites.Tables[nTableIndex].Rows[rowIndex]["Pwd"].ToString();
			newRow["Tout"] = 
				m_dataSetFavorites.Tables[nTableIndex].Rows[rowIndex]["Tout"].ToString();


			// 2006/2/15 add wol mac address & password
			newRow["Mac"] = 
				m_dataSetFavorites.Tables[nTableIndex].Rows[rowIndex]["Mac"].ToString();
			newRow["WolPwd"] = 
				m_dataSetFavorites.Tables[nTableIndex].Rows[rowIndex]["WolPwd"].ToString();



			m_dataSetFavorites.Tables[nTableIndex].Rows.InsertAt(
				newRow, rowIndex - 1);
			m_dataSetFavorites.Tables[nTableIndex].Rows.RemoveAt(rowIndex + 1);

			movedDeviceTreeNode = new TreeNode(
				deviceTreeNode.Text, (int)TreeIconIndex.DEVICE_NORMAL_IDX, (int)TreeIconIndex.DEVICE_SELECT_IDX);

			treeViewFavorites.BeginUpdate();

			treeViewFavorites.Nodes[0].Nodes[nTableIndex].Nodes.Insert(
				rowIndex - 1, movedDeviceTreeNode);
			treeViewFavorites.Nodes[0].Nodes[nTableIndex].Nodes.RemoveAt(
				rowIndex + 1);

			treeViewFavorites.SelectedNode = movedDeviceTreeNode;
			treeViewFavorites.EndUpdate();

			CheckOKButton();

		}

		/// <summary>
		/// Moves the selected device down one place with the same copy-then-remove pattern. With
		/// rows A,B,C and B at index 1, inserting at 3 gives A,B,C,B', then RemoveAt(1) gives
		/// A,C,B'. Down is disabled for the last row, so rowIndex + 2 never exceeds the row count.
		/// </summary>
		private void buttonDown_Click(object sender, System.EventArgs e)
		{

			string groupName;
			int rowIndex;
			int nTableIndex;
			TreeNode deviceTreeNode;
			TreeNode movedDeviceTreeNode;


			deviceTreeNode = treeViewFavorites.SelectedNode;
			rowIndex = deviceTreeNode.Index;
			groupName = deviceTreeNode.Parent.Text;
			nTableIndex = m_dataSetFavorites.Tables.IndexOf(groupName);
			DataRow newRow = m_dataSetFavorites.Tables[nTableIndex].NewRow();
			newRow["Name"] = m_dataSetFavorites.Tables[nTableIndex].Rows[rowIndex]["Name"].ToString();
			newRow["IP"] = m_dataSetFavorites.Tables[nTableIndex].Rows[rowIndex]["IP"].ToString();

			// 2005/6/29 add "Password" "Timeout" --
			newRow["Pwd"] = 
				m_dataSetFavorites.Tables[nTableIndex].Rows[rowIndex]["Pwd"].ToString();
			newRow["Tout"] = 
				m_dataSetFavorites.Tables[nTableIndex].Rows[rowIndex]["Tout"].ToString();


			// 2006/2/15 add wol mac address & password
			newRow["Mac"] = 
				m_dataSetFavorites.Tables[nTableIndex].Rows[rowIndex]["Mac"].ToString();
			newRow["WolPwd"] = 
				m_dataSetFavorites.Tables[nTableIndex].Rows[rowIndex]["WolPwd"].ToString();



			m_dataSetFavorites.Tables[nTableIndex].Rows.InsertAt(
				newRow, rowIndex + 2);
			m_dataSetFavorites.Tables[nTableIndex].Rows.RemoveAt(rowIndex);

			movedDeviceTreeNode = new TreeNode(
				deviceTreeNode.Text, (int)TreeIconIndex.DEVICE_NORMAL_IDX, (int)TreeIconIndex.DEVICE_SELECT_IDX);

			treeViewFavorites.BeginUpdate();

			treeViewFavorites.Nodes[0].Nodes[nTableIndex].Nodes.Insert(
				rowIndex + 2, movedDeviceTreeNode);
			treeViewFavorites.Nodes[0].Nodes[nTableIndex].Nodes.RemoveAt(
				rowIndex);

			treeViewFavorites.SelectedNode = movedDeviceTreeNode;
			treeViewFavorites.EndUpdate();

			CheckOKButton();
		}

		/// <summary>
		/// Orders rows by comparing Name strings, then breaks ties by IP the same way
		/// DatasetIPComparer does.
		/// </summary>
		internal class DatasetNameComparer : IComparer 
		{
			int IComparer.Compare(object x, object y)
			{
				DataRow dataRowI = (DataRow)x;
				DataRow dataRowJ = (DataRow)y;

				int nRet = dataRowI["Name"].ToString().CompareTo(dataRowJ["Name"].ToString());
				if(nRet == 0)
				{
					try
					{
						// Host names fail Parse and throw. The empty catch sends them to the plain
						// string compare below, as it does IPv6 addresses, whose byte arrays are
						// not four long.
						byte[] aryIPV4_I = System.Net.IPAddress.Parse(dataRowI["IP"].ToString()).GetAddressBytes();
						byte[] aryIPV4_J = System.Net.IPAddress.Parse(dataRowJ["IP"].ToString()).GetAddressBytes();
						if(aryIPV4_I.Length == 4 && aryIPV4_J.Length == 4)
						{
							for(int i = 0; i <= 3; i++)
							{
								if(aryIPV4_I[i] > aryIPV4_J[i])
								{
									return(1);
								}
								else if(aryIPV4_I[i] < aryIPV4_J[i])
								{
									return(-1);
								}
							}
							// Equal.
							return(0);
						}

					}
					catch {}
					return(dataRowI["IP"].ToString().CompareTo(dataRowJ["IP"].ToString()));
				}
				return(nRet);
			}
		}

		internal class DatasetIPComparer : IComparer 
		{
			int IComparer.Compare(object x, object y)
			{
				DataRow dataRowI = (DataRow)x;
				DataRow dataRowJ = (DataRow)y;


				try
				{
					byte[] aryIPV4_I = System.Net.IPAddress.Parse(dataRowI["IP"].ToString()).GetAddressBytes();
					byte[] aryIPV4_J = System.Net.IPAddress.Parse(dataRowJ["IP"].ToString()).GetAddressBytes();
					if(aryIPV4_I.Length == 4 && aryIPV4_J.Length == 4)
					{
						for(int i = 0; i <= 3; i++)
						{
							if(aryIPV4_I[i] > aryIPV4_J[i])
							{
								return(1);
							}
							else if(aryIPV4_I[i] < aryIPV4_J[i])
							{
								return(-1);
							}
						}
						// Equal.
						return(0);
					}

				}
				catch {}

				return(dataRowI["IP"].ToString().CompareTo(dataRowJ["IP"].ToString()));
			}
		}


		/// <summary>
		/// Sorts the group's rows by name. Rows are taken from a copy of the table because Clear on
		/// the original discards its rows. The sorted copies are then re-added by ItemArray and the
		/// group's tree nodes rebuilt in the same order, which keeps row and node indices equal.
		/// </summary>
		private void buttonSortName_Click(object sender, System.EventArgs e)
		{
			int i;
			string groupName;
			TreeNode groupTreeNode;


			if (treeViewFavorites.SelectedNode.ImageIndex == (int)TreeIconIndex.GROUP_NORMAL_IDX)
			{
				groupTreeNode = treeViewFavorites.SelectedNode;
			}
			else if (treeViewFavorites.SelectedNode.ImageIndex == (int)TreeIconIndex.DEVICE_NORMAL_IDX)
			{
				groupTreeNode = treeViewFavorites.SelectedNode.Parent;
			}
			else
			{
				groupTreeNode = treeViewFavorites.Nodes[0].Nodes[0];
			}

			groupName = groupTreeNode.Text;
			DataTable tempTable = m_dataSetFavorites.Tables[groupName].Copy();

			ArrayList rowList = new ArrayList();
			foreach(DataRow dataRow in tempTable.Rows)
			{
				rowList.Add(dataRow);
			}

			//Name is equal and sort by ip.
			DatasetNameComparer datasetNameComparer = new DatasetNameComparer();
			rowList.Sort(datasetNameComparer);

			m_dataSetFavorites.Tables[groupName].Clear();
			treeViewFavorites.BeginUpdate();
			groupTreeNode.Nodes.Clear();
			for (i=0; i < rowList.Count; i++)
			{
				DataRow datarow = (DataRow)rowList[i];
				m_dataSetFavorites.Tables[groupName].Rows.Add(datarow.ItemArray);
				TreeNode deviceTreeNode = new TreeNode(datarow["IP"] + "-[" + datarow["Name"] + "]", (int)TreeIconIndex.DEVICE_NORMAL_IDX, (int)TreeIconIndex.DEVICE_SELECT_IDX);
				groupTreeNode.Nodes.Add(deviceTreeNode);
			}
			groupTreeNode.Expand();
			// Selecting the group refreshes the buttons, since the selected device node may have
			// been cleared.
			treeViewFavorites.SelectedNode = groupTreeNode;
			treeViewFavorites.EndUpdate();
			tempTable.Dispose();

			CheckOKButton();
		}

		/// <summary>
		/// Works like the name sort but orders rows with DatasetIPComparer.
		/// </summary>
		private void buttonSortIP_Click(object sender, System.EventArgs e)
		{
			int i;
			string groupName;
			TreeNode groupTreeNode;


			if (treeViewFavorites.SelectedNode.ImageIndex == (int)TreeIconIndex.GROUP_NORMAL_IDX)
			{
				groupTreeNode = treeViewFavorites.SelectedNode;
			}
			else if (treeViewFavorites.SelectedNode.ImageIndex == (int)TreeIconIndex.DEVICE_NORMAL_IDX)
			{
				groupTreeNode = treeViewFavorites.SelectedNode.Parent;
			}
			else
			{
				groupTreeNode = treeViewFavorites.Nodes[0].Nodes[0];
			}

			groupName = groupTreeNode.Text;
			DataTable tempTable = m_dataSetFavorites.Tables[groupName].Copy();

			ArrayList rowList = new ArrayList();
			foreach(DataRow dataRow in tempTable.Rows)
			{
				rowList.Add(dataRow);
			}

			DatasetIPComparer datasetIPComparer = new DatasetIPComparer();
			rowList.Sort(datasetIPComparer);


			m_dataSetFavorites.Tables[groupName].Clear();
			treeViewFavorites.BeginUpdate();
			groupTreeNode.Nodes.Clear();
			for (i=0; i < rowList.Count; i++)
			{
				DataRow datarow = (DataRow)rowList[i];
				m_dataSetFavorites.Tables[groupName].Rows.Add(datarow.ItemArray);
				TreeNode deviceTreeNode = new TreeNode(datarow["IP"] + "-[" + datarow["Name"] + "]", (int)TreeIconIndex.DEVICE_NORMAL_IDX, (int)TreeIconIndex.DEVICE_SELECT_IDX);
				groupTreeNode.Nodes.Add(deviceTreeNode);
			}
			groupTreeNode.Expand();
			treeViewFavorites.SelectedNode = groupTreeNode;
			treeViewFavorites.EndUpdate();
			tempTable.Dispose();

			CheckOKButton();
		}

		/// <summary>
		/// Adds each selected LAN device to a group through one dialog per device, stopping at the
		/// first dialog that is not confirmed; devices already added stay. The group name, timeout
		/// and overwrite flag from each confirmed dialog carry into the next one, while name, IP,
		/// password and MAC come fresh from each device.
		/// </summary>
		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			int i, n;
			string groupName = "";
			string currentStatus;
			string deviceName;
			string ipHostName = "";
			string password = "";
			string timeout = "";


			TreeNode groupTreeNode;

			TreeNode deviceTreeNode;
			DataRow newRow;



			AdamInformation adamInfo;
			System.Windows.Forms.DialogResult nStatus;
			bool showCurrentStatus = true;
			bool overwriteAll=false;

			if (treeViewFavorites.SelectedNode.ImageIndex == (int)TreeIconIndex.GROUP_NORMAL_IDX)
			{
				groupTreeNode = treeViewFavorites.SelectedNode;
			}
			else if (treeViewFavorites.SelectedNode.ImageIndex == (int)TreeIconIndex.DEVICE_NORMAL_IDX)
			{
				groupTreeNode = treeViewFavorites.SelectedNode.Parent;
			}
			else
			{
				groupTreeNode = treeViewFavorites.Nodes[0].Nodes[0];
			}
			groupName = groupTreeNode.Text;

			// Only the first dialog starts at 5000; later dialogs start from the timeout the
			// previous dialog returned.
			timeout = "5000";

			showCurrentStatus = true;
			overwriteAll = false;
			// showCurrentStatus is true for every device but the last, and currentStatus shows
			// progress such as " 2/3".
			for (n = 0; n < listBoxDevices.SelectedIndices.Count; n++)
			{
				if ((n + 1) < listBoxDevices.SelectedIndices.Count)
				{
					showCurrentStatus = true;
				}
				else
				{
					showCurrentStatus = false;
				}

				i = listBoxDevices.SelectedIndices[n];
				// Selected list indices index m_lstRemoteDevice directly, relying on the order set
				// by RefreshDevices.
				adamInfo = (AdamInformation)m_lstRemoteDevice[i];
				deviceName = adamInfo.DeviceName;
				byte[] ip = adamInfo.IP;
				ipHostName = string.Format("{0}.{1}.{2}.{3}", ip[0], ip[1], ip[2], ip[3]);
				password = adamInfo.Password;

				currentStatus = string.Format(" {0}/{1}", n + 1, listBoxDevices.SelectedIndices.Count);

				string mac;
				// Each of the six MAC bytes becomes two uppercase hex digits, e.g. byte 10 gives
				// 0A, making a 12-character string.
				mac = 
					adamInfo.Mac[0].ToString("X02") + 
					adamInfo.Mac[1].ToString("X02") + 
					adamInfo.Mac[2].ToString("X02") + 
					adamInfo.Mac[3].ToString("X02") + 
					adamInfo.Mac[4].ToString("X02") + 
					adamInfo.Mac[5].ToString("X02");


				string wolpwd = "";

				// 2006/2/15 add WOL mac address & password
				DialogFormNewDevice dlgNewDevice = new DialogFormNewDevice(
					m_dataSetFavorites,
					showCurrentStatus, overwriteAll, 
					currentStatus, -1,
					groupName, deviceName, ipHostName, password, timeout, mac);

				nStatus = dlgNewDevice.ShowDialog();
				if (nStatus == DialogResult.OK)
				{
					groupName = dlgNewDevice.GroupName;
					deviceName = dlgNewDevice.DeviceName;
					ipHostName = dlgNewDevice.IPHostName;

					// 2005/6/29 add password & timeout --
					password = dlgNewDevice.Password;
					timeout = dlgNewDevice.Timeout;
					// 2006/2/15 add WOL mac address & password
					mac = dlgNewDevice.MacAddress;
					wolpwd = "";



					// The OkAllRun result is passed as overwriteAll to the dialogs for the
					// remaining devices.
					overwriteAll = dlgNewDevice.OkAllRun;
				}
				dlgNewDevice.Dispose();
				dlgNewDevice = null;

				if (nStatus != DialogResult.OK)
				{
					break;
				}
				// The table is found by the possibly changed group name, and the tree node by
				// Tables.IndexOf, since table and node orders match.
				newRow = m_dataSetFavorites.Tables[groupName].NewRow();
				newRow["Name"] = deviceName;
				newRow["IP"] = ipHostName;

				newRow["Pwd"] = password;
				newRow["Tout"] = timeout;

				// 2006/2/15 add WOL mac address & password
				newRow["Mac"] = mac;
				newRow["WolPwd"] = wolpwd;

				m_dataSetFavorites.Tables[groupName].Rows.Add(newRow);

				deviceTreeNode = new TreeNode(
					ipHostName + "-[" + deviceName + "]", (int)TreeIconIndex.DEVICE_NORMAL_IDX, (int)TreeIconIndex.DEVICE_SELECT_IDX);
				i = m_dataSetFavorites.Tables.IndexOf(groupName);
				treeViewFavorites.BeginUpdate();
				treeViewFavorites.Nodes[0].Nodes[i].Nodes.Add(deviceTreeNode);
				treeViewFavorites.Nodes[0].Nodes[i].Expand();
				treeViewFavorites.SelectedNode = deviceTreeNode;
				treeViewFavorites.EndUpdate();
				CheckOKButton();

			}
		}
		#endregion

	}
}
