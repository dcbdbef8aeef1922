using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Advantech.Graph;

namespace DiagAnywhereUtility
{
  public class FormGroupMonitor : System.Windows.Forms.Form
  {
    #region Variables of this class
    private System.Windows.Forms.Label labelActive;
    private System.Windows.Forms.Timer timer1;
    private System.Windows.Forms.Timer timer2;
    private System.ComponentModel.IContainer components;
    private AdamRemote[] adamRemotes;
    private System.Data.DataSet m_dataSetFavorites;
    private string m_szGroupName;
    private string m_szRegistration;

    private int m_iTotal;
    private int m_iAutoReconnect;
    private int m_iArrangement;
    private int m_iUpdateRate;

    private System.Windows.Forms.ListView m_listViewGroup;

    private int m_iWidth;
    private int m_iHeight;
    
    private int m_iCount;

    private int m_iMainWidth;
    private int m_iMainHeight;
    private int m_iFocus;
    private int m_iSwap;
    private int m_iAction;
    private int m_iIdx;
    private int m_iFast;
    private int m_iSlow;
    private int m_iMainX;
    private int m_iMainY;
    private bool m_bFirstTurn;
    private bool m_bSwaping;

    private Size[] m_zoomSize;
    private Point[] m_zoomLoca;
    private Point[] m_focusLoca;
    private Point[] m_swapLoca;

    private int m_iControlPort;
    private int m_iFtpPort;
    #endregion

    #region Constructor of this class
    public FormGroupMonitor(System.Data.DataSet dataSetFavorites, string szGroupName, int iTotal,
        int iAutoReconnect, int iArrangement, int iUpdateRate, System.Windows.Forms.ListView listViewGroup, string szRegistration, int iControlPort, int iFtpPort)
    {
      InitializeComponent();   
      // 
      // user
      //
      m_iFast = 8;
      m_iSlow = 5;
      m_dataSetFavorites = dataSetFavorites;
      m_szGroupName      = szGroupName;
      m_iTotal           = iTotal;
      m_iAutoReconnect   = iAutoReconnect;
      m_iArrangement     = iArrangement;
      m_iUpdateRate      = iUpdateRate;
      m_listViewGroup    = listViewGroup;
      m_szRegistration   = szRegistration;
      m_bSwaping = false;
      m_zoomSize = new System.Drawing.Size[m_iSlow];
      m_zoomLoca = new System.Drawing.Point[m_iSlow];
      m_focusLoca = new System.Drawing.Point[m_iFast];
      m_swapLoca = new System.Drawing.Point[m_iFast];
      m_iControlPort = iControlPort;
      m_iFtpPort = iFtpPort;
      adamRemotes = new Advantech.Graph.AdamRemote[m_iTotal];
    }
    #endregion

    #region Callbacks of adamRemotes
    private void adamRemotes_Click(object sender, System.EventArgs e)
    {
      // Clicks are ignored while an animation runs, because it relies on m_iFocus and m_iSwap
      // staying fixed.
      if (m_bSwaping)
        return;
      AdamRemote adamRemote = (AdamRemote)sender;
      // Tag holds the tile's index in adamRemotes. It is set only in the ring layout, which is
      // also the only layout that hooks Click.
      m_iSwap = (int)adamRemote.Tag;
      if (m_iSwap != m_iFocus)
      {
        m_bSwaping = true;
        m_iAction  = 0;
        timer2.Enabled = true;
      }
    }
    #endregion

    /// <summary>
    /// The row behind a tile: tiles exist only for the checked rows, in row order.
    /// </summary>
    private int TileRow(int iTile)
    {
      int i = 0;
      for (; i < m_listViewGroup.Items.Count; i++)
      {
        if (m_listViewGroup.Items[i].Checked && iTile-- == 0)
          break;
      }
      return i;
    }

