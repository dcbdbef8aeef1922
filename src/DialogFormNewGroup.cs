/*
 * New and rename group for FormOrganize. OK refuses an empty name and a name another group
 * (table) of the favourites already has.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DiagAnywhereUtility
{
	public class DialogFormNewGroup : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelGroup;
		private System.Windows.Forms.TextBox textBoxGroup;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private DataSet m_dataSetFavorites;
		private string m_szOldName;
		private string m_szGroupName;

		public DialogFormNewGroup(DataSet ds, bool bNew, string szGroupName)
		{
			InitializeComponent();
			m_dataSetFavorites = ds;
			m_szOldName = bNew ? null : szGroupName;
			m_szGroupName = "";
			textBoxGroup.Text = szGroupName;
			Text = bNew ? "New Group" : "Rename Group";
		}

		public string GroupName
		{
			get { return m_szGroupName; }
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelGroup = new System.Windows.Forms.Label();
			this.textBoxGroup = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelGroup
			// 
			this.labelGroup.Location = new System.Drawing.Point(12, 15);
			this.labelGroup.Name = "labelGroup";
			this.labelGroup.Size = new System.Drawing.Size(80, 20);
			this.labelGroup.Text = "Group Name:";
			// 
			// textBoxGroup
			// 
			this.textBoxGroup.Location = new System.Drawing.Point(98, 12);
			this.textBoxGroup.Name = "textBoxGroup";
			this.textBoxGroup.Size = new System.Drawing.Size(180, 21);
			this.textBoxGroup.TabIndex = 0;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(122, 44);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(203, 44);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			// 
			// DialogFormNewGroup
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(290, 78);
			this.Controls.Add(this.labelGroup);
			this.Controls.Add(this.textBoxGroup);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogFormNewGroup";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			string szName = textBoxGroup.Text.Trim();
			if (szName.Length == 0) {
				MessageBox.Show("Please enter the group name!", "DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (szName != m_szOldName && m_dataSetFavorites != null && m_dataSetFavorites.Tables.Contains(szName)) {
				MessageBox.Show("The group '" + szName + "' already exists! Please use another name.", "DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			m_szGroupName = szName;
			DialogResult = DialogResult.OK;
		}
	}
}
