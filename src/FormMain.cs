/*
 * Implements the main MDI window: a tree of devices found on the local networks plus favourite
 * device groups, with child forms opened for whatever node is selected. Settings and ports are
 * read from a machine-wide registry key at load time and written back through property setters
 * whenever they change. Search dialogs fill m_lstRemoteDevice, which is bucketed into one tree
 * node per local IPv4 adapter plus a trailing "Others" node; each device node's Tag is its list
 * index. Favourites are a DataSet with one table per group, loaded from and saved to XML, with
 * passwords held in plain text in memory and encrypted only in the file. Node ImageIndex values
 * act as node kinds: 0 LAN root, 1 adapter, 3 Others, 5 Favorites root, 6 group, 8 device.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Data;
using Advantech.Adam;
using Advantech.Graph;



namespace DiagAnywhereUtility
{
	/// <summary>
	/// DiagAnywhere Utility Main Form
	/// </summary>
	public class FormMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Passphrase handed to Crypto.Encrypt and Crypto.Decrypt for the Pwd column; files written
		/// with one passphrase can only be read back with the same one, otherwise LoadDataset
		/// blanks the passwords.
		/// </summary>
		private const string m_basePhrase = "BASE-PHRASE-PLACEHOLDER";

		/// <summary>
		/// Trial clock start, set in FormMain_Load after the registration prompt; ShowSingleDevice
		/// compares against it when no valid key exists.
		/// </summary>
		private DateTime m_dtStart;
		/// <summary>
		/// True once a registration key has been validated or entered; it lifts the five-minute
		/// limit in ShowSingleDevice.
		/// </summary>
		private bool m_bWithKey;
		/// <summary>
		/// Unsaved-changes flag for the favourites; only RefreshDataChange sets it, and it drives
		/// the title asterisk, the Save buttons and ConfirmSaveFavorites.
		/// </summary>
		private bool m_bDataChanged;
		private const string MAIN_TITLE = "Fabrikam DiagAnywhere Utility Version 2.03.02";
		/// <summary>
		/// Required DataSetName of a favourites file; SaveDataset stamps it and LoadDataset rejects
		/// any file whose root does not carry it.
		/// </summary>
		private const string DATASET_NAME = "DiagAnywhereDataset";
		/// <summary>
		/// Semicolon-joined IPv4 adapter addresses built by RefreshLan and passed to every
		/// FormTCPIP.
		/// </summary>
		private string m_szAdapters;
		private const int MAX_DEVICE = 24;
		/// <summary>
		/// Devices from the last search; tree device nodes under the LAN root store their index
		/// here in Tag, so clearing the list must go with clearing those nodes.
		/// </summary>
		private ArrayList m_lstRemoteDevice;
		private FormFavoritesGroup m_frmFavoritesGroup;
		private FormFavorites m_frmFavorites;
		private FormRemoteCtl m_frmSingle;
		private FormTCPIP m_frmTCPIP;
		/// <summary>
		/// Null when no favourites are loaded; every path that replaces it disposes the old set
		/// first or takes a fresh copy.
		/// </summary>
		private DataSet m_dataSetFavorites;
		/// <summary>
		/// One-element arrays so FormTCPIP can change the scan timeout and agent address through
		/// its ref parameters and this form sees the new values.
		/// </summary>
		private int[] m_iTimeout;
		private string[] m_szAgent;

		/// <summary>
		/// Found device behind the current session; ReleaseAllFormResource writes the password that
		/// worked back into it before dropping the reference.
		/// </summary>
		private AdamInformation m_adamObject;

		private int m_iConTimeout;
		private int m_iLoadLast;
		private int m_iMaxWin;
		private int m_iEnableRec;
		private int m_iSendMouseMove;
		private int m_iDrawHighQuality;
		private string m_szLastFile;
		private string m_szPicture;
		private string m_szHelp;
		private string m_szRegistration;
		/// <summary>
		/// Port numbers passed to search dialogs and remote forms; only menuItemConfigPort_Click
		/// changes and saves them after load.
		/// </summary>
		private int m_iSearchPort;
		private int m_iControlPort;
		private int m_iFtpPort;
		private int m_iAgentPort;

		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem menuItemNewFavorites;
		private System.Windows.Forms.ToolStripMenuItem menuItemOpenFavorites;
		private System.Windows.Forms.ToolStripMenuItem menuItemSaveFavorites;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem menuItemExit;
		private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem setupToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem menuItemSearchLan;
		private System.Windows.Forms.ToolStripMenuItem menuItemRefreshLan;
		private System.Windows.Forms.ToolStripMenuItem menuItemOrganize;
		private System.Windows.Forms.ToolStripMenuItem menuItemLoadLast;
		private System.Windows.Forms.ToolStripMenuItem menuItemMaximizeWin;
		private System.Windows.Forms.ToolStripMenuItem menuItemEnableRecorder;
		private System.Windows.Forms.ToolStripMenuItem menuItemContents;
		private System.Windows.Forms.ToolStripMenuItem menuItemUpToDate;
		private System.Windows.Forms.ToolStripMenuItem menuItemRegister;
		private System.Windows.Forms.ToolStripMenuItem aboutAdvantechDiagAnywhereUtilityToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton toolStripButtonNew;
		private System.Windows.Forms.ToolStripButton toolStripButtonOpen;
		private System.Windows.Forms.ToolStripButton toolStripButtonSave;
		private System.Windows.Forms.ToolStripButton toolStripButtonSearch;
		private System.Windows.Forms.ToolStripButton toolStripButtonOrganize;
		private System.Windows.Forms.TreeView treeViewMain;
		private System.Windows.Forms.ImageList imageListTreeView;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripLan;
		private System.Windows.Forms.ToolStripMenuItem menuItemCtxSearchLan;
		private System.Windows.Forms.ToolStripMenuItem menuItemCtxRefreshLan;
		private System.Windows.Forms.ToolStripMenuItem menuItemCtxSearchRemote;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripFavorites;
		private System.Windows.Forms.ToolStripMenuItem menuItemCtxOrganize;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripDevice;
		private System.Windows.Forms.ToolStripMenuItem menuItemCtxReconnect;
		private System.Windows.Forms.ToolStripMenuItem menuItemCtxReconNewPwd;
		private System.Windows.Forms.OpenFileDialog openFileDialogMain;
		private System.Windows.Forms.SaveFileDialog saveFileDialogMain;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.ToolStripMenuItem menuItemSendMouseMove;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
		private System.Windows.Forms.ToolStripMenuItem menuItemDrawHighQuality;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripMenuItem menuItemRemoteDevice;
		private System.Windows.Forms.ToolStripMenuItem menuItemSnapshot;
		private System.Windows.Forms.ToolStripMenuItem menuItemFileTransfer;
		private System.Windows.Forms.ToolStripMenuItem menuItemCtxNetworkSetting;
		private System.Windows.Forms.ToolStripMenuItem menuItemConfigPort;
		

		/// <summary>
		/// Only sets up fields; registry settings, the LAN tree and favourites are loaded later in
		/// FormMain_Load, once the controls exist.
		/// </summary>
		public FormMain()
		{
			InitializeComponent();
			m_adamObject = null;
			m_bWithKey = false;
			m_frmFavoritesGroup = null;
			m_frmFavorites = null;
			m_frmSingle = null;
			m_frmTCPIP = null;
			m_dataSetFavorites = null;
			m_lstRemoteDevice = new ArrayList();
		}

		public static int MaxDevice { get { return MAX_DEVICE; } }
		/// <summary>
		/// Each setting property writes through to the registry on every assignment, so
		/// LoadRegistry assigns the backing field directly when a stored value is just being read
		/// back.
		/// </summary>
		private int ConnectTimeout {
			get { return m_iConTimeout; }
			set {
				m_iConTimeout = value;
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\Advantech\\DiagAnywhere Utility");
				key.SetValue("ConnectTimeout", m_iConTimeout);
				key.Close();
			}
		}
		
		private int LoadLastFavorites {
			get { return m_iLoadLast; }
			set {
				m_iLoadLast = value;
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\Advantech\\DiagAnywhere Utility");
				key.SetValue("LoadLastFavorites", m_iLoadLast);
				key.Close();
			}
		}
		
		private int MaxWindow {
			get { return m_iMaxWin; }
			set { 
				m_iMaxWin = value;
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\Advantech\\DiagAnywhere Utility");
				key.SetValue("MaxWindow", m_iMaxWin);
				key.Close();
			}
		}
		
		private int SendMouseMove {
			get { return m_iSendMouseMove; }
			set { 
				m_iSendMouseMove = value;
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\Advantech\\DiagAnywhere Utility");
				key.SetValue("SendMouseMove", m_iSendMouseMove);
				key.Close();
			}
		}
		
		private int DrawHighQuality {
			get { return m_iDrawHighQuality; }
			set { 
				m_iDrawHighQuality = value;
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\Advantech\\DiagAnywhere Utility");
				key.SetValue("DrawHighQuality", m_iDrawHighQuality);
				key.Close();
			}
		}
		
		private int EnableRecorder {
			get { return m_iEnableRec; }
			set { 
				m_iEnableRec = value;
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\Advantech\\DiagAnywhere Utility");
				key.SetValue("EnableRecorder", m_iEnableRec);
				key.Close();
			}
		}
		
		private string LastFavorites {
			get { return m_szLastFile; }
			set { 
				m_szLastFile = value;
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\Advantech\\DiagAnywhere Utility");
				key.SetValue("LastFavorites", m_szLastFile);
				key.Close();
			}
		}

		private string Registration {
			get { return m_szRegistration; }
			set { 
				m_szRegistration = value;
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\Advantech\\DiagAnywhere Utility");
				key.SetValue("Registration", m_szRegistration);
				key.Close();
			}
		}


		// Load Registry information from Local Machine. If no data, use default settings. 
		private void LoadRegistry()
		{
			Microsoft.Win32.RegistryKey key;

			// Help and picture paths are built from the current working directory, so they only
			// resolve when the program is started from its install folder.
			string szAppCurrDir = System.IO.Directory.GetCurrentDirectory();
			m_szPicture = szAppCurrDir +"\\Data\\diag.bmp";
			m_szHelp = szAppCurrDir + "\\Data\\Advantech DiagAnywhere User Guide.pdf";

			key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Advantech\\DiagAnywhere Utility");
			// If the return value is null, the key does not exist.
			if (key == null) { 
				// First run: assigning through the setters creates the key and writes every
				// default, so later starts take the else branch.
				ConnectTimeout = 5000;
				LoadLastFavorites = 0;
				MaxWindow = 0;
				EnableRecorder = 0;
				SendMouseMove = 0;
				LastFavorites = "";
				Registration = "";
				m_iSearchPort = 5048;
				m_iControlPort = 987;
				m_iFtpPort = 2395;
				m_iAgentPort = 2394;
			} else {  // If key exists.
				// load ConnectTimeout
				if(key.GetValue("ConnectTimeout") == null) {//First load ConnectTimeout value
					ConnectTimeout = 5000;
				} else {
					// Values outside 100..10000 ms are replaced and written back; for example a
					// stored 50 becomes 5000 in both the field and the registry.
					m_iConTimeout = (int) key.GetValue("ConnectTimeout");
					if(m_iConTimeout < 100 || m_iConTimeout > 10000){
						ConnectTimeout = 5000;
					}
				}

				//load LoadLastFavorites
				if(key.GetValue("LoadLastFavorites") == null) {
					LoadLastFavorites = 0;
				} else {
					m_iLoadLast = (int) key.GetValue("LoadLastFavorites");
				}

				//load MaxWindow
				if(key.GetValue("MaxWindow") == null) {
					MaxWindow = 0;
				} else {
					m_iMaxWin = (int) key.GetValue("MaxWindow");
				}
				
				//load SendMouseMove
				if(key.GetValue("SendMouseMove") == null) {
					SendMouseMove = 0;
				} else {
					m_iSendMouseMove = (int) key.GetValue("SendMouseMove");
				}
				
				//load DrawHighQuality
				if(key.GetValue("DrawHighQuality") == null) {
					DrawHighQuality = 0;
				} else {
					m_iDrawHighQuality = (int) key.GetValue("DrawHighQuality");
				}
				
				//load EnableRecorder
				if(key.GetValue("EnableRecorder") == null) {
					EnableRecorder = 0;
				} else {
					m_iEnableRec = (int) key.GetValue("EnableRecorder");
				}

				//load LastFavorites
				if(key.GetValue("LastFavorites") == null) {
					// A missing value becomes "NewFavorites.xml", the same name NewFavorites uses,
					// which FormMain_Load treats as "no file to reload".
					LastFavorites = "NewFavorites.xml";
				} else {
					m_szLastFile = (string)key.GetValue("LastFavorites");
				}

				//load Registration
				if(key.GetValue("Registration") == null) {
					Registration = "";
				} else {
					m_szRegistration = (string)key.GetValue("Registration");
					byte[] pbPubKey;
					// A stored key counts only if Crypto.IsValidKey accepts it; otherwise
					// m_bWithKey stays false and the Register menu stays enabled. The public key
					// output is not used here.
					m_bWithKey = Crypto.IsValidKey(m_szRegistration, out pbPubKey);
					menuItemRegister.Enabled = !m_bWithKey;
				}
				
				//load SearchPort
				if(key.GetValue("SearchPort") == null)
					m_iSearchPort = 5048;
				else
					m_iSearchPort = (int) key.GetValue("SearchPort");

				//load ControlPort
				if(key.GetValue("ControlPort") == null)
					m_iControlPort = 987;
				else
					m_iControlPort = (int) key.GetValue("ControlPort");

				//load FtpPort
				if(key.GetValue("FtpPort") == null)
					m_iFtpPort = 2395;
				else
					m_iFtpPort = (int) key.GetValue("FtpPort");

				//load AgentPort
				if(key.GetValue("AgentPort") == null)
					m_iAgentPort = 2394;
				else
					m_iAgentPort = (int) key.GetValue("AgentPort");

				key.Close();
			}

			// Both arrays are created after the registry read so the scan timeout starts from the
			// validated ConnectTimeout.
			m_iTimeout = new int[1];
			m_szAgent = new string[1];
			m_iTimeout[0] = ConnectTimeout;	// Scan Timeout
			// Default agent address for "Search by Remote Agent"; the user can change it through
			// FormTCPIP, and an empty string disables that menu item.
			m_szAgent[0] = "10.0.0.1";	// Remote Agent

			// Menu check marks mirror the stored 0/1 flags; only the value 1 counts as checked.
			menuItemLoadLast.Checked = (LoadLastFavorites == 1);
			menuItemMaximizeWin.Checked = (MaxWindow == 1);
			menuItemEnableRecorder.Checked = (EnableRecorder == 1);
			menuItemSendMouseMove.Checked = (SendMouseMove == 1);
			menuItemDrawHighQuality.Checked = (DrawHighQuality == 1);
		}

		/// <summary>
		/// Closes whichever detail child form is open, so at most one of the group, TCP/IP or
		/// remote form exists at a time. Called before any new child form opens and when the app
		/// exits. The favourites picture form is left open.
		/// </summary>
		private void ReleaseAllFormResource()
		{
			if ( m_frmFavoritesGroup != null ) {
				m_frmFavoritesGroup.Close();
				m_frmFavoritesGroup = null;
			}
			if ( m_frmTCPIP != null ) {
				// A timeout changed inside FormTCPIP lives only in m_iTimeout until this point,
				// when it is persisted to the registry.
				if ( ConnectTimeout != m_iTimeout[0] ) {
					ConnectTimeout = m_iTimeout[0];
				}
				m_frmTCPIP.Close();
				m_frmTCPIP = null;
			}
			if ( m_frmSingle != null ) {
				// Keeps the password that succeeded on the found device, so a later reconnect to
				// the same list entry reuses it.
				if ( m_frmSingle.CorrectPassword != null && m_adamObject != null ) {
					m_adamObject.Password = m_frmSingle.CorrectPassword;
				}
				m_frmSingle.Close();
				m_frmSingle = null;
			}
			m_adamObject = null;
			toolStripStatusLabel1.Text = "Fabrikam DiagAnywhere Utility is ready!";
		}

		// Refresh the device Agent list on the left Tree View
		private void RefreshLan()
		{
			string[] szIPv4s;
			int i, n;
			TreeNode tnLan = null;

			Cursor.Current = Cursors.WaitCursor;
			// The list is emptied together with the tree so no node Tag keeps pointing at an index
			// that no longer exists.
			m_lstRemoteDevice.Clear();
			treeViewMain.BeginUpdate();
			treeViewMain.Nodes[0].Nodes.Clear();

			if(AdamSocket.GetLocalNetwork(out szIPv4s))
			{
				n = szIPv4s.Length;
				m_szAdapters = "";
				for(i=0; i<n; i++){
					// Only addresses containing a dot become adapter nodes, which keeps IPv6
					// entries out of the tree and out of m_szAdapters.
					if (szIPv4s[i].IndexOf(".") > 0) { // Show IPv4
						if (m_szAdapters.Length > 0)
							m_szAdapters += ";  ";
						m_szAdapters += szIPv4s[i];
						tnLan = new TreeNode(szIPv4s[i], (int)TreeIconIndex.LAN_NORMAL_IDX, (int)TreeIconIndex.LAN_SELECT_IDX);
						treeViewMain.Nodes[0].Nodes.Add(tnLan);
					}
				}
			}
			// "Others" is always added last; InsertRemoteNodeNew relies on it being the final
			// child and uses it for devices that match no adapter.
			tnLan = new TreeNode("Others");
			tnLan.ImageIndex = (int)TreeIconIndex.OTHER_NORMAL_IDX;
			tnLan.SelectedImageIndex = (int)TreeIconIndex.OTHER_SELECT_IDX;
			treeViewMain.Nodes[0].Nodes.Add(tnLan);

			treeViewMain.EndUpdate();
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Removes only the device nodes under each adapter and Others, keeping the adapter nodes
		/// themselves, then expands the LAN root.
		/// </summary>
		private void ClearNodes()
		{
			int i, iNodeCount;
			TreeNode tnLan = treeViewMain.Nodes[0];

			iNodeCount = tnLan.Nodes.Count;
			for (i=0; i<iNodeCount; i++) {
				TreeNode tnSub = tnLan.Nodes[i];
				tnSub.Nodes.Clear();
			}
			tnLan.Expand();
		}

		//Insert a remote device node to the proper network
		private void InsertRemoteNode(int i_iIndex, AdamInformation adamObject)
		{
			string szIP;
			byte[] bIP;
			TreeNode tnLan, tnSub, tnDevice;
			int i, iNodes;
			byte[] bNetwork;

			bIP = adamObject.IP;
			szIP = string.Format("{0}.{1}.{2}.{3}", bIP[0], bIP[1], bIP[2], bIP[3]);
	
			//Insert device node into the Tree View
			tnLan = treeViewMain.Nodes[0];
			iNodes = tnLan.Nodes.Count;
			for(i=0; i<iNodes-1; i++){
				bNetwork = IPAddress.Parse(tnLan.Nodes[i].Text).GetAddressBytes();
				if ((bIP[0] == bNetwork[0]) && (bIP[1] == bNetwork[1])) {
					break;
				}
			}
			tnSub = tnLan.Nodes[i];
			tnDevice = new TreeNode(szIP + @"-[" + adamObject.DeviceName + "]");
			tnDevice.ImageIndex = (int)TreeIconIndex.DEVICE_NORMAL_IDX;
			tnDevice.SelectedImageIndex = (int)TreeIconIndex.DEVICE_SELECT_IDX;
			tnDevice.Tag = i_iIndex;
			tnSub.Nodes.Add(tnDevice);
			tnSub.Expand();
		}

		//Insert all remote device nodes to the proper network
		private void InsertRemoteNodeNew()
		{
			string szIP;
			int i, j;
			// Per-bucket device counts and fill positions, one slot per adapter node plus one for
			// Others.
			int[] iNodes = new int[treeViewMain.Nodes[0].Nodes.Count];
			int[] iIndex = new int[treeViewMain.Nodes[0].Nodes.Count];
			byte[] bIP;
			// One row per adapter node (Others excluded): four address bytes plus a class code in
			// column 4 that sets how many leading octets must match.
			byte[,] bNetwork = new byte[treeViewMain.Nodes[0].Nodes.Count-1,5] ;
			AdamInformation adamObject;
			TreeNode[][] arrTreeNodes = new TreeNode[treeViewMain.Nodes[0].Nodes.Count][];

			//Initialize
			for(i=0; i<treeViewMain.Nodes[0].Nodes.Count-1; i++){
				bIP = IPAddress.Parse(treeViewMain.Nodes[0].Nodes[i].Text).GetAddressBytes();
				if (bIP.Length == 4) {
					bNetwork[i,0] = bIP[0];
					bNetwork[i,1] = bIP[1];
					bNetwork[i,2] = bIP[2];
					bNetwork[i,3] = bIP[3];
					if (bIP[0]<127) {
						bNetwork[i,4] = 0;
					} else if (bIP[0]<192) {
						bNetwork[i,4] = 1;
					} else {
						bNetwork[i,4] = 2;
					}
				}
			}

			//Classification
			for(i=0; i<m_lstRemoteDevice.Count; i++){
				adamObject = (AdamInformation)m_lstRemoteDevice[i];
				// Scans adapters in tree order and takes the first match; when nothing matches, j
				// ends at Count-1, the Others bucket.
				for(j=0; j<treeViewMain.Nodes[0].Nodes.Count-1; j++){
					if ((bNetwork[j,4] == 0) && (bNetwork[j,0] == adamObject.IP[0])) {
						break;
					}
					if ((bNetwork[j,4] == 1) && (bNetwork[j,0] == adamObject.IP[0]) && (bNetwork[j,1] == adamObject.IP[1])) {
						break;
					}
					if ((bNetwork[j,4] == 2) && (bNetwork[j,0] == adamObject.IP[0]) && (bNetwork[j,1] == adamObject.IP[1]) && (bNetwork[j,2] == adamObject.IP[2])) {
						break;
					}
				}
				// The chosen bucket index is kept in the device's HostIdleTime field so the second
				// pass can place the node without matching again.
				adamObject.HostIdleTime = j;
				iNodes[j]++;
			}

			// Arrays are sized exactly from the counts, so the fill loop below never overruns a
			// bucket.
			for(j=0; j<treeViewMain.Nodes[0].Nodes.Count; j++){
				arrTreeNodes[j] = new TreeNode[iNodes[j]];
				iIndex[j] = 0;
			}

			for(i=0; i<m_lstRemoteDevice.Count; i++){
				adamObject = (AdamInformation)m_lstRemoteDevice[i];
				szIP = string.Format("{0}.{1}.{2}.{3}", adamObject.IP[0], adamObject.IP[1], adamObject.IP[2], adamObject.IP[3]);
				arrTreeNodes[adamObject.HostIdleTime][iIndex[adamObject.HostIdleTime]] = new TreeNode(szIP + @"-[" + adamObject.DeviceName + "]", (int)TreeIconIndex.DEVICE_NORMAL_IDX, (int)TreeIconIndex.DEVICE_SELECT_IDX);
				// Tag holds the index into m_lstRemoteDevice, which AfterSelect, reconnect and
				// network-setting handlers use to get the device back.
				arrTreeNodes[adamObject.HostIdleTime][iIndex[adamObject.HostIdleTime]].Tag = i;
				iIndex[adamObject.HostIdleTime]++;
			}

			//Insert remote device nodes into the Tree View
			Cursor.Current = Cursors.WaitCursor;
			// All nodes are added with one AddRange per bucket inside BeginUpdate/EndUpdate, so
			// the tree redraws once instead of once per device.
			treeViewMain.BeginUpdate();
			for(j=0; j<treeViewMain.Nodes[0].Nodes.Count; j++){
				treeViewMain.Nodes[0].Nodes[j].Nodes.AddRange(arrTreeNodes[j]);
				treeViewMain.Nodes[0].Nodes[j].Expand();
			}
			treeViewMain.EndUpdate();
			Cursor.Current = Cursors.Default;
		}

		// UDP search for remote devices by the search dialog
		private void UDPSearch(bool bLan)
		{
			Cursor.Current = Cursors.WaitCursor;
			treeViewMain.BeginUpdate();
			// Old device nodes are removed before the search, because the dialog refills
			// m_lstRemoteDevice from index 0.
			ClearNodes();
			treeViewMain.EndUpdate();
			Cursor.Current = Cursors.Default;

			m_lstRemoteDevice.Clear();	// Clear the list 
			DialogFormSearch dlgSearch;
			// An empty agent string searches the local networks directly; otherwise the search
			// goes through the configured remote agent.
			if (bLan)
				dlgSearch = new DialogFormSearch(ref m_lstRemoteDevice, m_iTimeout[0], "");
			else
				dlgSearch = new DialogFormSearch(ref m_lstRemoteDevice, m_iTimeout[0], m_szAgent[0]);
			// Ports are passed after construction, before ShowDialog starts the search.
			dlgSearch.SearchPort = m_iSearchPort;
			dlgSearch.AgentPort = m_iAgentPort;
			dlgSearch.ShowDialog();
			dlgSearch.Dispose();
			dlgSearch = null;

			//Insert device nodes into the Tree View
			InsertRemoteNodeNew();
			Focus();
		}

		private void NewFavorites()
		{
			// Continues on Yes (saved) or No (discard or unchanged); Cancel keeps the current
			// favourites untouched.
			DialogResult dlgResult = ConfirmSaveFavorites();	//Ask if favorites changed
			if (dlgResult == DialogResult.Yes || dlgResult == DialogResult.No) {
				LastFavorites = "NewFavorites.xml";
				RefreshDataChange(false);
				if(m_dataSetFavorites != null){
					m_dataSetFavorites.Dispose();
					m_dataSetFavorites = null;
				}
				RefreshFavorites();
			}
		}

		private void OpenFavorites()
		{
			// The file is chosen first, then the user is asked about unsaved changes; cancelling
			// either step leaves the current set as it is.
			if (openFileDialogMain.ShowDialog() == DialogResult.OK) {
				DialogResult dlgResult = ConfirmSaveFavorites();	//Ask if favorites changed
				if (dlgResult == DialogResult.Yes || dlgResult == DialogResult.No) {
					LoadDataset(openFileDialogMain.FileName);
					RefreshFavorites();
				}
			}
		}

		private void SaveFavorites()
		{
			// Offers the last file name as the default; the dirty flag clears only when the dialog
			// is confirmed and SaveDataset has written the file.
			saveFileDialogMain.FileName = LastFavorites;
			if (saveFileDialogMain.ShowDialog() == DialogResult.OK) {
				SaveDataset(saveFileDialogMain.FileName);
			}
		}

		private void ShowSingleDevice(string szTitle, string szIP, string szPassword, int iTimeout)
		{
			#region Registration
			// Without a valid key, remote sessions can only start within five minutes of
			// m_dtStart; after that the call returns without opening a form.
			if (m_bWithKey == false) {
				TimeSpan tsTimeRun = DateTime.Now - m_dtStart;
				if (tsTimeRun.TotalMinutes > 5) {
					MessageBox.Show("The registration key was not found and five minutes trial time is up! Remote function disabled!", @"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}
			}
			#endregion
			m_frmSingle = new FormRemoteCtl(toolStripStatusLabel1, szTitle, szIP, szPassword, iTimeout, m_iControlPort, m_iFtpPort, menuItemEnableRecorder.Checked,
				Registration, menuItemSendMouseMove.Checked, menuItemDrawHighQuality.Checked);
			// With "Maximize Window" on, the session runs as a modal dialog and is disposed when
			// it closes, so m_frmSingle is null again afterwards; otherwise it stays an MDI child
			// until ReleaseAllFormResource.
			if (menuItemMaximizeWin.Checked) {
				m_frmSingle.ControlBox = true;
				m_frmSingle.ShowDialog();
				m_frmSingle.Dispose();
				m_frmSingle = null;
			} else {
				m_frmSingle.MdiParent = this;
				m_frmSingle.Show();
			}
		}

		private void ShowFavoritesPicture()
		{
			m_frmFavorites = new FormFavorites(m_szPicture);
			m_frmFavorites.MdiParent = this;
			m_frmFavorites.Show();
		}

		private void ShowFavoritesGroup(string szGroupName)
		{
			// The group form gets the live DataSet, the trial start and the registration string,
			// so it applies the same trial rule and sees the current favourites.
			m_frmFavoritesGroup = new FormFavoritesGroup(m_dataSetFavorites, szGroupName, m_dtStart, m_iTimeout[0], m_szRegistration);
			m_frmFavoritesGroup.ControlPort = m_iControlPort;
			m_frmFavoritesGroup.FtpPort = m_iFtpPort;
			m_frmFavoritesGroup.SearchPort = m_iSearchPort;
			m_frmFavoritesGroup.AgentPort = m_iAgentPort;
			m_frmFavoritesGroup.MdiParent = this;
			m_frmFavoritesGroup.Show();
		}


		private void LoadDataset(string szFileName)
		{
			try {
				if(m_dataSetFavorites != null){
					m_dataSetFavorites.Dispose();
					m_dataSetFavorites = null;
				}
				// The file is read into a temporary set; m_dataSetFavorites is assigned only after
				// the DataSetName check passes.
				DataSet dataSetTmp = new DataSet();
				dataSetTmp.ReadXml(szFileName, XmlReadMode.InferSchema);

				// The name comes from the XML root element, so files not written by SaveDataset
				// are rejected here.
				if (dataSetTmp.DataSetName == DATASET_NAME) {
					LastFavorites = szFileName;
					RefreshDataChange(false);
					// The copy gets the decrypted values while dataSetTmp keeps the encrypted
					// originals for reading; tables and rows keep the same order in both.
					m_dataSetFavorites = dataSetTmp.Copy();

					for(int tableIndex=0;tableIndex<m_dataSetFavorites.Tables.Count;tableIndex++){
						// A table whose only row has an empty Name is the placeholder SaveDataset
						// writes for an empty group; removing it restores the empty table.
						if(m_dataSetFavorites.Tables[tableIndex].Rows.Count == 1 && m_dataSetFavorites.Tables[tableIndex].Rows[0]["Name"].ToString().Length == 0){
							m_dataSetFavorites.Tables[tableIndex].Rows.RemoveAt(0);
							// An older file's empty group gets the Mac and WolPwd columns too.
							if (!m_dataSetFavorites.Tables[tableIndex].Columns.Contains("Mac")) {
								m_dataSetFavorites.Tables[tableIndex].Columns.Add("Mac");
								m_dataSetFavorites.Tables[tableIndex].Columns.Add("WolPwd");
							}
						}else{
							bool bHasMac;
							// Files without the Mac column get Mac and WolPwd columns, filled with
							// "000000000000" and "" for each row below.
							if (m_dataSetFavorites.Tables[tableIndex].Columns.Contains("Mac")) {
								bHasMac = true;
							} else {
								bHasMac = false;
								m_dataSetFavorites.Tables[tableIndex].Columns.Add("Mac");
								m_dataSetFavorites.Tables[tableIndex].Columns.Add("WolPwd");
							}
							for(int rowIndex=0;rowIndex<dataSetTmp.Tables[tableIndex].Rows.Count;rowIndex++){
								string szEnPWD = dataSetTmp.Tables[tableIndex].Rows[rowIndex]["Pwd"].ToString();
								if (szEnPWD.Length > 0) {
									try {
										// Pwd is Base64 text of encrypted ASCII bytes; any decode
										// or decrypt error leaves that one password empty instead
										// of failing the whole load.
										byte[] decryptedBytes = Crypto.Decrypt(m_basePhrase, Convert.FromBase64String(szEnPWD));
										m_dataSetFavorites.Tables[tableIndex].Rows[rowIndex]["Pwd"] = System.Text.Encoding.ASCII.GetString(decryptedBytes);
									}catch{
										m_dataSetFavorites.Tables[tableIndex].Rows[rowIndex]["Pwd"] = "";
									}
								} 
								if (!bHasMac) {
									m_dataSetFavorites.Tables[tableIndex].Rows[rowIndex]["Mac"] = "000000000000";
									m_dataSetFavorites.Tables[tableIndex].Rows[rowIndex]["WolPwd"] = "";
								}
							}
						}
					}
				} else {
					// Goes to the catch below, which leaves no favourites loaded and shows this
					// message.
					throw new Exception("It is not correct DiagAnywhere data file!");
				}
			} catch(Exception e) {
				// Any failure, including a bad row inside the loop, discards the partly built set,
				// so callers see either a complete set or null.
				if(m_dataSetFavorites != null){
					m_dataSetFavorites.Dispose();
					m_dataSetFavorites = null;
				}
				MessageBox.Show(e.Message,@"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void SaveDataset(string szFileName)
		{
			try {
				if (m_dataSetFavorites != null) {
					// Work is done on a copy so the in-memory set keeps plain passwords after
					// saving.
					DataSet dataSetTmp = m_dataSetFavorites.Copy();
					dataSetTmp.DataSetName = DATASET_NAME;

					for(int tableIndex=0;tableIndex<dataSetTmp.Tables.Count;tableIndex++){
						// Writing without a schema leaves no element for a table with no rows, so
						// an empty group gets one blank row to survive the round trip; LoadDataset
						// removes it again.
						if(dataSetTmp.Tables[tableIndex].Rows.Count == 0){
							DataRow newRow = dataSetTmp.Tables[tableIndex].NewRow();
							newRow["Name"] = "";
							newRow["IP"] = "";
							newRow["Pwd"] = "";
							newRow["Tout"] = "";
							newRow["Mac"] = "";
							newRow["WolPwd"] = "";
							dataSetTmp.Tables[tableIndex].Rows.Add(newRow);
						}else{
							for(int rowIndex=0;rowIndex<dataSetTmp.Tables[tableIndex].Rows.Count;rowIndex++){
								string szDePWD = dataSetTmp.Tables[tableIndex].Rows[rowIndex]["Pwd"].ToString();
								if (szDePWD.Length > 0) { // If key exists
									try {
										// Passwords are encrypted as ASCII bytes and stored as
										// Base64; if encryption fails the saved password is empty.
										byte[] encryptedBytes = Crypto.Encrypt(m_basePhrase, System.Text.Encoding.ASCII.GetBytes(szDePWD));
										dataSetTmp.Tables[tableIndex].Rows[rowIndex]["Pwd"] = Convert.ToBase64String(encryptedBytes);
									}catch{
										dataSetTmp.Tables[tableIndex].Rows[rowIndex]["Pwd"] = "";
									}
								} 
							}
						}
					}


					// Only after a successful write do the remembered file name and the clean
					// state change; an error shows a message and keeps the dirty flag.
					dataSetTmp.WriteXml(szFileName, XmlWriteMode.IgnoreSchema);
					LastFavorites = szFileName;
					RefreshDataChange(false);
				}
			} catch(Exception e) {
				MessageBox.Show(e.Message, @"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private DialogResult ConfirmSaveFavorites()
		{
			DialogResult dlgResult;
			// Unchanged favourites count as No, so callers go on without asking.
			if (m_bDataChanged) {
				dlgResult = MessageBox.Show("The Favorite has been changed. Save the changes?", @"DiagAnywhere", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			} else {
				dlgResult = DialogResult.No;
			}
			if (dlgResult == DialogResult.Yes) {
				saveFileDialogMain.FileName = LastFavorites;
				if (saveFileDialogMain.ShowDialog() == DialogResult.OK) {
					SaveDataset(saveFileDialogMain.FileName);
					// A failed write keeps the dirty flag; it becomes Cancel, so the caller's
					// action stops instead of discarding the changes.
					if (m_bDataChanged && m_dataSetFavorites != null)
						dlgResult = DialogResult.Cancel;
				} else {
					// Cancelling the save dialog becomes Cancel, so the caller's action stops
					// instead of discarding the changes.
					dlgResult = DialogResult.Cancel;
				}
			}
			return dlgResult;
		}
	
	 	//Insert nodes into the Favorites
		private void RefreshFavorites()
		{
			// Selecting the Favorites root first runs AfterSelect, which closes any group form
			// still bound to the old DataSet.
			treeViewMain.SelectedNode = treeViewMain.Nodes[1];
			if(m_dataSetFavorites != null){
				treeViewMain.BeginUpdate();
				treeViewMain.Nodes[1].Nodes.Clear();

				try{
					for(int tableIndex = 0; tableIndex < m_dataSetFavorites.Tables.Count; tableIndex++){
						//Insert a group of favorites nodes into the Tree View
						TreeNode tnFavorite = new TreeNode(m_dataSetFavorites.Tables[tableIndex].TableName, (int)TreeIconIndex.GROUP_NORMAL_IDX, (int)TreeIconIndex.GROUP_SELECT_IDX);
						// Group node Tag is the table index; device node Tag is the row index, and
						// AfterSelect finds the row by the parent's text (the table name) plus
						// that Tag.
						tnFavorite.Tag = tableIndex;
						treeViewMain.Nodes[1].Nodes.Add(tnFavorite);
						for(int rowIndex = 0, rowCount = m_dataSetFavorites.Tables[tableIndex].Rows.Count; rowIndex < rowCount; rowIndex++){
							//Insert device nodes into the Tree View
							string szItem = m_dataSetFavorites.Tables[tableIndex].Rows[rowIndex]["IP"]+ @"-[" + m_dataSetFavorites.Tables[tableIndex].Rows[rowIndex]["Name"] +"]";
							TreeNode tnDevice = new TreeNode( szItem, (int)TreeIconIndex.DEVICE_NORMAL_IDX, (int)TreeIconIndex.DEVICE_SELECT_IDX);
							tnDevice.Tag = rowIndex;
							treeViewMain.Nodes[1].Nodes[tableIndex].Nodes.Add(tnDevice);
						}
					}

					treeViewMain.Nodes[1].Expand();
				}catch(Exception e){
					// If building the nodes fails, the whole set is dropped and the branch cleared
					// so tree and data stay consistent.
					m_dataSetFavorites.Dispose();
					m_dataSetFavorites = null;
					treeViewMain.Nodes[1].Nodes.Clear();
					MessageBox.Show(e.Message, @"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				
				treeViewMain.EndUpdate();
			}else{//No Favorites
				treeViewMain.BeginUpdate();
				treeViewMain.Nodes[1].Nodes.Clear();				//Clear nodes on the Tree view
				treeViewMain.EndUpdate();
			}
		}

		private void OrganizeFavorite()
		{
			// The organizer works from the current search results and the current favourites,
			// which may be null.
			FormOrganize frmOrganize = new FormOrganize(m_lstRemoteDevice, m_dataSetFavorites);

			DialogResult dlgResult = frmOrganize.ShowDialog();
			if (dlgResult == DialogResult.OK) {
				// On OK a copy is taken and marked dirty; on Cancel nothing changes.
				m_dataSetFavorites = frmOrganize.DataSetFavorites.Copy();
				RefreshDataChange(true);
				RefreshFavorites();
			}
			frmOrganize.Dispose();
			frmOrganize = null;
		}


		//Show the Favorites changing on the title bar
		private void RefreshDataChange(bool bChanged)
		{
			m_bDataChanged = bChanged;
			if (m_bDataChanged) {
				// The title shows only the file name; an asterisk after it marks unsaved changes.
				this.Text = "'" + System.IO.Path.GetFileName(LastFavorites) + " *' - " + MAIN_TITLE;
			} else {
				this.Text = "'" + System.IO.Path.GetFileName(LastFavorites) + "' - " + MAIN_TITLE;
			}
			menuItemSaveFavorites.Enabled = bChanged;
			toolStripButtonSave.Enabled = bChanged;
		}

		#region MenuItem


		#region Form
		private void FormMain_Load(object sender, System.EventArgs e)
		{
			// Registry values must load first: they set the menu checks, the ports, m_bWithKey and
			// the file that may be reopened below.
			LoadRegistry();

			if (LoadLastFavorites != 0) {
				// The default name means no saved file; a missing file is skipped silently.
				if (LastFavorites != "NewFavorites.xml") {
					if (System.IO.File.Exists(LastFavorites)) {
						LoadDataset(LastFavorites);
						RefreshFavorites();
					}
				}
			}

			ShowFavoritesPicture();
			RefreshLan();
			RefreshDataChange(false);

			#region Registration
			if (m_bWithKey == false) {
				DialogFormRegister dlgRegister = new DialogFormRegister();
				if (dlgRegister.ShowDialog() == DialogResult.OK) {
					Registration = dlgRegister.Registration;
					m_bWithKey = true;
					menuItemRegister.Enabled = false;
				}
				dlgRegister.Dispose();
				dlgRegister = null;
			}
			// The trial clock starts after the registration prompt closes, so time spent in that
			// dialog is not counted.
			m_dtStart = DateTime.Now;
			if (m_bWithKey == false) {
				MessageBox.Show("The registration key was not found! Remote function can only run for five minutes!", @"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			#endregion
		}

		private void FormMain_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Closing continues only if the save prompt was not cancelled and the user confirms
			// the exit; otherwise e.Cancel keeps the window open.
			DialogResult dlgResult = ConfirmSaveFavorites();
			if (dlgResult == DialogResult.Yes || dlgResult == DialogResult.No) { // Yes: Save the data
				if (MessageBox.Show("Are you sure to exit?", @"DiagAnywhere", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
					ReleaseAllFormResource();
					if (m_frmFavorites != null) {
						m_frmFavorites.Close();
						m_frmFavorites = null;
					}
				} else {
					e.Cancel = true;
				}
			} else {
				e.Cancel = true;
			}
		}
		#endregion

		#region Task Bar

		private void menuItemNewFavorites_Click(object sender, System.EventArgs e)
		{
			NewFavorites();
		}

		private void menuItemOpenFavorites_Click(object sender, System.EventArgs e)
		{
			OpenFavorites();
		}

		private void menuItemSaveFavorites_Click(object sender, System.EventArgs e)
		{
			SaveFavorites();
		}

		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void menuItemSearchLan_Click(object sender, System.EventArgs e)
		{
			UDPSearch(true);
		}

		private void menuItemRefreshLan_Click(object sender, System.EventArgs e)
		{
			RefreshLan();
			// RefreshLan rebuilds the adapter list; AfterRefreshLan then reopens the TCP/IP form
			// so it shows the new adapter string.
			AfterRefreshLan();
		}

		private void menuItemCtxSearchRemote_Click(object sender, System.EventArgs e)
		{
			UDPSearch(false);
		}

		private void menuItemOrganize_Click(object sender, System.EventArgs e)
		{
			OrganizeFavorite();
		}

		private void menuItemLoadLast_Click(object sender, System.EventArgs e)
		{
			// Each Setup toggle flips its check mark and stores 1 or 0 through the matching
			// property, which writes the registry at once.
			menuItemLoadLast.Checked = !menuItemLoadLast.Checked;
			if (menuItemLoadLast.Checked) {
				LoadLastFavorites = 1;
			} else {
				LoadLastFavorites = 0;
			}
		}

		private void menuItemMaximizeWin_Click(object sender, System.EventArgs e)
		{
			menuItemMaximizeWin.Checked = !menuItemMaximizeWin.Checked;
			if (menuItemMaximizeWin.Checked) {
				MaxWindow = 1;
			} else {
				MaxWindow = 0;
			}
		}

		private void menuItemEnableRecorder_Click(object sender, System.EventArgs e)
		{
			menuItemEnableRecorder.Checked = !menuItemEnableRecorder.Checked;
			if (menuItemEnableRecorder.Checked) {
				EnableRecorder = 1;
			} else {
				EnableRecorder = 0;
			}
		}

		private void menuItemSendMouseMove_Click(object sender, System.EventArgs e)
		{
			menuItemSendMouseMove.Checked = !menuItemSendMouseMove.Checked;
			if (menuItemSendMouseMove.Checked) {
				SendMouseMove = 1;
			} else {
				SendMouseMove = 0;
			}
		}

		private void menuItemDrawHighQuality_Click(object sender, System.EventArgs e)
		{
			menuItemDrawHighQuality.Checked = !menuItemDrawHighQuality.Checked;
			if (menuItemDrawHighQuality.Checked) {
				DrawHighQuality = 1;
			} else {
				DrawHighQuality = 0;
			}
		}

		private void menuItemAbout_Click(object sender, System.EventArgs e)
		{
			DialogFormAbout dlgAbout = new DialogFormAbout();
			dlgAbout.ShowDialog();
			dlgAbout.Dispose();
			dlgAbout = null;
		}

		private void menuItemRegister_Click(object sender, System.EventArgs e)
		{
			DialogFormRegister dlgRegister = new DialogFormRegister();
			if (dlgRegister.ShowDialog() == DialogResult.OK) {
				Registration = dlgRegister.Registration;
				m_bWithKey = true;
				menuItemRegister.Enabled = false;
				treeViewMain.SelectedNode = treeViewMain.Nodes[1];
			}
			dlgRegister.Dispose();
			dlgRegister = null;
		}

		private void menuItemCtxReconnect_Click(object sender, System.EventArgs e)
		{
			TreeNode tn = treeViewMain.SelectedNode;
			ReleaseAllFormResource();
			// A parent with image 1 or 3 marks a found device, whose Tag indexes
			// m_lstRemoteDevice; any other parent is a favourites group.
			if (tn.Parent.ImageIndex == (int)TreeIconIndex.LAN_NORMAL_IDX || tn.Parent.ImageIndex == (int)TreeIconIndex.OTHER_NORMAL_IDX) {
				int nDevIndex = Convert.ToInt32(tn.Tag);
				m_adamObject = (AdamInformation) m_lstRemoteDevice[nDevIndex];
				string szIP = string.Format("{0}.{1}.{2}.{3}", m_adamObject.IP[0], m_adamObject.IP[1],
					m_adamObject.IP[2], m_adamObject.IP[3]);
				string szTitle = m_adamObject.DeviceName;
				ShowSingleDevice(szTitle, szIP, m_adamObject.Password, m_iTimeout[0]);
			} else {
				int nDevIndex = Convert.ToInt32(tn.Tag);
				string szTableName = tn.Parent.Text;
				string szIP = m_dataSetFavorites.Tables[szTableName].Rows[nDevIndex]["IP"].ToString();
				string szTitle = m_dataSetFavorites.Tables[szTableName].Rows[nDevIndex]["Name"].ToString();
				string szPassword = m_dataSetFavorites.Tables[szTableName].Rows[nDevIndex]["Pwd"].ToString();
				// Favourites use the row's own timeout, stored as text in Tout; found devices use
				// the scan timeout.
				int nTimeout = Convert.ToInt32(m_dataSetFavorites.Tables[szTableName].Rows[nDevIndex]["Tout"].ToString());
				ShowSingleDevice(szTitle, szIP, szPassword, nTimeout);
			}
		}

		private void menuItemCtxReconNewPwd_Click(object sender, System.EventArgs e)
		{
			TreeNode tn = treeViewMain.SelectedNode;
			ReleaseAllFormResource();
			if (tn.Parent.ImageIndex == (int)TreeIconIndex.LAN_NORMAL_IDX || tn.Parent.ImageIndex == (int)TreeIconIndex.OTHER_NORMAL_IDX) {
				int nDevIndex = Convert.ToInt32(tn.Tag);
				m_adamObject = (AdamInformation) m_lstRemoteDevice[nDevIndex];
				string szIP = string.Format("{0}.{1}.{2}.{3}", m_adamObject.IP[0], m_adamObject.IP[1],
					m_adamObject.IP[2], m_adamObject.IP[3]);
				string szTitle = m_adamObject.DeviceName;
				// Clearing the stored password makes the new session start without the remembered
				// one.
				m_adamObject.Password = null;
				ShowSingleDevice(szTitle, szIP, m_adamObject.Password, m_iTimeout[0]);
			}
		}
		#endregion

		#region Help
		private void menuItemContents_Click(object sender, System.EventArgs e)
		{
			try {
				// The help file opens through the shell's file association; a missing file does
				// nothing, and a failed launch shows the message.
				if (System.IO.File.Exists(m_szHelp)) {
					System.Diagnostics.Process.Start(m_szHelp);
				}
			} catch { MessageBox.Show("Cannot open help file! Please install Adobe Reader first!"); }
		}
		
		private void menuItemUpToDate_Click(object sender, System.EventArgs e)
		{
			string szURL = "http://support.vendor.example/Support/DownloadSearchByProduct2.aspx?keyword=DiagAnywhere";
			System.Diagnostics.Process.Start(szURL);
		}
		#endregion

		#endregion

		private void AfterRefreshLan()
		{
			if (treeViewMain.SelectedNode != null) {
				// Only the LAN root and adapter or Others nodes get a TCP/IP form; the flag is
				// true only for the LAN root.
				if (treeViewMain.SelectedNode.ImageIndex == (int)TreeIconIndex.DEVLAN_NORMAL_IDX) {
					ReleaseAllFormResource();
					m_frmTCPIP = new FormTCPIP(m_szAdapters, ref m_iTimeout, ref m_szAgent, true);
					m_frmTCPIP.MdiParent = this;
					m_frmTCPIP.Show();
				} else if (treeViewMain.SelectedNode.ImageIndex == (int)TreeIconIndex.LAN_NORMAL_IDX || treeViewMain.SelectedNode.ImageIndex == (int)TreeIconIndex.OTHER_NORMAL_IDX) {
					ReleaseAllFormResource();
					m_frmTCPIP = new FormTCPIP(m_szAdapters, ref m_iTimeout, ref m_szAgent, false);
					m_frmTCPIP.MdiParent = this;
					m_frmTCPIP.Show();
				}
			}
		}

		private void treeViewMain_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			ReleaseAllFormResource();
			menuItemCtxNetworkSetting.Enabled = false;
			// Dispatches on the node kind given by ImageIndex. Any earlier child form is closed
			// first, and Network Setting is re-enabled only for found devices.
			if (e.Node.ImageIndex == (int)TreeIconIndex.DEVLAN_NORMAL_IDX) {
				m_frmTCPIP = new FormTCPIP(m_szAdapters, ref m_iTimeout, ref m_szAgent, true);
				m_frmTCPIP.MdiParent = this;
				m_frmTCPIP.Show();
			} else if (e.Node.ImageIndex == (int)TreeIconIndex.LAN_NORMAL_IDX || e.Node.ImageIndex == (int)TreeIconIndex.OTHER_NORMAL_IDX) {
				m_frmTCPIP = new FormTCPIP(m_szAdapters, ref m_iTimeout, ref m_szAgent, false);
				m_frmTCPIP.MdiParent = this;
				m_frmTCPIP.Show();
			} else if (e.Node.ImageIndex == (int)TreeIconIndex.DEVICE_NORMAL_IDX) {
				// Found devices use the list entry and the scan timeout; favourite devices are
				// read from their group table by row index.
				if (e.Node.Parent.ImageIndex == (int)TreeIconIndex.LAN_NORMAL_IDX || e.Node.Parent.ImageIndex == (int)TreeIconIndex.OTHER_NORMAL_IDX) {
					int nDevIndex = Convert.ToInt32(e.Node.Tag);
					m_adamObject = (AdamInformation) m_lstRemoteDevice[nDevIndex];
					string szIP = string.Format("{0}.{1}.{2}.{3}", m_adamObject.IP[0], m_adamObject.IP[1],
						m_adamObject.IP[2], m_adamObject.IP[3]);
					string szTitle = m_adamObject.DeviceName;
					ShowSingleDevice(szTitle, szIP, m_adamObject.Password, m_iTimeout[0]);
					menuItemCtxNetworkSetting.Enabled = true;
				} else {
					int nDevIndex = Convert.ToInt32(e.Node.Tag);
					string szTableName = e.Node.Parent.Text;
					string szIP = m_dataSetFavorites.Tables[szTableName].Rows[nDevIndex]["IP"].ToString();
					string szTitle = m_dataSetFavorites.Tables[szTableName].Rows[nDevIndex]["Name"].ToString();
					string szPassword = m_dataSetFavorites.Tables[szTableName].Rows[nDevIndex]["Pwd"].ToString();
					int nTimeout = Convert.ToInt32(m_dataSetFavorites.Tables[szTableName].Rows[nDevIndex]["Tout"].ToString());
					ShowSingleDevice(szTitle, szIP, szPassword, nTimeout);
				}
			} else if (e.Node.ImageIndex == (int)TreeIconIndex.FAVOR_NORMAL_IDX) { //Favorites root, No action.
				;
			} else if (e.Node.ImageIndex == (int)TreeIconIndex.GROUP_NORMAL_IDX) { //Favorites group: Show all devices for the selected group.
				ShowFavoritesGroup(e.Node.Text);
			}
		}

		private void treeViewMain_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right) {
				TreeNode tn = treeViewMain.GetNodeAt(e.X, e.Y);
				// A right click does not change the TreeView selection, so a menu appears only
				// when the clicked node is already selected.
				if (tn != null && tn.Equals(treeViewMain.SelectedNode)) {
					if (tn.ImageIndex == (int)TreeIconIndex.DEVLAN_NORMAL_IDX || tn.ImageIndex == (int)TreeIconIndex.LAN_NORMAL_IDX || tn.ImageIndex == (int)TreeIconIndex.OTHER_NORMAL_IDX) { // LAN and Refresh LAN
						contextMenuStripLan.Show(treeViewMain, e.Location);
					} else if (tn.ImageIndex == (int)TreeIconIndex.FAVOR_NORMAL_IDX || tn.ImageIndex == (int)TreeIconIndex.GROUP_NORMAL_IDX) {
						contextMenuStripFavorites.Show(treeViewMain, e.Location);
					} else if (tn.ImageIndex == (int)TreeIconIndex.DEVICE_NORMAL_IDX) {
						// The device menu is shown only when no remote session is open or the open
						// one has lost its connection.
						if ((m_frmSingle == null) || 
							(m_frmSingle != null && !m_frmSingle.ConnectionAlive)) {
							// Reconnect by new password is offered only for devices under an
							// adapter node, not under Others or a favourites group.
							if (tn.Parent.ImageIndex == (int)TreeIconIndex.LAN_NORMAL_IDX) {
								menuItemCtxReconNewPwd.Enabled = true;
							} else {
								menuItemCtxReconNewPwd.Enabled = false;
							}
							contextMenuStripDevice.Show(treeViewMain, e.Location);
						}
					}
				}
			}
		}

		private void contextMenuStripLan_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Remote-agent search is enabled only when an agent address is set.
			menuItemCtxSearchRemote.Enabled = (m_szAgent[0].Length != 0);
		}

		private void menuItemSnapshot_Click(object sender, System.EventArgs e)
		{
			// Snapshot and file transfer act on the open session and need a live connection.
			if (m_frmSingle != null && m_frmSingle.ConnectionAlive) {
				m_frmSingle.CaptureSnapshot();
			} else {
				MessageBox.Show("No remote device is connected!", @"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void menuItemFileTransfer_Click(object sender, System.EventArgs e)
		{
			if (m_frmSingle != null && m_frmSingle.ConnectionAlive) {
				m_frmSingle.RunFileTransfer();
			} else {
				MessageBox.Show("No remote device is connected!", @"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void menuItemCtxNetworkSetting_Click(object sender, System.EventArgs e)
		{
			TreeNode tn = treeViewMain.SelectedNode;
			if (tn.Parent.ImageIndex == (int)TreeIconIndex.LAN_NORMAL_IDX || tn.Parent.ImageIndex == (int)TreeIconIndex.OTHER_NORMAL_IDX) {
				int nDevIndex = Convert.ToInt32(tn.Tag);
				m_adamObject = (AdamInformation) m_lstRemoteDevice[nDevIndex];
				// Network setting needs HardwareType 2 or higher; lower values only get the
				// message below.
				if (m_adamObject.HardwareType >= 2) {
					DialogFormNetwork dialogFormNetwork;
					DialogFormSearch dialogFormSearch;
					byte[] bIP = new byte[4];
					byte[] bMask = new byte[4];
					byte[] bGateway = new byte[4];
					int iResult = 0;
					int iDhcp = 0;
					
					// Mode 0 reads the device's current DHCP, IP, mask and gateway, addressed by
					// MAC; DhcpOK of 1 means the values were read.
					dialogFormSearch = new DialogFormSearch(0, m_iTimeout[0]);
					dialogFormSearch.SearchPort = m_iSearchPort;
					dialogFormSearch.AgentPort = m_iAgentPort;
					dialogFormSearch.Mac = m_adamObject.Mac;
					dialogFormSearch.ShowDialog();
					iResult = dialogFormSearch.DhcpOK;
					if (iResult == 1) {
						iDhcp = dialogFormSearch.DhcpEnable;
						bIP = dialogFormSearch.NetworkIP;
						bMask = dialogFormSearch.Subnet;
						bGateway = dialogFormSearch.Gateway;
					}
					dialogFormSearch.Dispose();
					dialogFormSearch = null;

					if (iResult == 1) {
						dialogFormNetwork = new DialogFormNetwork();
						dialogFormNetwork.DhcpEnable = iDhcp;
						dialogFormNetwork.NetworkIP = bIP;
						dialogFormNetwork.Subnet = bMask;
						dialogFormNetwork.Gateway = bGateway;
						DialogResult dlgResult;
						// The dialog reopens with the user's last entries until a change is
						// applied or the user cancels; mode 1 sends the entered settings.
						do {
							dlgResult = dialogFormNetwork.ShowDialog();
							if (dlgResult == DialogResult.OK) {
								dialogFormSearch = new DialogFormSearch(1, m_iTimeout[0]);
								dialogFormSearch.SearchPort = m_iSearchPort;
								dialogFormSearch.AgentPort = m_iAgentPort;
								dialogFormSearch.Mac = m_adamObject.Mac;
								dialogFormSearch.DhcpEnable = dialogFormNetwork.DhcpEnable;
								dialogFormSearch.NetworkIP = dialogFormNetwork.NetworkIP;
								dialogFormSearch.Subnet = dialogFormNetwork.Subnet;
								dialogFormSearch.Gateway = dialogFormNetwork.Gateway;
								dialogFormSearch.ShowDialog();
								// 1 means applied (the loop ends), 2 means the device reported an
								// IP conflict, and any other value is a failure; both of the last
								// two reopen the dialog.
								iResult = dialogFormSearch.DhcpOK;
								dialogFormSearch.Dispose();
								dialogFormSearch = null;

								if (iResult == 1) {
									MessageBox.Show("The remote device Network Setting has been changed! Please wait few seconds and search the network for the device again.", @"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
									break;
								} else if (iResult == 2) {
									MessageBox.Show("The remote device has detected a conflict for the IP you set! Please try to use other IP.", @"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
								} else {
									MessageBox.Show("Failed to set the remote device Network Setting!", @"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Hand);
								}
							}

						}while(dlgResult == DialogResult.OK);

						dialogFormNetwork.Dispose();
						dialogFormNetwork = null;
					} else {
						MessageBox.Show("Failed to get the remote device Network Setting!", @"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				} else {
					MessageBox.Show("The remote DiagAnywhere Server must be updated to V3.05.00 or later for Network Setting!", @"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}

		private void menuItemConfigPort_Click(object sender, System.EventArgs e)
		{
			DialogFormPort dialogFormPort = new DialogFormPort(m_iSearchPort, m_iControlPort, m_iFtpPort, m_iAgentPort);
			if (dialogFormPort.ShowDialog() == DialogResult.OK) {
				// The new ports take effect for dialogs and forms opened from now on; an already
				// open session keeps the ports it was given.
				m_iSearchPort = dialogFormPort.SearchPort;
				m_iControlPort = dialogFormPort.ControlPort;
				m_iFtpPort = dialogFormPort.FtpPort;
				m_iAgentPort = dialogFormPort.AgentPort;
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\Advantech\\DiagAnywhere Utility");
				key.SetValue("SearchPort", m_iSearchPort);
				key.SetValue("ControlPort", m_iControlPort);
				key.SetValue("FtpPort", m_iFtpPort);
				key.SetValue("AgentPort", m_iAgentPort);
				key.Close();
				MessageBox.Show("The communication port setting has been changed! The new ports are applied for communication.", @"DiagAnywhere", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			dialogFormPort.Dispose();
			dialogFormPort = null;
		}

		#region Windows Form Designer generated code

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}


		/// <summary>
		/// Sets up the two fixed root nodes with image indexes 0 and 5; the rest of the form tells
		/// node kinds apart by these image indexes, so the image list order must stay the same.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
			System.Windows.Forms.TreeNode treeNode39 = new System.Windows.Forms.TreeNode("Devices on LAN", 0, 0);
			System.Windows.Forms.TreeNode treeNode40 = new System.Windows.Forms.TreeNode("Favorites", 5, 5);
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemNewFavorites = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemOpenFavorites = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemSaveFavorites = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemExit = new System.Windows.Forms.ToolStripMenuItem();
			this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemSearchLan = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemRefreshLan = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemOrganize = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemConfigPort = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemRemoteDevice = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemSnapshot = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemFileTransfer = new System.Windows.Forms.ToolStripMenuItem();
			this.setupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemLoadLast = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemMaximizeWin = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemEnableRecorder = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemSendMouseMove = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemDrawHighQuality = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemContents = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemUpToDate = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemRegister = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.aboutAdvantechDiagAnywhereUtilityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripButtonNew = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonOpen = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonSave = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonSearch = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonOrganize = new System.Windows.Forms.ToolStripButton();
			this.treeViewMain = new System.Windows.Forms.TreeView();
			this.imageListTreeView = new System.Windows.Forms.ImageList(this.components);
			this.contextMenuStripLan = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuItemCtxSearchLan = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemCtxRefreshLan = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemCtxSearchRemote = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStripFavorites = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuItemCtxOrganize = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStripDevice = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuItemCtxReconnect = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemCtxReconNewPwd = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemCtxNetworkSetting = new System.Windows.Forms.ToolStripMenuItem();
			this.openFileDialogMain = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialogMain = new System.Windows.Forms.SaveFileDialog();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.menuStrip1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.contextMenuStripLan.SuspendLayout();
			this.contextMenuStripFavorites.SuspendLayout();
			this.contextMenuStripDevice.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.setupToolStripMenuItem,
            this.helpToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(680, 24);
			this.menuStrip1.TabIndex = 0;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemNewFavorites,
            this.menuItemOpenFavorites,
            this.menuItemSaveFavorites,
            this.toolStripSeparator1,
            this.menuItemExit});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(34, 20);
			this.fileToolStripMenuItem.Text = "&File";
			// 
			// menuItemNewFavorites
			// 
			this.menuItemNewFavorites.Image = ((System.Drawing.Image)(resources.GetObject("menuItemNewFavorites.Image")));
			this.menuItemNewFavorites.Name = "menuItemNewFavorites";
			this.menuItemNewFavorites.Size = new System.Drawing.Size(140, 22);
			this.menuItemNewFavorites.Text = "&New Favorites";
			this.menuItemNewFavorites.Click += new System.EventHandler(this.menuItemNewFavorites_Click);
			// 
			// menuItemOpenFavorites
			// 
			this.menuItemOpenFavorites.Image = ((System.Drawing.Image)(resources.GetObject("menuItemOpenFavorites.Image")));
			this.menuItemOpenFavorites.Name = "menuItemOpenFavorites";
			this.menuItemOpenFavorites.Size = new System.Drawing.Size(140, 22);
			this.menuItemOpenFavorites.Text = "&Open Favorites";
			this.menuItemOpenFavorites.Click += new System.EventHandler(this.menuItemOpenFavorites_Click);
			// 
			// menuItemSaveFavorites
			// 
			this.menuItemSaveFavorites.Image = ((System.Drawing.Image)(resources.GetObject("menuItemSaveFavorites.Image")));
			this.menuItemSaveFavorites.Name = "menuItemSaveFavorites";
			this.menuItemSaveFavorites.Size = new System.Drawing.Size(140, 22);
			this.menuItemSaveFavorites.Text = "&Save Favorites";
			this.menuItemSaveFavorites.Click += new System.EventHandler(this.menuItemSaveFavorites_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(137, 6);
			// 
			// menuItemExit
			// 
			this.menuItemExit.Name = "menuItemExit";
			this.menuItemExit.Size = new System.Drawing.Size(140, 22);
			this.menuItemExit.Text = "&Exit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// toolsToolStripMenuItem
			// 
			this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemSearchLan,
            this.menuItemRefreshLan,
            this.menuItemOrganize,
            this.menuItemConfigPort,
            this.toolStripSeparator4,
            this.menuItemRemoteDevice});
			this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
			this.toolsToolStripMenuItem.Size = new System.Drawing.Size(43, 20);
			this.toolsToolStripMenuItem.Text = "&Tools";
			// 
			// menuItemSearchLan
			// 
			this.menuItemSearchLan.Image = ((System.Drawing.Image)(resources.GetObject("menuItemSearchLan.Image")));
			this.menuItemSearchLan.Name = "menuItemSearchLan";
			this.menuItemSearchLan.Size = new System.Drawing.Size(157, 22);
			this.menuItemSearchLan.Text = "&Search the LAN";
			this.menuItemSearchLan.Click += new System.EventHandler(this.menuItemSearchLan_Click);
			// 
			// menuItemRefreshLan
			// 
			this.menuItemRefreshLan.Image = ((System.Drawing.Image)(resources.GetObject("menuItemRefreshLan.Image")));
			this.menuItemRefreshLan.Name = "menuItemRefreshLan";
			this.menuItemRefreshLan.Size = new System.Drawing.Size(157, 22);
			this.menuItemRefreshLan.Text = "&Refresh  the LAN";
			this.menuItemRefreshLan.Click += new System.EventHandler(this.menuItemRefreshLan_Click);
			// 
			// menuItemOrganize
			// 
			this.menuItemOrganize.Image = ((System.Drawing.Image)(resources.GetObject("menuItemOrganize.Image")));
			this.menuItemOrganize.Name = "menuItemOrganize";
			this.menuItemOrganize.Size = new System.Drawing.Size(157, 22);
			this.menuItemOrganize.Text = "&Organize Favorites";
			this.menuItemOrganize.Click += new System.EventHandler(this.menuItemOrganize_Click);
			// 
			// menuItemConfigPort
			// 
			this.menuItemConfigPort.Image = ((System.Drawing.Image)(resources.GetObject("menuItemConfigPort.Image")));
			this.menuItemConfigPort.Name = "menuItemConfigPort";
			this.menuItemConfigPort.Size = new System.Drawing.Size(157, 22);
			this.menuItemConfigPort.Text = "&Configure Port";
			this.menuItemConfigPort.Click += new System.EventHandler(this.menuItemConfigPort_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(154, 6);
			// 
			// menuItemRemoteDevice
			// 
			this.menuItemRemoteDevice.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemSnapshot,
            this.menuItemFileTransfer});
			this.menuItemRemoteDevice.Image = ((System.Drawing.Image)(resources.GetObject("menuItemRemoteDevice.Image")));
			this.menuItemRemoteDevice.Name = "menuItemRemoteDevice";
			this.menuItemRemoteDevice.Size = new System.Drawing.Size(157, 22);
			this.menuItemRemoteDevice.Text = "Remote &Device";
			// 
			// menuItemSnapshot
			// 
			this.menuItemSnapshot.Image = ((System.Drawing.Image)(resources.GetObject("menuItemSnapshot.Image")));
			this.menuItemSnapshot.Name = "menuItemSnapshot";
			this.menuItemSnapshot.Size = new System.Drawing.Size(146, 22);
			this.menuItemSnapshot.Text = "&Screen Snapshot";
			this.menuItemSnapshot.Click += new System.EventHandler(this.menuItemSnapshot_Click);
			// 
			// menuItemFileTransfer
			// 
			this.menuItemFileTransfer.Image = ((System.Drawing.Image)(resources.GetObject("menuItemFileTransfer.Image")));
			this.menuItemFileTransfer.Name = "menuItemFileTransfer";
			this.menuItemFileTransfer.Size = new System.Drawing.Size(146, 22);
			this.menuItemFileTransfer.Text = "&File Transfer";
			this.menuItemFileTransfer.Click += new System.EventHandler(this.menuItemFileTransfer_Click);
			// 
			// setupToolStripMenuItem
			// 
			this.setupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemLoadLast,
            this.menuItemMaximizeWin,
            this.menuItemEnableRecorder,
            this.menuItemSendMouseMove,
            this.menuItemDrawHighQuality});
			this.setupToolStripMenuItem.Name = "setupToolStripMenuItem";
			this.setupToolStripMenuItem.Size = new System.Drawing.Size(43, 20);
			this.setupToolStripMenuItem.Text = "&Setup";
			// 
			// menuItemLoadLast
			// 
			this.menuItemLoadLast.Name = "menuItemLoadLast";
			this.menuItemLoadLast.Size = new System.Drawing.Size(222, 22);
			this.menuItemLoadLast.Text = "&Load Last Favorites on Startup";
			this.menuItemLoadLast.Click += new System.EventHandler(this.menuItemLoadLast_Click);
			// 
			// menuItemMaximizeWin
			// 
			this.menuItemMaximizeWin.Name = "menuItemMaximizeWin";
			this.menuItemMaximizeWin.Size = new System.Drawing.Size(222, 22);
			this.menuItemMaximizeWin.Text = "&Maximize Window on Diagnosis";
			this.menuItemMaximizeWin.Click += new System.EventHandler(this.menuItemMaximizeWin_Click);
			// 
			// menuItemEnableRecorder
			// 
			this.menuItemEnableRecorder.Name = "menuItemEnableRecorder";
			this.menuItemEnableRecorder.Size = new System.Drawing.Size(222, 22);
			this.menuItemEnableRecorder.Text = "&Enable Recorder on Diagnosis";
			this.menuItemEnableRecorder.Click += new System.EventHandler(this.menuItemEnableRecorder_Click);
			// 
			// menuItemSendMouseMove
			// 
			this.menuItemSendMouseMove.Name = "menuItemSendMouseMove";
			this.menuItemSendMouseMove.Size = new System.Drawing.Size(222, 22);
			this.menuItemSendMouseMove.Text = "&Send Mouse Move on Diagnosis";
			this.menuItemSendMouseMove.Click += new System.EventHandler(this.menuItemSendMouseMove_Click);
			// 
			// menuItemDrawHighQuality
			// 
			this.menuItemDrawHighQuality.Name = "menuItemDrawHighQuality";
			this.menuItemDrawHighQuality.Size = new System.Drawing.Size(222, 22);
			this.menuItemDrawHighQuality.Text = "&Draw High Quality on Diagnosis";
			this.menuItemDrawHighQuality.Click += new System.EventHandler(this.menuItemDrawHighQuality_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemContents,
            this.menuItemUpToDate,
            this.toolStripSeparator2,
            this.menuItemRegister,
            this.toolStripSeparator3,
            this.aboutAdvantechDiagAnywhereUtilityToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
			this.helpToolStripMenuItem.Text = "&Help";
			// 
			// menuItemContents
			// 
			this.menuItemContents.Image = ((System.Drawing.Image)(resources.GetObject("menuItemContents.Image")));
			this.menuItemContents.Name = "menuItemContents";
			this.menuItemContents.ShortcutKeys = System.Windows.Forms.Keys.F1;
			this.menuItemContents.Size = new System.Drawing.Size(257, 22);
			this.menuItemContents.Text = "&Contents";
			this.menuItemContents.Click += new System.EventHandler(this.menuItemContents_Click);
			// 
			// menuItemUpToDate
			// 
			this.menuItemUpToDate.Image = ((System.Drawing.Image)(resources.GetObject("menuItemUpToDate.Image")));
			this.menuItemUpToDate.Name = "menuItemUpToDate";
			this.menuItemUpToDate.Size = new System.Drawing.Size(257, 22);
			this.menuItemUpToDate.Text = "Chec&k Up-To-Date on the Web";
			this.menuItemUpToDate.Click += new System.EventHandler(this.menuItemUpToDate_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(254, 6);
			// 
			// menuItemRegister
			// 
			this.menuItemRegister.Image = ((System.Drawing.Image)(resources.GetObject("menuItemRegister.Image")));
			this.menuItemRegister.Name = "menuItemRegister";
			this.menuItemRegister.Size = new System.Drawing.Size(257, 22);
			this.menuItemRegister.Text = "&Register DiagAnywhere";
			this.menuItemRegister.Click += new System.EventHandler(this.menuItemRegister_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(254, 6);
			// 
			// aboutAdvantechDiagAnywhereUtilityToolStripMenuItem
			// 
			this.aboutAdvantechDiagAnywhereUtilityToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("aboutAdvantechDiagAnywhereUtilityToolStripMenuItem.Image")));
			this.aboutAdvantechDiagAnywhereUtilityToolStripMenuItem.Name = "aboutAdvantechDiagAnywhereUtilityToolStripMenuItem";
			this.aboutAdvantechDiagAnywhereUtilityToolStripMenuItem.Size = new System.Drawing.Size(257, 22);
			this.aboutAdvantechDiagAnywhereUtilityToolStripMenuItem.Text = "&About Fabrikam DiagAnywhere Utility";
			this.aboutAdvantechDiagAnywhereUtilityToolStripMenuItem.Click += new System.EventHandler(this.menuItemAbout_Click);
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonNew,
            this.toolStripButtonOpen,
            this.toolStripButtonSave,
            this.toolStripButtonSearch,
            this.toolStripButtonOrganize});
			this.toolStrip1.Location = new System.Drawing.Point(0, 24);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(680, 25);
			this.toolStrip1.TabIndex = 1;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// toolStripButtonNew
			// 
			this.toolStripButtonNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonNew.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonNew.Image")));
			this.toolStripButtonNew.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonNew.Name = "toolStripButtonNew";
			this.toolStripButtonNew.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonNew.Text = "New Favorites";
			this.toolStripButtonNew.Click += new System.EventHandler(this.menuItemNewFavorites_Click);
			// 
			// toolStripButtonOpen
			// 
			this.toolStripButtonOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonOpen.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonOpen.Image")));
			this.toolStripButtonOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonOpen.Name = "toolStripButtonOpen";
			this.toolStripButtonOpen.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonOpen.Text = "Open Favorites";
			this.toolStripButtonOpen.Click += new System.EventHandler(this.menuItemOpenFavorites_Click);
			// 
			// toolStripButtonSave
			// 
			this.toolStripButtonSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonSave.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonSave.Image")));
			this.toolStripButtonSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonSave.Name = "toolStripButtonSave";
			this.toolStripButtonSave.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonSave.Text = "Save Favorite";
			this.toolStripButtonSave.Click += new System.EventHandler(this.menuItemSaveFavorites_Click);
			// 
			// toolStripButtonSearch
			// 
			this.toolStripButtonSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonSearch.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonSearch.Image")));
			this.toolStripButtonSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonSearch.Name = "toolStripButtonSearch";
			this.toolStripButtonSearch.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonSearch.Text = "Search the LAN";
			this.toolStripButtonSearch.Click += new System.EventHandler(this.menuItemSearchLan_Click);
			// 
			// toolStripButtonOrganize
			// 
			this.toolStripButtonOrganize.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonOrganize.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonOrganize.Image")));
			this.toolStripButtonOrganize.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonOrganize.Name = "toolStripButtonOrganize";
			this.toolStripButtonOrganize.Size = new System.Drawing.Size(23, 22);
			this.toolStripButtonOrganize.Text = "Organize Favorites";
			this.toolStripButtonOrganize.Click += new System.EventHandler(this.menuItemOrganize_Click);
			// 
			// treeViewMain
			// 
			this.treeViewMain.Dock = System.Windows.Forms.DockStyle.Left;
			this.treeViewMain.HideSelection = false;
			this.treeViewMain.ImageIndex = 0;
			this.treeViewMain.ImageList = this.imageListTreeView;
			this.treeViewMain.Location = new System.Drawing.Point(0, 49);
			this.treeViewMain.Name = "treeViewMain";
			treeNode39.ImageIndex = 0;
			treeNode39.Name = "Node0";
			treeNode39.SelectedImageIndex = 0;
			treeNode39.Text = "Devices on LAN";
			treeNode39.ToolTipText = "Click mouse right button to search devices!";
			treeNode40.ImageIndex = 5;
			treeNode40.Name = "Node1";
			treeNode40.SelectedImageIndex = 5;
			treeNode40.Text = "Favorites";
			treeNode40.ToolTipText = "Click mouse right button to edit favorites!";
			this.treeViewMain.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode39,
            treeNode40});
			this.treeViewMain.SelectedImageIndex = 0;
			this.treeViewMain.ShowNodeToolTips = true;
			this.treeViewMain.Size = new System.Drawing.Size(256, 383);
			this.treeViewMain.TabIndex = 2;
			this.treeViewMain.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewMain_AfterSelect);
			this.treeViewMain.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeViewMain_MouseUp);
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
			// contextMenuStripLan
			// 
			this.contextMenuStripLan.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemCtxSearchLan,
            this.menuItemCtxRefreshLan,
            this.menuItemCtxSearchRemote});
			this.contextMenuStripLan.Name = "contextMenuStripLAN";
			this.contextMenuStripLan.Size = new System.Drawing.Size(187, 70);
			this.contextMenuStripLan.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripLan_Opening);
			// 
			// menuItemCtxSearchLan
			// 
			this.menuItemCtxSearchLan.Name = "menuItemCtxSearchLan";
			this.menuItemCtxSearchLan.Size = new System.Drawing.Size(186, 22);
			this.menuItemCtxSearchLan.Text = "Search the LAN";
			this.menuItemCtxSearchLan.Click += new System.EventHandler(this.menuItemSearchLan_Click);
			// 
			// menuItemCtxRefreshLan
			// 
			this.menuItemCtxRefreshLan.Name = "menuItemCtxRefreshLan";
			this.menuItemCtxRefreshLan.Size = new System.Drawing.Size(186, 22);
			this.menuItemCtxRefreshLan.Text = "Refresh the LAN";
			this.menuItemCtxRefreshLan.Click += new System.EventHandler(this.menuItemRefreshLan_Click);
			// 
			// menuItemCtxSearchRemote
			// 
			this.menuItemCtxSearchRemote.Name = "menuItemCtxSearchRemote";
			this.menuItemCtxSearchRemote.Size = new System.Drawing.Size(186, 22);
			this.menuItemCtxSearchRemote.Text = "Search by Remote Agent";
			this.menuItemCtxSearchRemote.Click += new System.EventHandler(this.menuItemCtxSearchRemote_Click);
			// 
			// contextMenuStripFavorites
			// 
			this.contextMenuStripFavorites.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemCtxOrganize});
			this.contextMenuStripFavorites.Name = "contextMenuStripFavorites";
			this.contextMenuStripFavorites.Size = new System.Drawing.Size(158, 26);
			// 
			// menuItemCtxOrganize
			// 
			this.menuItemCtxOrganize.Name = "menuItemCtxOrganize";
			this.menuItemCtxOrganize.Size = new System.Drawing.Size(157, 22);
			this.menuItemCtxOrganize.Text = "Organize Favorites";
			this.menuItemCtxOrganize.Click += new System.EventHandler(this.menuItemOrganize_Click);
			// 
			// contextMenuStripDevice
			// 
			this.contextMenuStripDevice.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemCtxReconnect,
            this.menuItemCtxReconNewPwd,
            this.menuItemCtxNetworkSetting});
			this.contextMenuStripDevice.Name = "contextMenuStripDevice";
			this.contextMenuStripDevice.Size = new System.Drawing.Size(205, 70);
			// 
			// menuItemCtxReconnect
			// 
			this.menuItemCtxReconnect.Name = "menuItemCtxReconnect";
			this.menuItemCtxReconnect.Size = new System.Drawing.Size(204, 22);
			this.menuItemCtxReconnect.Text = "Reconnect";
			this.menuItemCtxReconnect.Click += new System.EventHandler(this.menuItemCtxReconnect_Click);
			// 
			// menuItemCtxReconNewPwd
			// 
			this.menuItemCtxReconNewPwd.Name = "menuItemCtxReconNewPwd";
			this.menuItemCtxReconNewPwd.Size = new System.Drawing.Size(204, 22);
			this.menuItemCtxReconNewPwd.Text = "Reconnect by New Password";
			this.menuItemCtxReconNewPwd.Click += new System.EventHandler(this.menuItemCtxReconNewPwd_Click);
			// 
			// menuItemCtxNetworkSetting
			// 
			this.menuItemCtxNetworkSetting.Name = "menuItemCtxNetworkSetting";
			this.menuItemCtxNetworkSetting.Size = new System.Drawing.Size(204, 22);
			this.menuItemCtxNetworkSetting.Text = "Network Setting";
			this.menuItemCtxNetworkSetting.Click += new System.EventHandler(this.menuItemCtxNetworkSetting_Click);
			// 
			// openFileDialogMain
			// 
			this.openFileDialogMain.DefaultExt = "xml";
			this.openFileDialogMain.FileName = "DiagFavorites";
			this.openFileDialogMain.Filter = "xml files (*.xml)|*.xml";
			this.openFileDialogMain.Title = "Open DiagAnywhere Favorites File";
			// 
			// saveFileDialogMain
			// 
			this.saveFileDialogMain.DefaultExt = "xml";
			this.saveFileDialogMain.FileName = "DiagFavorites";
			this.saveFileDialogMain.Filter = "xml files (*.xml)|*.xml";
			this.saveFileDialogMain.Title = "Save DiagAnywhere Favorites File";
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(256, 49);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(4, 383);
			this.splitter1.TabIndex = 6;
			this.splitter1.TabStop = false;
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
			this.statusStrip1.Location = new System.Drawing.Point(0, 432);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(680, 22);
			this.statusStrip1.TabIndex = 7;
			this.statusStrip1.Text = "Fabrikam DiagAnywhere Utility is ready!";
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			this.toolStripStatusLabel1.Size = new System.Drawing.Size(203, 17);
			this.toolStripStatusLabel1.Text = "Fabrikam DiagAnywhere Utility is ready!";
			// 
			// FormMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(680, 454);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.treeViewMain);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.menuStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.IsMdiContainer = true;
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "FormMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Fabrikam DiagAnywhere Utility";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
			this.Load += new System.EventHandler(this.FormMain_Load);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.contextMenuStripLan.ResumeLayout(false);
			this.contextMenuStripFavorites.ResumeLayout(false);
			this.contextMenuStripDevice.ResumeLayout(false);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