    #region Rearrange the remote displays
    private void ArrangeRemote()
    {      
      // Calculate the size of the remote displays based on the client dimension
      if (m_iArrangement == 0)
      {
        // The client area is split into an 8 × 6 cell grid with 1-pixel gaps. For example, 648 ×
        // 422 gives cells of 80 × 69.
        m_iWidth = ClientSize.Width / 8 - 1;
        m_iHeight = ClientSize.Height / 6 - 1;
        labelActive.Visible = true;
        int iItems = m_listViewGroup.Items.Count;
        int iCount = 0;
        int iX = 0;
        int iY = 0;
        SuspendLayout();
        for (int i = 0; i < iItems; i++)
        {
          if (m_listViewGroup.Items[i].Checked)
          {            
            this.adamRemotes[iCount] = new Advantech.Graph.AdamRemote();
            this.adamRemotes[iCount].ControlPort = m_iControlPort;
            this.adamRemotes[iCount].FtpPort     = m_iFtpPort;
            this.adamRemotes[iCount].Registration = m_szRegistration;
            // Tile 0 starts as the main view. Its ring slot is held by labelActive, which shows
            // its name.
            if (iCount == 0)
            {
              labelActive.Location = new Point(iX, iY);
              labelActive.Size = new Size(m_iWidth, m_iHeight);
              labelActive.Text = m_dataSetFavorites.Tables[m_szGroupName].Rows[i]["Name"].ToString();
            }
            else
            {
              adamRemotes[iCount].Location = new System.Drawing.Point(iX, iY);
              adamRemotes[iCount].Size = new System.Drawing.Size(m_iWidth, m_iHeight);
            }
            adamRemotes[iCount].Title = m_dataSetFavorites.Tables[m_szGroupName].Rows[i]["Name"].ToString();
            adamRemotes[iCount].RemoteIP = m_listViewGroup.Items[i].SubItems[3].Text;
            adamRemotes[iCount].ConnectionTimeout = Convert.ToInt32(m_dataSetFavorites.Tables[m_szGroupName].Rows[i]["Tout"].ToString());
            adamRemotes[iCount].CanControl = false;
            adamRemotes[iCount].UpdateFrameInterval = m_iUpdateRate;
            adamRemotes[iCount].Tag = iCount;
            adamRemotes[iCount].Click += new System.EventHandler(adamRemotes_Click);
            this.Controls.Add(adamRemotes[iCount]);
            iCount++;
            // The ring is filled down the left column first, then right along the bottom, then up
            // the right side, then left along the top.
            if (iCount < 6)
            {
              iY += m_iHeight + 1;
            }
            else if (iCount < 13)
            {
              iX += m_iWidth + 1;
            }
            else if (iCount < 18)
            {
              iY -= m_iHeight + 1;
            }
            else
            {
              iX -= m_iWidth + 1;
            }
          }
        }
        // The main view takes the space the ring leaves free. Once the ring reaches the top row
        // (more than 18 tiles), the view also moves down one cell.
        if (iCount <= 6)
        {
          m_iMainWidth = m_iWidth * 7 + 6;
          m_iMainHeight = m_iHeight * 6 + 5;
          m_iMainX = m_iWidth + 1;
          m_iMainY = 0;
        }
        else if (iCount <= 13)
        {
          m_iMainWidth = m_iWidth * 7 + 6;
          m_iMainHeight = m_iHeight * 5 + 4;
          m_iMainX = m_iWidth + 1;
          m_iMainY = 0;
        }
        else if (iCount <= 18)
        {
          m_iMainWidth = m_iWidth * 6 + 5;
          m_iMainHeight = m_iHeight * 5 + 4;
          m_iMainX = m_iWidth + 1;
          m_iMainY = 0;
        }
        else
        {
          m_iMainWidth = m_iWidth * 6 + 5;
          m_iMainHeight = m_iHeight * 4 + 3;
          m_iMainX = m_iWidth + 1;
          m_iMainY = m_iHeight + 1;
        }
        adamRemotes[0].Location = new Point(m_iMainX, m_iMainY);
        adamRemotes[0].Size = new Size(m_iMainWidth, m_iMainHeight);
        ResumeLayout(false);
        m_iFocus = 0;
      }
      else
      {
        // The scroll bar width is reserved because the form auto-scrolls when the grid is taller
        // than the window.
        m_iWidth = (ClientSize.Width - SystemInformation.VerticalScrollBarWidth) / m_iArrangement - 1;
        // Height is a 4:3 ratio plus 20 pixels. For example, a width of 100 gives a height of 95.
        m_iHeight = m_iWidth * 3 / 4 + 20;

        int iItems = m_listViewGroup.Items.Count;
        int iCount = 0;
        int iX = 0;
        int iY = 0;
        SuspendLayout();
        for (int i = 0; i < iItems; i++)
        {
          if (m_listViewGroup.Items[i].Checked)
          {
            this.adamRemotes[iCount] = new Advantech.Graph.AdamRemote();
            this.adamRemotes[iCount].ControlPort = m_iControlPort;
            this.adamRemotes[iCount].FtpPort = m_iFtpPort;
            this.adamRemotes[iCount].Registration = m_szRegistration;
            adamRemotes[iCount].Location = new Point(iX, iY);
            adamRemotes[iCount].Size = new System.Drawing.Size(m_iWidth, m_iHeight);
            adamRemotes[iCount].Title = m_dataSetFavorites.Tables[m_szGroupName].Rows[i]["Name"].ToString();
            adamRemotes[iCount].RemoteIP = m_listViewGroup.Items[i].SubItems[3].Text;
            adamRemotes[iCount].ConnectionTimeout = Convert.ToInt32(m_dataSetFavorites.Tables[m_szGroupName].Rows[i]["Tout"].ToString());
            adamRemotes[iCount].CanControl = false;
            adamRemotes[iCount].UpdateFrameInterval = m_iUpdateRate;
            this.Controls.Add(adamRemotes[iCount]);
            iCount++;
            // Starts a new row after every m_iArrangement tiles.
            if ((iCount % m_iArrangement) == 0)
            {
              iX = 0;
              iY += m_iHeight + 1;
            }
            else
            {
              iX += m_iWidth + 1;
            }
          }
        }
        ResumeLayout(false);     
      }
      // Force a painting
      WindowState = System.Windows.Forms.FormWindowState.Normal;
      WindowState = System.Windows.Forms.FormWindowState.Maximized; 
    }
    #endregion

