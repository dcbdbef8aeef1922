/*
 * Shows the embedded logo stretched over a window with no control box, minimize or maximize
 * buttons, and keeps that window maximized.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DiagAnywhereUtility
{
	/// <summary>
	/// Summary description for FormFavorites.
	/// </summary>
	public class FormFavorites : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBoxFavorite;
		private System.ComponentModel.IContainer components = null;
		private string m_szFileName;

		public FormFavorites(string szFileName)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			m_szFileName = szFileName;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormFavorites));
			this.pictureBoxFavorite = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxFavorite)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBoxFavorite
			// 
			this.pictureBoxFavorite.BackColor = System.Drawing.Color.SkyBlue;
			this.pictureBoxFavorite.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBoxFavorite.Image = global::DiagAnywhereUtility.Properties.Resources.DiagLogo;
			this.pictureBoxFavorite.Location = new System.Drawing.Point(0, 0);
			this.pictureBoxFavorite.Name = "pictureBoxFavorite";
			this.pictureBoxFavorite.Size = new System.Drawing.Size(600, 430);
			this.pictureBoxFavorite.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxFavorite.TabIndex = 1;
			this.pictureBoxFavorite.TabStop = false;
			// 
			// FormFavorites
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(600, 430);
			this.ControlBox = false;
			this.Controls.Add(this.pictureBoxFavorite);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormFavorites";
			this.ShowInTaskbar = false;
			this.Text = "Favorites";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.SizeChanged += new System.EventHandler(this.FormFavorites_SizeChanged);
			this.Load += new System.EventHandler(this.FormFavorites_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxFavorite)).EndInit();
			this.ResumeLayout(false);
		}

		private void FormFavorites_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Any change away from the maximized state is undone at once, so the window cannot be
		/// restored or shrunk and the logo keeps filling the screen. Only while it is the active child:
		/// under Mono, showing another child restores this one, and maximizing it then would pull it
		/// back over the new child.
		/// </summary>
		private void FormFavorites_SizeChanged(object sender, System.EventArgs e)
		{
			if (WindowState != FormWindowState.Maximized && MdiParent.ActiveMdiChild == this)
			{
                WindowState = FormWindowState.Maximized;
			}
		}
	}
}