    #region Callbacks of this class
    private void FormGroupMonitor_Load(object sender, System.EventArgs e)
    {
      // The tiles must exist before timer1 starts them.
      ArrangeRemote();
      m_iCount = 0;
      m_bFirstTurn = true;
      timer1.Enabled = true;
    }

    private void FormGroupMonitor_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
      // Timers are stopped first so that no tick starts a device while the devices are being
      // stopped.
      timer1.Enabled = false;
      timer2.Enabled = false;
      for (int i = 0; i < m_iTotal; i++)
      {
        adamRemotes[i].Stop();
      }
    }

    /// <summary>
    /// The first pass starts one device per tick (1000 ms apart). After that, if auto-reconnect is
    /// on, the code checks one device every 200 ms in turn and restarts it if its connection is
    /// down.
    /// </summary>
    private void timer1_Tick(object sender, System.EventArgs e)
    {
      // Disabled while Start or Stop runs so that a slow call cannot overlap the next tick.
      timer1.Enabled = false;
      if (m_bFirstTurn) 
      {
        if (m_iCount < m_iTotal)
        {
          adamRemotes[m_iCount].Start(m_dataSetFavorites.Tables[m_szGroupName].Rows[TileRow(m_iCount)]["Pwd"].ToString());
          m_iCount++;
        }
        else
        {
          m_iCount = 0;
          m_bFirstTurn = false;
          // With auto-reconnect off, the method returns before re-enabling the timer, so the timer
          // stays stopped.
          if (m_iAutoReconnect == 0)
            return;
          timer1.Interval = 200;
        }
      }
      else
      {
        if (!adamRemotes[m_iCount].ConnectionAlive) 
        {
          adamRemotes[m_iCount].Stop();
          adamRemotes[m_iCount].Start(m_dataSetFavorites.Tables[m_szGroupName].Rows[TileRow(m_iCount)]["Pwd"].ToString());
        }
        // Wraps back to the first device after the last one.
        if (m_iCount < (m_iTotal - 1))
        {
          m_iCount += 1;
        }
        else
        {
          m_iCount = 0;
        }
      }
      timer1.Enabled = true;     
    }

    /// <summary>
    /// Swap animation as a state machine, one step per tick, counted by m_iAction. With m_iSlow = 5
    /// and m_iFast = 8: steps 0–4 shrink the focused tile to the centre, 5–12 move it to the
    /// label's slot, 13–20 move the clicked tile to the centre, 21–25 grow it into the main view,
    /// and step 26 finishes. Each phase's first step only prepares state, so the arrays are read
    /// from index 1.
    /// </summary>
    private void timer2_Tick(object sender, System.EventArgs e)
    {
      // Stopped while the step runs and re-armed at the end, so the final step can end the
      // animation by returning without re-arming.
      timer2.Enabled = false;
      if (m_iAction < m_iSlow)
      {
        if (m_iAction == 0)
        {
          timer2.Interval = 50;
          int endX = (ClientSize.Width - m_iWidth) / 2;
          int endY = (ClientSize.Height - m_iHeight) / 2;
          // Integer division can leave the frames short of the target, so the last entry of each
          // path is set to the exact end point. For example, a 10-pixel distance gives steps of 10
          // / 4 = 2, reaching only 8 by frame 3.
          int stepX = (endX - m_iMainX) / (m_iSlow - 1);
          int stepY = (endY - m_iMainY) / (m_iSlow - 1);
          for (int i = 0; i < m_iSlow; i++)
          {
            if (i < (m_iSlow - 1))
            {
              // The size shrinks by two steps per frame so that the tile stays centred while its
              // corner moves by one step.
              m_zoomSize[i] = new Size(m_iMainWidth - (i * stepX * 2), m_iMainHeight - (i * stepY * 2));
              m_zoomLoca[i] = new Point(m_iMainX + i * stepX, m_iMainY + i * stepY);
            }
            else
            {
              m_zoomSize[i] = new Size(m_iWidth, m_iHeight);
              m_zoomLoca[i] = new Point(endX, endY);
            }
          }
          // The focused tile travels from the centre back to the slot marked by labelActive.
          int stepFocusX = (labelActive.Location.X - endX) / (m_iFast - 1);
          int stepFocusY = (labelActive.Location.Y - endY) / (m_iFast - 1);
          int stepSwapX = (endX - adamRemotes[m_iSwap].Location.X) / (m_iFast - 1);
          int stepSwapY = (endY - adamRemotes[m_iSwap].Location.Y) / (m_iFast - 1);
          for (int i = 0; i < m_iFast; i++)
          {
            if (i < (m_iFast - 1))
            {
              m_focusLoca[i] = new Point(endX + stepFocusX * i, endY + stepFocusY * i);
              m_swapLoca[i] = new Point(adamRemotes[m_iSwap].Location.X + stepSwapX * i, 
                                        adamRemotes[m_iSwap].Location.Y + stepSwapY * i);
            }
            else
            {
              m_focusLoca[i] = new Point(labelActive.Location.X, labelActive.Location.Y);
              m_swapLoca[i] = new Point(endX, endY);
            }
          }
          m_iIdx = 1;
        }
        else
        {
          // Shortens the interval by 5 ms per frame down to a 20 ms floor, so the shrinking speeds
          // up.
          if (timer2.Interval > 20)
          {
            timer2.Interval -= 5; 
          }
          adamRemotes[m_iFocus].Size = m_zoomSize[m_iIdx];
          adamRemotes[m_iFocus].Location = m_zoomLoca[m_iIdx];
          m_iIdx++;
        }
      }
      else if (m_iAction < (m_iSlow + m_iFast))
      {
        if (m_iAction == m_iSlow)
        {
          timer2.Interval = 20;
          m_iIdx = 1;
        }
        else
        {
          adamRemotes[m_iFocus].Location = m_focusLoca[m_iIdx];
          m_iIdx++;
        }
      }
      else if (m_iAction < (m_iSlow + m_iFast + m_iFast))
      {
        if (m_iAction == (m_iSlow + m_iFast))
        {
          // A short pause in the centre before the label moves to the clicked tile's old slot.
          // That slot becomes the focused tile's future place.
          System.Threading.Thread.Sleep(200);
          labelActive.Location = adamRemotes[m_iSwap].Location;
          labelActive.Text = adamRemotes[m_iSwap].Title;
          m_iIdx = 1;
        }
        else
        {
          adamRemotes[m_iSwap].Location = m_swapLoca[m_iIdx];
          m_iIdx++;
        }
      }
      else if (m_iAction < (m_iSlow + m_iFast + m_iFast + m_iSlow))
      {
        if (m_iAction == (m_iSlow + m_iFast + m_iFast))
        {
          timer2.Interval = 20;
          m_iIdx = 1;
        }
        else
        {
          // The zoom table is replayed backwards (indices 3, 2, 1, 0), so the clicked tile ends at
          // exactly the main view's size and location. The interval grows by 5 ms per frame to
          // slow it down.
          timer2.Interval += 5;
          adamRemotes[m_iSwap].Location = m_zoomLoca[m_iSlow - m_iIdx - 1];
          adamRemotes[m_iSwap].Size = m_zoomSize[m_iSlow - m_iIdx - 1];
          m_iIdx++;
        }
      }
      else
      {
        // The clicked tile is now the main view. Clearing m_bSwaping lets clicks through again.
        m_iFocus = m_iSwap;
        m_bSwaping = false;
        return;
      }
      m_iAction++;
      timer2.Enabled = true;
    }
    #endregion

    #region Clean-up code required by the .NET form designer(or hand-writing)
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          // The remotes are disposed only inside this check, so they are released when the
          // designer container exists.
          for (int i = 0; i < m_iTotal; i++)
          {
            adamRemotes[i].Dispose();
          }
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormGroupMonitor));
      this.labelActive = new System.Windows.Forms.Label();
      this.timer1 = new System.Windows.Forms.Timer(this.components);
      this.timer2 = new System.Windows.Forms.Timer(this.components);
      this.SuspendLayout();
      // 
      // labelActive
      // 
      this.labelActive.BackColor = System.Drawing.Color.Lime;
      this.labelActive.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.labelActive.Location = new System.Drawing.Point(12, 9);
      this.labelActive.Name = "labelActive";
      this.labelActive.Size = new System.Drawing.Size(104, 56);
      this.labelActive.TabIndex = 1;
      this.labelActive.Text = "Device";
      this.labelActive.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.labelActive.Visible = false;
      // 
      // timer1
      // 
      this.timer1.Interval = 1000;
      this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
      // 
      // timer2
      // 
      this.timer2.Interval = 50;
      this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
      // 
      // FormGroupMonitor
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoScroll = true;
      this.ClientSize = new System.Drawing.Size(648, 422);
      this.Controls.Add(this.labelActive);
      this.DoubleBuffered = true;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FormGroupMonitor";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "DiagAnywhere Group Monitoring";
      this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormGroupMonitor_FormClosing);
      this.Load += new System.EventHandler(this.FormGroupMonitor_Load);
      this.ResumeLayout(false);
    }
    #endregion
  }
}
