/*
 * Builds the main ribbon window. One of two side-by-side grids becomes a tree menu read from a
 * semicolon-delimited file, and the other shows data filled by a shared process runner; an INI
 * setting decides which grid plays which role. Load points alias fields at the chosen controls,
 * hands the same controls to the runner and subscribes to its events. It then loads the menu and
 * the data grid's right-click popup from files named in the INI. Menu clicks, popup items and data
 * double-clicks pass a function name to the runner, with _bIsWorking blocking re-entry while one
 * runs. Edit-tab buttons replay directives the runner supplied, and a timer drives a fixed chain
 * of runner calls in auto mode.
 */
namespace TelreZo
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using C1.Win.C1FlexGrid;
    using C1.Win.C1Ribbon;

    using Misc.Misc;

    /// <summary>
    /// The left/right designer names say nothing about role: Load decides which grid is the menu
    /// and which holds data, and later code uses only the aliases.
    /// </summary>
    public class frmrbnMain : C1RibbonForm
    {
        /// <summary>
        /// Passed unchanged to the tools dialog opened from the File tab; it is a fixed path, not
        /// one read from the INI settings.
        /// </summary>
        private const string C_VALNOTEC3cfgFilename = "C:\\SID\\valnotec3\\VALNOTEC3.cfg";
        /// <summary>
        /// One menu row's settings, stored in the row's UserData by LoadGridMenu and cast back out
        /// by every handler that reads the menu. Because it is a struct, casting it out of UserData
        /// yields a copy, so setting a property on that copy leaves the row unchanged.
        /// </summary>
        private struct _tMenuData
        {
            /// <summary>
            /// Taken from field 1 of the menu line; values of zero or below are stored as 0.
            /// </summary>
            private int _iUniqueID;
            /// <summary>
            /// Taken from field 2. Above zero, the row starts hidden, and ShowMenuOption reveals
            /// every row carrying the same value. Zero means the row is visible from the start.
            /// </summary>
            private int _iHideUntilRequiredParentID;
            private string _sToolTip;
            /// <summary>
            /// The name handed to the runner when a FUNCTION row is actioned. It comes from field 6
            /// and is empty when that field is missing or blank.
            /// </summary>
            private string _sFunction;
            /// <summary>
            /// Field 5 upper-cased. Only "MENU" and "FUNCTION" rows become tree nodes with images,
            /// and only "FUNCTION" rows run anything.
            /// </summary>
            private string _sNodeType;

            public int UniqueID
            {
                get
                {
                    return _iUniqueID;
                }
                set
                {
                    _iUniqueID = value;
                }
            }

            public int HideUntilRequiredParentID
            {
                get
                {
                    return _iHideUntilRequiredParentID;
                }
                set
                {
                    _iHideUntilRequiredParentID = value;
                }
            }

            public string ToolTip
            {
                get
                {
                    return _sToolTip;
                }
                set
                {
                    _sToolTip = value;
                }
            }

            public string Function
            {
                get
                {
                    return _sFunction;
                }
                set
                {
                    _sFunction = value;
                }
            }

            public string sNodeType
            {
                get
                {
                    return _sNodeType;
                }
                set
                {
                    _sNodeType = value;
                }
            }
        }

        private C1StatusBar stbMain;
        private RibbonLabel DocumentModifiedLabel;
        private RibbonTab ribbonTabFile;
        private RibbonGroup RibbonGroupFile;
        private RibbonConfigToolBar ribbonConfigToolBar1;
        private RibbonApplicationMenu ribbonApplicationMenu1;
        private RibbonQat ribbonQat1;
        private C1Ribbon ribbonMain;
        private SplitContainer spcVertical;
        private SplitContainer spcLeft;
        private C1FlexGrid grdLeft;
        private TextBox txtLeft;
        private SplitContainer spcRight;
        private C1FlexGrid grdRight;
        private TextBox txtRight;
        private ImageList _imgList1;
        private ImageList _imgList;
        private ToolTip _tpToolTip;
        private RibbonProgressBar prbStatusBarProgressBar;
        private RibbonLabel lblStatusBarText;
        private RibbonButton btnToolsForm;
        private ToolStripMenuItem test1ToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripMenuItem cancelToolStripMenuItem;
        private RibbonTab ribbonTabEdit;
        private RibbonGroup RibbonGroupSelect;
        private RibbonButton btnEditEditSelectAll;
        private RibbonButton btnEditEditSelectNone;
        private RibbonGroup RibbonGroupProcess;
        private RibbonButton btnEditEditCancel;
        private RibbonButton btnEditEditProcessSelection;
        /// <summary>
        /// Created with the components container; its ticks drive auto mode through _timTimer_Tick.
        /// </summary>
        private Timer _timTimer;
        private RibbonTab ribbonTabAuto;
        private RibbonGroup ribbonGroupAuto;
        private RibbonButton btnAutoProcessStartVALNOTECJobsToMYOB;
        private RibbonButton btnAutoProcessStopVALNOTECJobsToMYOB;
        private RibbonButton btnToolsExit;

        private IContainer components = null;

        private bool _bStopAutoMode = false;        // Stops the automatic mode from continuing. Some one has clicked
                                                    //  on the stop button to get out of automatic mode

        private bool _bIsWorking = false;           // Set to true if things happening - stops menu messing with process
        private int _iTimerCounter = 0;             // Keeps track of how many timer events there have been

        /// <summary>
        /// True when the INI MenuRight value converts to a nonzero number. The right grid then
        /// holds the menu and the left grid the data.
        /// </summary>
        private bool _bMenuRight = false;
        /// <summary>
        /// These six aliases point at whichever left or right controls Load assigned. Every later
        /// method goes through them, so the code works for either layout.
        /// </summary>
        private C1FlexGrid _grdMenu = null;
        private C1FlexGrid _grdData = null;
        private TextBox _txtData = null;
        private TextBox _txtMenu = null;
        private SplitContainer _spcTextMenu = null;
        private SplitContainer _spcTextData = null;

        private clsProcesses _cProcess = new clsProcesses();    // Do all the work
        private ContextMenu _mnuPopup = new ContextMenu();      // Popup meny for the grid

        /// <summary>
        /// Created in Load and shared with the runner; null before Load runs.
        /// </summary>
        private clsMYOB _cMYOB = null;  // Object for dealing with myob SID

        public frmrbnMain()
        {
            // Required to create the form controls
            InitializeComponent();
        } 

        /// <summary>
        /// Order matters here. The aliases must be set before SetupGridData, the runner wiring and
        /// SetupGridMenu, because all of them dereference _grdMenu or _grdData.
        /// </summary>
        private void frmrbnMain_Load(object sender, EventArgs e)
        {
            lblStatusBarText.Text = "";
            prbStatusBarProgressBar.Visible = false;

            // A converted value of 0 keeps the menu on the left; any other number moves it to the
            // right.
            _bMenuRight = clsMisc.Instance.IniReadValue("Settings", "MenuRight").ToInt() == 0 ? false : true;

            // When loading check to see if the left option is stored
            if (!_bMenuRight)
            {
                _grdMenu = grdLeft;
                _txtMenu = txtLeft;             // This text box can be used to show the Function for a selected menu item
                _spcTextMenu = spcLeft;         // The 'txt' controls sit in a Panel that acn be shown or hidden
                _spcTextMenu.Panel2Collapsed = true;

                // Menu handlers are attached only to the grid playing the menu role, so the data
                // grid never raises them.
                grdLeft.MouseMove += new MouseEventHandler(grdMenu_MouseMove);
                grdLeft.Click += new EventHandler(grdMenu_Click);
                grdLeft.KeyPress += new KeyPressEventHandler(grdMenu_KeyPress);
                grdLeft.BeforeRowColChange += new RangeEventHandler(grdMenu_BeforeRowColChange);

                _grdData = grdRight;
                // Data handlers: a double-click opens a client edit, and a right-button press
                // moves the cursor before the popup shows.
                grdRight.DoubleClick += new EventHandler(grdData_DoubleClick);
                grdRight.MouseDown += new MouseEventHandler(grdData_MouseDown);

                _txtData = txtRight;
                _spcTextData = spcRight;
            }
            else
            {
                // This has the same effect as collapsing _spcTextMenu in the other branch; here it
                // is done before the alias exists.
                spcRight.Panel2Collapsed = true;

                _grdMenu = grdRight;
                _txtMenu = txtRight;
                _spcTextMenu = spcRight;

                grdRight.MouseMove += new MouseEventHandler(grdMenu_MouseMove);
                grdRight.Click += new EventHandler(grdMenu_Click); ;
                grdRight.KeyPress += new KeyPressEventHandler(grdMenu_KeyPress);
                grdRight.BeforeRowColChange += new RangeEventHandler(grdMenu_BeforeRowColChange);

                _grdData = grdLeft;
                grdLeft.DoubleClick += new EventHandler(grdData_DoubleClick);
                grdLeft.MouseDown += new MouseEventHandler(grdData_MouseDown);

                _txtData = txtLeft;
                _spcTextData = spcLeft;
            }

            SetupGridData();
            ribbonMain.Tabs["ribbonTabEdit"].Visible = false;       // Hide Initially

            _cMYOB = new clsMYOB(clsMisc.Instance.DefaultIniFile(), _grdData, lblStatusBarText);     // Initialise SID communication

            _spcTextData.Panel2Collapsed = true;        // Hide data text box

            // The runner gets the same aliased controls, so it fills whichever grid and text box
            // hold the data side.
            _cProcess.ribbonMain = ribbonMain;
            _cProcess.grdData = _grdData;
            _cProcess.txtData = _txtData;
            _cProcess.spcTextMenu = _spcTextMenu;
            _cProcess.spcTextData = _spcTextData;
            _cProcess.lblStatusBarText = lblStatusBarText;
            _cProcess.prbProgressBar = prbStatusBarProgressBar;
            _cProcess.cMYOB = _cMYOB;
            // Through these events the runner can reveal hidden menu rows and hand over the
            // directives that the Edit tab buttons replay later.
            _cProcess.MenuItemShowEvent += new MenuEventHandler(ShowMenuOption);
            _cProcess.ProcessEventDataSelectAll += new ProcessEventHandler(StoreProcessEventSelectAll);
            _cProcess.ProcessEventDataSelectNone += new ProcessEventHandler(StoreProcessEventSelectNone);
            _cProcess.ProcessEventCancel += new ProcessEventHandler(StoreProcessEventCancel);
            _cProcess.ProcessEventProcessSelection += new ProcessEventHandler(StoreProcessEventProcessSelection);

            // A blank or missing MenuFilename makes SetupGridMenu ask for a file and write the
            // choice back to the INI.
            SetupGridMenu(clsMisc.Instance.IniReadValue("Settings", "MenuFilename"));
            
            // Setup popup menu
            _grdData.ContextMenu = _mnuPopup;
            // The popup file is read without the existence check and file dialog that the menu
            // file gets.
            LoadPopUpMenu(clsMisc.Instance.IniReadValue("Settings", "PopupMenuFilename"));

            // Users who are not flagged as Programmer get a maximised window; programmers keep the
            // designer size.
            if (!clsMisc.Instance.Programmer)
            {
                this.WindowState = FormWindowState.Maximized;
            }
        }

        /// <summary>
        /// Handler for the runner's MenuItemShowEvent. A negative ID only moves the cursor to row
        /// 0. Otherwise every row whose hide ID equals the argument is shown again, and Height -1
        /// restores the grid's default row height. Example: rows loaded with field 2 = 5 stay
        /// hidden until the runner raises ShowMenuOption(5, ...).
        /// </summary>
        private void ShowMenuOption(int iHideUntilRequiredParentID, bool bActionMenuOption)
        {
            // This isn't the most efficient way of doing it, but it's not going to have a massive impact
            //  on performance, and doesn't need to spend 5 hours developing a better way
            if (iHideUntilRequiredParentID < 0)
            {
                _grdMenu.Row = 0;
            }
            else  // 0 means show all so there's a fail safe
            {
                for (int iLoop = 0; iLoop < _grdMenu.Rows.Count; iLoop++)       // Hide until the parent is showing
                {
                    if (((_tMenuData)_grdMenu.Rows[iLoop].UserData).HideUntilRequiredParentID == iHideUntilRequiredParentID)
                    {
                        _grdMenu.Rows[iLoop].Height = -1;
                        _grdMenu.Rows[iLoop].Visible = true;
                    }
                }
            }

            // Lets the grid repaint the changed rows before the optional ActionProcess call starts
            // work on the UI thread.
            Application.DoEvents();

            // Run the new option - stops the thing flashing up otherwise
            if (bActionMenuOption)
            {
                // ActionProcess works on the current menu row, which is row 0 when the ID was
                // negative.
                ActionProcess();
            }
        }

        /// <summary>
        /// Mirror of ShowMenuOption. Each matching row gets Height 0 and is hidden, and if the
        /// cursor sits on one of them it moves to row 0 so a hidden row never stays current.
        /// </summary>
        private void HideMenuOption(int iHideUntilRequiredParentID, bool bActionMenuOption)
        {
            // This isn't the most efficient way of doing it, but it's not going to have a massive impact
            //  on performance, and doesn't need to spend 5 hours developing a better way
            for (int iLoop = 0; iLoop < _grdMenu.Rows.Count; iLoop++)       // Hide until the parent is showing
            {
                if (((_tMenuData)_grdMenu.Rows[iLoop].UserData).HideUntilRequiredParentID == iHideUntilRequiredParentID)
                {
                    _grdMenu.Rows[iLoop].Height = 0;
                    _grdMenu.Rows[iLoop].Visible = false;

                    if (iLoop == _grdMenu.Row)      // No point looking for nothing
                    {
                        _grdMenu.Row = 0;
                    }
                }
            }

            Application.DoEvents();

            // Run the new option - stops the thing flashing up otherwise
            if (bActionMenuOption)
            {
                ActionProcess();
            }
        }

        /// <summary>
        /// Runs while the cursor is still on the row being left. If that row is a FUNCTION, it gets
        /// back the plain function image and loses the csSelected style ActionProcess gave it, so
        /// only the actioned row stands out. The bounds test covers an empty grid, where Row is -1.
        /// </summary>
        private void grdMenu_BeforeRowColChange(object sender, EventArgs e)
        {
            if (_grdMenu.Row >= 0 && _grdMenu.Row < _grdMenu.Rows.Count && ((_tMenuData)_grdMenu.Rows[_grdMenu.Row].UserData).sNodeType == "FUNCTION")
            {
                _grdMenu.SetCellImage(_grdMenu.Row, 0, _imgList1.Images[0]);
                _grdMenu.SetCellStyle(_grdMenu.Row, 0, (CellStyle)null);
            }
        }

        /// <summary>
        /// Shows the tooltip stored with the hovered row. It is reassigned only when the text
        /// differs, so moving within one row does not reset the tip each time. Row 0 is excluded by
        /// the MouseRow &gt; 0 test.
        /// </summary>
        private void grdMenu_MouseMove(object sender, MouseEventArgs e)
        {

            if (_grdMenu.MouseCol == 0 && _grdMenu.MouseRow > 0)
            {
                string sMyStr = ((_tMenuData)_grdMenu.Rows[_grdMenu.MouseRow].UserData).ToolTip;

                if (sMyStr != _tpToolTip.GetToolTip(_grdMenu))
                {
                    _tpToolTip.SetToolTip(_grdMenu, sMyStr);
                }
            }
        }

        /// <summary>
        /// Every click on the menu grid goes through ActionProcess, including clicks on the tree's
        /// expand glyphs, which ActionProcess itself declines to run.
        /// </summary>
        private void grdMenu_Click(object sender, EventArgs e)
        {
            ActionProcess();
        }

        /// <summary>
        /// Enter toggles the current node open or closed instead of running it. Keys are ignored
        /// while work is in progress.
        /// </summary>
        private void grdMenu_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (_bIsWorking)
                return;

            if (e.KeyChar == Convert.ToChar(13))
            {
                ToggleNodeState();
            }
        }

        /// <summary>
        /// A double-click opens the client editor through the runner, with an empty argument, only
        /// in one case: the current menu row is a FUNCTION listing company or individual clients
        /// and the data grid has a valid current row. For any other function the double-click does
        /// nothing.
        /// </summary>
        private void grdData_DoubleClick(object sender, EventArgs e)
        {
            _tMenuData tMyRecord = (_tMenuData)_grdMenu.Rows[_grdMenu.Row].UserData;

            if (tMyRecord.sNodeType == "FUNCTION" && _grdData.Row >= 0 && _grdData.Row < _grdData.Rows.Count)
            {
                switch (tMyRecord.Function.ToUpper())
                {
                    case "LISTCLIENTSCOMPANY":
                        _cProcess.RunProcess(this, "CLIENTEDIT", "");
                        break;

                    case "LISTCLIENTSINDIVIDUALS":
                        _cProcess.RunProcess(this, "CLIENTEDIT", "");
                        break;
                }
            }
        }

        /// <summary>
        /// A right-click moves the data grid's cursor to the clicked cell before the context menu
        /// opens, so the popup actions apply to that row. Row 0 and hits outside the row range fail
        /// the test and leave the cursor where it was.
        /// </summary>
        private void grdData_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                HitTestInfo hittest = _grdData.HitTest(e.X, e.Y);

                // Have to check if a cell is currently being edited and store the control
                if (hittest.Row > 0 && hittest.Row < _grdData.Rows.Count)
                {
                    _grdData.Row = hittest.Row;
                    _grdData.Col = hittest.Column;
                }
            }
        }

        /// <summary>
        /// Click handler shared by every popup item built from the popup file. The action is chosen
        /// by the item text with ampersands removed and upper-cased, so "&amp;Add" matches ADD. ADD
        /// passes "1" or "2" depending on which client list the menu row is, EDIT and DELETE go
        /// straight to the runner, and any other text does nothing.
        /// </summary>
        private void grdDataShowPopup(object sender, EventArgs e)
        {
            _tMenuData tMyRecord;

            switch (((MenuItem)sender).Text.Replace("&", "").ToUpper())
            {
                case "ADD":
                    tMyRecord = (_tMenuData)_grdMenu.Rows[_grdMenu.Row].UserData;

                    if (tMyRecord.sNodeType == "FUNCTION" && _grdData.Row >= 0 && _grdData.Row < _grdData.Rows.Count)
                    {
                        switch (tMyRecord.Function.ToUpper())
                        {
                            case "LISTCLIENTSCOMPANY":
                                _cProcess.RunProcess(this, "CLIENTADD", "1");
                                break;

                            case "LISTCLIENTSINDIVIDUALS":
                                _cProcess.RunProcess(this, "CLIENTADD", "2");
                                break;
                        }
                    }
                    break;

                case "EDIT":
                    _cProcess.RunProcess(this, "CLIENTEDIT", "");
                    break;

                case "DELETE":
                    _cProcess.RunProcess(this, "CLIENTDELETE", "");
                    break;
            }
        }

        /// <summary>
        /// Clears the data grid, keeps the selection highlighted at all times and registers five
        /// named background styles that can later be looked up by name.
        /// </summary>
        private void SetupGridData()
        {
            _grdData.Rows.Count = 0;

            _grdData.HighLight = HighLightEnum.Always;
            // Styles
            CellStyle myStyle1 = _grdData.Styles.Add("csAzure");
            myStyle1.BackColor = Color.Azure;

            CellStyle myStyle2 = _grdData.Styles.Add("csMistyRose");
            myStyle2.BackColor = Color.MistyRose;

            CellStyle myStyle3 = _grdData.Styles.Add("csCornsilk");
            myStyle3.BackColor = Color.Cornsilk;

            CellStyle myStyle4 = _grdData.Styles.Add("csLavender");
            myStyle4.BackColor = Color.Lavender;

            CellStyle myStyle5 = _grdData.Styles.Add("csLightCyan");
            myStyle5.BackColor = Color.LightCyan;
        }

        /// <summary>
        /// Flips the collapsed state of the current menu row if it is a tree node. MENU and
        /// FUNCTION rows are both nodes, so either can be toggled, and rows of any other type are
        /// left alone.
        /// </summary>
        private void ToggleNodeState()
        {
            if (_grdMenu.Row < 0)
                return;
            Row myRow = _grdMenu.Rows[_grdMenu.Row];

            if (!myRow.IsNode)              // Make sure it's a node first
                return;

            myRow.Node.Collapsed = !myRow.Node.Collapsed;
        }

        /// <summary>
        /// First, every row with a nonzero hide ID except the current one is hidden at height 0, so
        /// dependent options disappear whenever any row is actioned. A FUNCTION row then runs its
        /// Function through the runner, unless the mouse is over the tree's outline glyphs. The row
        /// is marked with image 8 of _imgList and the csSelected style until BeforeRowColChange
        /// clears them. CLIENTADD gets argument "1"; everything else gets an empty string.
        /// </summary>
        private void ActionProcess()
        {
            // An empty menu grid (no menu file loaded) has no current row.
            if (_bIsWorking || _grdMenu.Row < 0)
                return;

            _tMenuData tMyRecord = (_tMenuData)_grdMenu.Rows[_grdMenu.Row].UserData;

            // Make sure all 'next level' items aren't showing
            for (int iLoop = 0; iLoop < _grdMenu.Rows.Count; iLoop++)
            {
                if (((_tMenuData)_grdMenu.Rows[iLoop].UserData).HideUntilRequiredParentID > 0 &&
                    iLoop != _grdMenu.Row)
                {
                    _grdMenu.Rows[iLoop].Visible = false;
                    _grdMenu.Rows[iLoop].Height = 0;
                }
            }

            if (tMyRecord.sNodeType == "FUNCTION") // Must be an action
            {
                // HitTest with no arguments uses the current mouse position, so a call that did
                // not come from a click reads wherever the pointer happens to be.
                HitTestInfo hittest = _grdMenu.HitTest();

                if (hittest.Type == HitTestTypeEnum.OutlineTree || hittest.Type == HitTestTypeEnum.OutlineBar)      // Get's the node collapsing
                {
                    //  Do nothing - sSorts out node expanding
                }
                else
                {
                    // While this flag is set, menu clicks, Enter presses and timer ticks all
                    // return early.
                    _bIsWorking = true;
                    _grdMenu.SetCellImage(_grdMenu.Row, 0, _imgList.Images[8]);

                    _grdMenu.SetCellStyle(_grdMenu.Row, 0, "csSelected");

                    // The finally clears the busy flag even if the runner throws, so the menu
                    // cannot stay locked after a failed process.
                    try
                    {
                        switch (tMyRecord.Function.ToUpper())
                        {
                            case "CLIENTADD":
                                _cProcess.RunProcess(this, tMyRecord.Function, "1");
                                break;

                            default:
                                _cProcess.RunProcess(this, tMyRecord.Function, "");
                                break;
                        }
                    }
                    finally
                    {
                        _bIsWorking = false;
                    }
                }
            }

            _bIsWorking = false;
        }

        /// <summary>
        /// Resets the menu grid to a single unfixed column drawn as a complete tree, adds the
        /// csMenu and csSelected styles, then loads the file. If the name is blank or the file does
        /// not exist, the user picks a .mnu file from the common application data folder. That
        /// choice is written back to the INI so later starts skip the dialog. Cancelling shows an
        /// error and leaves the menu empty.
        /// </summary>
        private void SetupGridMenu(string sMenuFilename)
        {
            _grdMenu.Cols.Fixed = 0;
            _grdMenu.Cols.Frozen = 0;
            _grdMenu.Cols.Count = 1;
            _grdMenu.Rows.Count = 0;

            _grdMenu.ExtendLastCol = true;

            _grdMenu.AutoSearch = AutoSearchEnum.FromCursor;

            _grdMenu.Tree.Column = 0;
            _grdMenu.Tree.Style = TreeStyleFlags.Complete;
            _grdMenu.Tree.LineColor = Color.DarkBlue;

            _grdMenu.Cols[0].AllowEditing = false;
            _grdMenu.Styles.Normal.TextAlign = TextAlignEnum.LeftCenter;
            _grdMenu.Styles.Normal.Border.Style = BorderStyleEnum.None;
            _grdMenu.Styles.Normal.WordWrap = false;
            // Giving the highlight the same colour as normal cells hides the selection bar, which
            // leaves csSelected as the only marker of the actioned row.
            _grdMenu.Styles.Highlight.BackColor = _grdMenu.Styles.Normal.BackColor;

            // Styles
            CellStyle myStyle = _grdMenu.Styles.Add("csMenu");
            myStyle.BackColor = SystemColors.Control;

            CellStyle myStyle2 = _grdMenu.Styles.Add("csSelected");
            myStyle2.Font = new Font(Font, FontStyle.Bold | FontStyle.Italic);
            myStyle2.ForeColor = Color.Blue;

            FileInfo myFileInfo = null;

            if (sMenuFilename.Trim().Length > 0)
            {
                myFileInfo = new FileInfo(sMenuFilename);
            }

            if (myFileInfo == null || !myFileInfo.Exists)
            {
                //Setup file for opening
                string sFilter = "mnu Files (*.mnu)|*.mnu";
                OpenFileDialog openFileDialog1 = new OpenFileDialog();
                openFileDialog1.DefaultExt = "mnu";

                openFileDialog1.Filter = sFilter;
                openFileDialog1.InitialDirectory = Application.CommonAppDataPath;
                openFileDialog1.Title = "Select a menu file to load";

                if (openFileDialog1.ShowDialog() != DialogResult.OK)
                {
                    MessageBox.Show("Error loading menu menu '" + sMenuFilename + "'");
                    return;
                }

                sMenuFilename = openFileDialog1.FileName;
                clsMisc.Instance.IniWriteValue("Settings", "MenuFilename", sMenuFilename);
            }

            // Redraw stays off while the rows are added, so the grid paints once after the whole
            // file has loaded.
            _grdMenu.Redraw = false;
            _grdMenu.Rows.Count = 0;
            LoadGridMenu(sMenuFilename);

            _grdMenu.AutoSizeCol(0);
            // Opens the outline down to level 2 once all nodes exist.
            _grdMenu.Tree.Show(2);
            _grdMenu.Redraw = true;
        }

        /// <summary>
        /// Each non-blank line not starting with an apostrophe is split on ';'. Fields used: 0 tree
        /// level, 1 unique ID, 2 hide-until ID, 3 caption, 5 node type, 6 optional function, 8
        /// optional tooltip. A line with fewer than six fields shows a message and stops the load,
        /// keeping rows already added. Example: "1;10;0;Clients;x;FUNCTION;LISTCLIENTSCOMPANY"
        /// becomes a visible level-1 function row that runs LISTCLIENTSCOMPANY.
        /// </summary>
        private void LoadGridMenu(string sFileName)
        {
            string sFileText = clsMisc.ReadFileToString(sFileName, true);

            // Lines are split on CRLF only, so a file with bare LF line endings arrives as a
            // single line.
            string[] sLines = Regex.Split(clsMisc.ReadFileToString(sFileName, true), "\r\n");

            for (int iLoop = 0; iLoop < sLines.Length; iLoop++)
            {
                // The apostrophe test runs on the trimmed text, so indented comment lines are
                // skipped as well.
                if (sLines[iLoop].Trim().Length > 0 && sLines[iLoop].Trim().Substring(0, 1) != "'")
                {
                    string[] sItems = Regex.Split(sLines[iLoop], ";");

                    if (sItems.Length < 6)
                    {
                        MessageBox.Show("Error with menu entry - '" + sLines[iLoop] + "'");
                        return;
                    }

                    _tMenuData strMyMenu = new _tMenuData();

                    // Safe the current index because adding a new row might change it (sorting takes palce)
                    int iCurrentRow = _grdMenu.Rows.Count;

                    _grdMenu.Rows.Add();

                    if (sItems[1].ToInt() > 0)
                    {
                        strMyMenu.UniqueID = sItems[1].ToInt();
                    }
                    else
                    {
                        strMyMenu.UniqueID = 0;
                    }

                    // A positive hide ID makes the new row start hidden; the last row is the one
                    // just added.
                    if (sItems[2].ToInt() > 0)
                    {
                        _grdMenu.Rows[_grdMenu.Rows.Count - 1].Visible = false;
                        _grdMenu.Rows[_grdMenu.Rows.Count - 1].Height = 0;
                        strMyMenu.HideUntilRequiredParentID = sItems[2].ToInt();
                    }
                    else
                    {
                        strMyMenu.HideUntilRequiredParentID = 0;
                    }


                    // Column 0 shows the caption from field 3.
                    _grdMenu[iCurrentRow, 0] = sItems[3];
                    strMyMenu.sNodeType = sItems[5].ToUpper();

                    // Node types other than MENU and FUNCTION still get a row, but it is not a
                    // tree node and has no image.
                    switch (sItems[5].ToUpper())
                    {
                        case "MENU":
                            _grdMenu.Rows[iCurrentRow].IsNode = true;
                            // The level from field 0 sets the row's depth in the outline, so the
                            // line order together with the levels defines the tree.
                            _grdMenu.Rows[iCurrentRow].Node.Level = sItems[0].ToInt();

                            _grdMenu.SetCellImage(iCurrentRow, 0, _imgList.Images[0]);
                            break;

                        case "FUNCTION":
                            _grdMenu.Rows[iCurrentRow].IsNode = true;
                            _grdMenu.Rows[iCurrentRow].Node.Level = sItems[0].ToInt();

                            _grdMenu.SetCellImage(iCurrentRow, 0, _imgList1.Images[0]);

                            // The function is optional. A FUNCTION row without field 6 gets an
                            // empty Function.
                            strMyMenu.Function = "";
                            if (sItems.Length > 6 && sItems[6].Length > 0) // Don't need a function if it's an edit
                                strMyMenu.Function = sItems[6];
                            
                            break;
                    }

                    // A tooltip needs at least nine fields; otherwise the ToolTip property stays
                    // unset.
                    if (sItems.Length > 8 && sItems[8].Length > 0)
                    {
                        strMyMenu.ToolTip = sItems[8];
                    }

                    // Stored last, after every field is filled, because assigning the struct to
                    // UserData boxes a copy, and later changes to strMyMenu would not reach the
                    // row.
                    _grdMenu.Rows[iCurrentRow].UserData = strMyMenu;
                }
            }
        }

        private void LoadPopUpMenu(string sFileName)        // _mnuPopup
        {
            string sFileText = clsMisc.ReadFileToString(sFileName, true);

            string[] sLines = Regex.Split(clsMisc.ReadFileToString(sFileName, true), "\r\n");

            AddPopupSubMenuItem(sLines, 0, 0, null);
        }

        /// <summary>
        /// Handles one line, then recurses to the next, carrying the previous item and its level.
        /// Field 0 is the level, field 1 the caption and field 5 an optional shortcut name. Level 0
        /// adds the item to the popup root and resets the level. A level equal to the carried one
        /// adds a sibling under the previous item's parent. Any other level nests under the
        /// previous item and raises the carried level by one. Example: levels 0, 1, 1 give one root
        /// item with two children.
        /// </summary>
        private void AddPopupSubMenuItem(string[] sLines, int iCurLine, int iCurLevel, MenuItem curItem)
        {
            if (iCurLine < sLines.Length && sLines[iCurLine].Trim().Length > 0 && sLines[iCurLine].Trim().Substring(0, 1) != "'")
            {
                // F1 doubles as the "no shortcut" marker, so no popup item can be given F1 itself.
                Shortcut myShortCut = Shortcut.F1;      // Default

                // Get rid of tabs and split on semi-colon
                sLines[iCurLine] = sLines[iCurLine].Replace("\t", "");
                string[] sItems = Regex.Split(sLines[iCurLine], ";");

                // A line with fewer than two fields shows a message and does not recurse, so no
                // later lines are added.
                if (sItems.Length < 2)
                {
                    MessageBox.Show("Error with popup menu entry - '" + sLines[iCurLine] + "'");
                }
                else
                {
                    if (sItems.Length > 5)
                    {
                        myShortCut = FindShortcutKey(sItems[5]);
                    }

                    MenuItem newMenu = null;

                    if (myShortCut != Shortcut.F1)
                    {
                        newMenu = new MenuItem(sItems[1], new EventHandler(grdDataShowPopup), myShortCut);
                    }
                    else
                    {
                        newMenu = new MenuItem(sItems[1], new EventHandler(grdDataShowPopup));
                    }

                    if (sItems[0].ToInt() == 0)     // Root level menus
                    {
                        _mnuPopup.MenuItems.Add(newMenu);
                        iCurLevel = 0;
                    }
                    else if (sItems[0].ToInt() == iCurLevel)
                    {
                        curItem.Parent.MenuItems.Add(newMenu);
                    }
                    else
                    {
                        curItem.MenuItems.Add(newMenu);
                        iCurLevel++;
                    }

                    curItem = newMenu;
                    iCurLine++;
                    AddPopupSubMenuItem(sLines, iCurLine, iCurLevel, curItem);
                }
            }
            else if (iCurLine < sLines.Length)      // Must be a comment
            {
                AddPopupSubMenuItem(sLines, ++iCurLine, iCurLevel, curItem);
            }
        }

        /// <summary>
        /// Only "CTRLA" maps to a real shortcut; any other text returns the F1 marker meaning no
        /// shortcut.
        /// </summary>
        private Shortcut FindShortcutKey(string sShortcut)
        {
            switch (sShortcut)
            {
                case "CTRLA":
                    return Shortcut.CtrlA;
                
                default:
                    return Shortcut.F1;
            }
        }

        /// <summary>
        /// The runner raises ProcessEventDataSelectAll with the directive the Select All button
        /// should run; each call replaces the previous one.
        /// </summary>
        private void StoreProcessEventSelectAll(ProcessDirective pd)
        {
            _EditEditSelectAll = pd;
        }

        /// <summary>
        /// Write-only route to the same field for code that holds the form instead of raising
        /// runner events.
        /// </summary>
        public ProcessDirective EditEditSelectAll
        {
            set
            {
                _EditEditSelectAll = value;
            }
        }

        /// <summary>
        /// Select None, Cancel and Process Selection follow the same pattern: an event handler and
        /// a write-only property both fill the single field read by the matching button.
        /// </summary>
        private void StoreProcessEventSelectNone(ProcessDirective pd)
        {
            _EditEditSelectNone = pd;
        }

        public ProcessDirective EditEditSelectNone
        {
            set
            {
                _EditEditSelectNone = value;
            }
        }

        private void StoreProcessEventCancel(ProcessDirective pd)
        {
            _EditEditCancel = pd;
        }

        public ProcessDirective EditEditCancel
        {
            set
            {
                _EditEditCancel = value;
            }
        }

        private void StoreProcessEventProcessSelection(ProcessDirective pd)
        {
            _EditEditProcessSelection = pd;
        }

        public ProcessDirective EditEditProcessSelection
        {
            set
            {
                _EditEditProcessSelection = value;
            }
        }

        /// <summary>
        /// Opens the tools dialog modally with the fixed config path. Its result is not acted on,
        /// and Dispose is called explicitly because a form shown with ShowDialog is not disposed
        /// when it closes.
        /// </summary>
        private void btnToolsForm_Click(object sender, EventArgs e)
        {
            frmTools tDlg = new frmTools(C_VALNOTEC3cfgFilename);       // DO NOT USE MODELESS DIALOG BOX!!

            if (tDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {

            }
            tDlg.Dispose();
        }

        /// <summary>
        /// Exit is refused while the runner's own IsWorking reports true; this form's _bIsWorking
        /// is not consulted here.
        /// </summary>
        private void btnToolsExit_Click(object sender, EventArgs e)
        {
            if (_cProcess.IsWorking)
            {
                MessageBox.Show("Please cancel the current process before trying to exit");
            }
            else
            {
                Application.Exit();
            }
        }

        /// <summary>
        /// While this stays null, the Select All button does nothing; once set, the directive is
        /// given the runner to act on.
        /// </summary>
        private ProcessDirective _EditEditSelectAll = null;
        private void btnEditEditSelectAll_Click(object sender, EventArgs e)
        {
            if (_EditEditSelectAll != null)
            {
                _EditEditSelectAll.RunProcess(_cProcess);
            }
        }

        private ProcessDirective _EditEditSelectNone = null;
        private void btnEditEditSelectNone_Click(object sender, EventArgs e)
        {
            if (_EditEditSelectNone != null)
            {
                _EditEditSelectNone.RunProcess(_cProcess);
            }
        }

        private ProcessDirective _EditEditCancel = null;
        private void btnEditEditCancel_Click(object sender, EventArgs e)
        {
            if (_EditEditCancel != null)
            {
                _EditEditCancel.RunProcess(_cProcess);
            }
        }

        private ProcessDirective _EditEditProcessSelection = null;
        private void btnEditEditProcessSelection_Click(object sender, EventArgs e)
        {
            if (_EditEditProcessSelection != null)
            {
                _EditEditProcessSelection.RunProcess(_cProcess);
            }
        }

        /// <summary>
        /// Locks the Edit and File tabs and the menu grid, swaps which auto button is enabled and
        /// starts a one-minute timer. The counter starts at 60 so the very first tick runs the job
        /// chain instead of waiting a full cycle.
        /// </summary>
        private void btnAutoProcessStartVALNOTECJobsToMYOB_Click(object sender, EventArgs e)
        {
            ribbonTabEdit.Enabled = false;
            ribbonTabFile.Enabled = false;

            _iTimerCounter = 60;
            _timTimer.Interval = 60000;        // 1 minute
            _timTimer.Start();

            // Reached by name through the ribbon's collections; it is the same button as the
            // btnAutoProcessStartVALNOTECJobsToMYOB field.
            ribbonMain.Tabs["ribbonTabAuto"].Groups["ribbonGroupAuto"].Items["btnAutoProcessStartVALNOTECJobsToMYOB"].Enabled = false;
            btnAutoProcessStopVALNOTECJobsToMYOB.Enabled = true;

            _grdMenu.Enabled = false;

            lblStatusBarText.Text = "Running Auto Mode";
            _bStopAutoMode = false;
        }

        /// <summary>
        /// Undoes what Start set up and raises _bStopAutoMode, which the tick handler tests before
        /// each step of its chain.
        /// </summary>
        private void btnAutoProcessStopVALNOTECJobsToMYOB_Click(object sender, EventArgs e)
        {
            ribbonTabEdit.Enabled = true;
            ribbonTabFile.Enabled = true;

            ribbonMain.Tabs["ribbonTabAuto"].Groups["ribbonGroupAuto"].Items["btnAutoProcessStartVALNOTECJobsToMYOB"].Enabled = true;
            btnAutoProcessStopVALNOTECJobsToMYOB.Enabled = false;

            _timTimer.Stop();
            _iTimerCounter = 0;

            _grdMenu.Enabled = true;

            lblStatusBarText.Text = "Auto Mode Stopped";
            _bStopAutoMode = true;
        }

        /// <summary>
        /// Ignored while busy. Between runs the counter climbs by one per tick. At 60, six runner
        /// calls go in a fixed order as two triples of part 1, first-column select-all and part 2,
        /// and each call is skipped once _bStopAutoMode is set. After a completed chain resets the
        /// counter to 0, the next chain starts on the 61st tick, about 61 minutes later with the
        /// one-minute interval.
        /// </summary>
        private void _timTimer_Tick(object sender, EventArgs e)
        {
            if (_bIsWorking)
                return;

            if (_iTimerCounter < 60)
            {
                _iTimerCounter++;
            }
            else
            {
                _bIsWorking = true;

                try
                {
                    if (!_bStopAutoMode)
                    {
                        // Auto steps pass the int 1 as the third argument, where menu clicks pass
                        // strings.
                        _cProcess.RunProcess(this, "COMPAREEBSCONTACTSTOMYOBCUSTOMERSPART1", 1);
                    }

                    if (!_bStopAutoMode)
                    {
                        _cProcess.RunProcess(this, "FIRSTCOLUMNSELECTALL", 1);
                    }

                    if (!_bStopAutoMode)
                    {
                        _cProcess.RunProcess(this, "COMPAREEBSCONTACTSTOMYOBCUSTOMERSPART2", 1);
                    }

                    if (!_bStopAutoMode)
                    {
                        // Re-applies the locked ribbon state and selects the Auto tab before the
                        // second triple of steps.
                        ribbonTabEdit.Enabled = false;
                        ribbonTabFile.Enabled = false;

                        ribbonTabAuto.Selected = true;
                        _cProcess.RunProcess(this, "COMPAREEBSJOBSTOMYOBSALESPART1", 1);
                    }

                    if (!_bStopAutoMode)
                    {
                        _cProcess.RunProcess(this, "FIRSTCOLUMNSELECTALL", 1);
                    }

                    if (!_bStopAutoMode)
                    {
                        _cProcess.RunProcess(this, "COMPAREEBSJOBSTOMYOBSALESPART2", 1);
                    }

                    if (!_bStopAutoMode)
                    {
                        ribbonTabEdit.Enabled = false;
                        ribbonTabFile.Enabled = false;

                        ribbonTabAuto.Selected = true;

                        lblStatusBarText.Text = "Running Auto Mode";

                        // Resetting to 0 here starts the next 60-tick wait. When auto mode has
                        // been stopped, the Stop handler resets the counter instead.
                        _iTimerCounter = 0;
                        _bIsWorking = false;
                    }
                }
                finally
                {
                    _bIsWorking = false;
                }
            }
        }

        /// <summary>
        /// Disposing the container also disposes the image lists, tooltip and timer that were
        /// created with it, before the base form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the ribbon, status bar and nested split containers. spcVertical holds spcLeft and
        /// spcRight, and each of those has a grid above a read-only text box. Layout is suspended
        /// while the controls are configured and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmrbnMain));
            stbMain = new C1StatusBar();
            DocumentModifiedLabel = new RibbonLabel();
            prbStatusBarProgressBar = new RibbonProgressBar();
            lblStatusBarText = new RibbonLabel();
            ribbonTabFile = new RibbonTab();
            RibbonGroupFile = new RibbonGroup();
            btnToolsForm = new RibbonButton();
            btnToolsExit = new RibbonButton();
            ribbonConfigToolBar1 = new RibbonConfigToolBar();
            ribbonApplicationMenu1 = new RibbonApplicationMenu();
            ribbonQat1 = new RibbonQat();
            ribbonMain = new C1Ribbon();
            ribbonTabEdit = new RibbonTab();
            RibbonGroupSelect = new RibbonGroup();
            btnEditEditSelectAll = new RibbonButton();
            btnEditEditSelectNone = new RibbonButton();
            RibbonGroupProcess = new RibbonGroup();
            btnEditEditCancel = new RibbonButton();
            btnEditEditProcessSelection = new RibbonButton();
            ribbonTabAuto = new RibbonTab();
            ribbonGroupAuto = new RibbonGroup();
            btnAutoProcessStartVALNOTECJobsToMYOB = new RibbonButton();
            btnAutoProcessStopVALNOTECJobsToMYOB = new RibbonButton();
            spcVertical = new SplitContainer();
            spcLeft = new SplitContainer();
            grdLeft = new C1FlexGrid();
            txtLeft = new TextBox();
            spcRight = new SplitContainer();
            grdRight = new C1FlexGrid();
            txtRight = new TextBox();
            _imgList1 = new ImageList(components);
            _imgList = new ImageList(components);
            _tpToolTip = new ToolTip(components);
            test1ToolStripMenuItem = new ToolStripMenuItem();
            deleteToolStripMenuItem = new ToolStripMenuItem();
            cancelToolStripMenuItem = new ToolStripMenuItem();
            _timTimer = new Timer(components);
            ((ISupportInitialize)stbMain).BeginInit();
            ((ISupportInitialize)ribbonMain).BeginInit();
            spcVertical.Panel1.SuspendLayout();
            spcVertical.Panel2.SuspendLayout();
            spcVertical.SuspendLayout();
            spcLeft.Panel1.SuspendLayout();
            spcLeft.Panel2.SuspendLayout();
            spcLeft.SuspendLayout();
            ((ISupportInitialize)grdLeft).BeginInit();
            spcRight.Panel1.SuspendLayout();
            spcRight.Panel2.SuspendLayout();
            spcRight.SuspendLayout();
            ((ISupportInitialize)grdRight).BeginInit();
            this.SuspendLayout();
            // 
            // stbMain
            // 
            stbMain.LeftPaneItems.Add(DocumentModifiedLabel);
            stbMain.LeftPaneItems.Add(prbStatusBarProgressBar);
            stbMain.LeftPaneItems.Add(lblStatusBarText);
            stbMain.Name = "stbMain";
            stbMain.RightPaneWidth = 100;
            stbMain.Text = "Ready";
            // 
            // DocumentModifiedLabel
            // 
            DocumentModifiedLabel.Name = "DocumentModifiedLabel";
            DocumentModifiedLabel.SmallImage = (Image)resources.GetObject("DocumentModifiedLabel.SmallImage");
            // 
            // prbStatusBarProgressBar
            // 
            prbStatusBarProgressBar.Name = "prbStatusBarProgressBar";
            // 
            // lblStatusBarText
            // 
            lblStatusBarText.Name = "lblStatusBarText";
            lblStatusBarText.Text = "StatusBarText";
            // 
            // ribbonTabFile
            // 
            ribbonTabFile.Groups.Add(RibbonGroupFile);
            ribbonTabFile.Name = "ribbonTabFile";
            ribbonTabFile.Text = "File";
            // 
            // RibbonGroupFile
            // 
            RibbonGroupFile.Items.Add(btnToolsForm);
            RibbonGroupFile.Items.Add(btnToolsExit);
            RibbonGroupFile.Name = "RibbonGroupFile";
            RibbonGroupFile.Text = "Tools";
            // 
            // btnToolsForm
            // 
            btnToolsForm.Name = "btnToolsForm";
            btnToolsForm.SmallImage = (Image)resources.GetObject("btnToolsForm.SmallImage");
            btnToolsForm.Text = "Tools";
            btnToolsForm.Click += new EventHandler(btnToolsForm_Click);
            // 
            // btnToolsExit
            // 
            btnToolsExit.Name = "btnToolsExit";
            btnToolsExit.SmallImage = (Image)resources.GetObject("btnToolsExit.SmallImage");
            btnToolsExit.Text = "Exit";
            btnToolsExit.Click += new EventHandler(btnToolsExit_Click);
            // 
            // ribbonConfigToolBar1
            // 
            ribbonConfigToolBar1.Name = "ribbonConfigToolBar1";
            // 
            // ribbonApplicationMenu1
            // 
            ribbonApplicationMenu1.Name = "ribbonApplicationMenu1";
            // 
            // ribbonQat1
            // 
            ribbonQat1.Name = "ribbonQat1";
            // 
            // ribbonMain
            // 
            ribbonMain.ApplicationMenuHolder = ribbonApplicationMenu1;
            ribbonMain.ConfigToolBarHolder = ribbonConfigToolBar1;
            ribbonMain.Name = "ribbonMain";
            ribbonMain.QatHolder = ribbonQat1;
            ribbonMain.Tabs.Add(ribbonTabFile);
            ribbonMain.Tabs.Add(ribbonTabEdit);
            ribbonMain.Tabs.Add(ribbonTabAuto);
            // 
            // ribbonTabEdit
            // 
            ribbonTabEdit.Groups.Add(RibbonGroupSelect);
            ribbonTabEdit.Groups.Add(RibbonGroupProcess);
            ribbonTabEdit.Name = "ribbonTabEdit";
            ribbonTabEdit.Text = "Edit";
            // 
            // RibbonGroupSelect
            // 
            RibbonGroupSelect.Items.Add(btnEditEditSelectAll);
            RibbonGroupSelect.Items.Add(btnEditEditSelectNone);
            RibbonGroupSelect.Name = "RibbonGroupSelect";
            RibbonGroupSelect.Text = "Select";
            // 
            // btnEditEditSelectAll
            // 
            btnEditEditSelectAll.Name = "btnEditEditSelectAll";
            btnEditEditSelectAll.SmallImage = (Image)resources.GetObject("btnEditEditSelectAll.SmallImage");
            btnEditEditSelectAll.Text = "Select All";
            btnEditEditSelectAll.Click += new EventHandler(btnEditEditSelectAll_Click);
            // 
            // btnEditEditSelectNone
            // 
            btnEditEditSelectNone.Name = "btnEditEditSelectNone";
            btnEditEditSelectNone.SmallImage = (Image)resources.GetObject("btnEditEditSelectNone.SmallImage");
            btnEditEditSelectNone.Text = "Select None";
            btnEditEditSelectNone.Click += new EventHandler(btnEditEditSelectNone_Click);
            // 
            // RibbonGroupProcess
            // 
            RibbonGroupProcess.Items.Add(btnEditEditCancel);
            RibbonGroupProcess.Items.Add(btnEditEditProcessSelection);
            RibbonGroupProcess.Name = "RibbonGroupProcess";
            RibbonGroupProcess.Text = "Process";
            // 
            // btnEditEditCancel
            // 
            btnEditEditCancel.Name = "btnEditEditCancel";
            btnEditEditCancel.SmallImage = (Image)resources.GetObject("btnEditEditCancel.SmallImage");
            btnEditEditCancel.Text = "Cancel";
            btnEditEditCancel.Click += new EventHandler(btnEditEditCancel_Click);
            // 
            // btnEditEditProcessSelection
            // 
            btnEditEditProcessSelection.Name = "btnEditEditProcessSelection";
            btnEditEditProcessSelection.SmallImage = (Image)resources.GetObject("btnEditEditProcessSelection.SmallImage");
            btnEditEditProcessSelection.Text = "Process Selection";
            btnEditEditProcessSelection.Click += new EventHandler(btnEditEditProcessSelection_Click);
            // 
            // ribbonTabAuto
            // 
            ribbonTabAuto.Groups.Add(ribbonGroupAuto);
            ribbonTabAuto.Name = "ribbonTabAuto";
            ribbonTabAuto.Text = "Auto";
            // 
            // ribbonGroupAuto
            // 
            ribbonGroupAuto.Items.Add(btnAutoProcessStartVALNOTECJobsToMYOB);
            ribbonGroupAuto.Items.Add(btnAutoProcessStopVALNOTECJobsToMYOB);
            ribbonGroupAuto.Name = "ribbonGroupAuto";
            ribbonGroupAuto.Text = "Auto Processes";
            // 
            // btnAutoProcessStartVALNOTECJobsToMYOB
            // 
            btnAutoProcessStartVALNOTECJobsToMYOB.Name = "btnAutoProcessStartVALNOTECJobsToMYOB";
            btnAutoProcessStartVALNOTECJobsToMYOB.SmallImage = (Image)resources.GetObject("btnAutoProcessStartVALNOTECJobsToMYOB.SmallImage");
            btnAutoProcessStartVALNOTECJobsToMYOB.Text = "Start VALNOTEC Jobs to MYOB";
            btnAutoProcessStartVALNOTECJobsToMYOB.Click += new EventHandler(btnAutoProcessStartVALNOTECJobsToMYOB_Click);
            // 
            // btnAutoProcessStopVALNOTECJobsToMYOB
            // 
            btnAutoProcessStopVALNOTECJobsToMYOB.Enabled = false;
            btnAutoProcessStopVALNOTECJobsToMYOB.Name = "btnAutoProcessStopVALNOTECJobsToMYOB";
            btnAutoProcessStopVALNOTECJobsToMYOB.SmallImage = (Image)resources.GetObject("btnAutoProcessStopVALNOTECJobsToMYOB.SmallImage");
            btnAutoProcessStopVALNOTECJobsToMYOB.Text = "Stop VALNOTEC Jobs To MYOB";
            btnAutoProcessStopVALNOTECJobsToMYOB.Click += new EventHandler(btnAutoProcessStopVALNOTECJobsToMYOB_Click);
            // 
            // spcVertical
            // 
            spcVertical.Dock = DockStyle.Fill;
            spcVertical.Location = new Point(0, 156);
            spcVertical.Name = "spcVertical";
            spcVertical.Panel1.Controls.Add(spcLeft);
            spcVertical.Panel2.Controls.Add(spcRight);
            spcVertical.Size = new Size(752, 368);
            spcVertical.SplitterDistance = 227;
            spcVertical.TabIndex = 27;
            // 
            // spcLeft
            // 
            spcLeft.Dock = DockStyle.Fill;
            spcLeft.Location = new Point(0, 0);
            spcLeft.Name = "spcLeft";
            spcLeft.Orientation = Orientation.Horizontal;
            spcLeft.Panel1.Controls.Add(grdLeft);
            spcLeft.Panel2.Controls.Add(txtLeft);
            spcLeft.Size = new Size(227, 368);
            spcLeft.SplitterDistance = 338;
            spcLeft.TabIndex = 34;
            // 
            // grdLeft
            // 
            grdLeft.ColumnInfo = "5,1,0,0,0,85,Columns:";
            grdLeft.Dock = DockStyle.Fill;
            grdLeft.Location = new Point(0, 0);
            grdLeft.Name = "grdLeft";
            grdLeft.Rows.DefaultSize = 17;
            grdLeft.Size = new Size(227, 338);
            grdLeft.StyleInfo = resources.GetString("grdLeft.StyleInfo");
            grdLeft.TabIndex = 19;
            grdLeft.Tree.Indent = 16;
            // 
            // txtLeft
            // 
            txtLeft.Dock = DockStyle.Fill;
            txtLeft.Location = new Point(0, 0);
            txtLeft.Multiline = true;
            txtLeft.Name = "txtLeft";
            txtLeft.ReadOnly = true;
            txtLeft.ScrollBars = ScrollBars.Both;
            txtLeft.Size = new Size(227, 26);
            txtLeft.TabIndex = 25;
            txtLeft.WordWrap = false;
            // 
            // spcRight
            // 
            spcRight.Dock = DockStyle.Fill;
            spcRight.Location = new Point(0, 0);
            spcRight.Name = "spcRight";
            spcRight.Orientation = Orientation.Horizontal;
            spcRight.Panel1.Controls.Add(grdRight);
            spcRight.Panel2.Controls.Add(txtRight);
            spcRight.Size = new Size(521, 368);
            spcRight.SplitterDistance = 338;
            spcRight.TabIndex = 35;
            // 
            // grdRight
            // 
            grdRight.AllowResizing = AllowResizingEnum.Both;
            grdRight.ColumnInfo = "5,1,0,0,0,85,Columns:";
            grdRight.Dock = DockStyle.Fill;
            grdRight.Location = new Point(0, 0);
            grdRight.Name = "grdRight";
            grdRight.Rows.DefaultSize = 17;
            grdRight.Size = new Size(521, 338);
            grdRight.TabIndex = 21;
            // 
            // txtRight
            // 
            txtRight.Dock = DockStyle.Fill;
            txtRight.Location = new Point(0, 0);
            txtRight.Multiline = true;
            txtRight.Name = "txtRight";
            txtRight.ReadOnly = true;
            txtRight.ScrollBars = ScrollBars.Both;
            txtRight.Size = new Size(521, 26);
            txtRight.TabIndex = 24;
            txtRight.WordWrap = false;
            // 
            // _imgList1
            // 
            _imgList1.ImageStream = (ImageListStreamer)resources.GetObject("_imgList1.ImageStream");
            _imgList1.TransparentColor = Color.Red;
            _imgList1.Images.SetKeyName(0, "");
            _imgList1.Images.SetKeyName(1, "");
            _imgList1.Images.SetKeyName(2, "");
            _imgList1.Images.SetKeyName(3, "");
            _imgList1.Images.SetKeyName(4, "");
            _imgList1.Images.SetKeyName(5, "");
            _imgList1.Images.SetKeyName(6, "");
            _imgList1.Images.SetKeyName(7, "");
            _imgList1.Images.SetKeyName(8, "");
            _imgList1.Images.SetKeyName(9, "");
            _imgList1.Images.SetKeyName(10, "");
            // 
            // _imgList
            // 
            _imgList.ImageStream = (ImageListStreamer)resources.GetObject("_imgList.ImageStream");
            _imgList.TransparentColor = Color.Red;
            _imgList.Images.SetKeyName(0, "");
            _imgList.Images.SetKeyName(1, "");
            _imgList.Images.SetKeyName(2, "");
            _imgList.Images.SetKeyName(3, "");
            _imgList.Images.SetKeyName(4, "");
            _imgList.Images.SetKeyName(5, "");
            _imgList.Images.SetKeyName(6, "");
            _imgList.Images.SetKeyName(7, "");
            _imgList.Images.SetKeyName(8, "");
            _imgList.Images.SetKeyName(9, "");
            _imgList.Images.SetKeyName(10, "");
            // 
            // test1ToolStripMenuItem
            // 
            test1ToolStripMenuItem.Name = "test1ToolStripMenuItem";
            test1ToolStripMenuItem.Size = new Size(117, 22);
            test1ToolStripMenuItem.Text = "Edit";
            // 
            // deleteToolStripMenuItem
            // 
            deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            deleteToolStripMenuItem.Size = new Size(117, 22);
            deleteToolStripMenuItem.Text = "Delete";
            // 
            // cancelToolStripMenuItem
            // 
            cancelToolStripMenuItem.Name = "cancelToolStripMenuItem";
            cancelToolStripMenuItem.Size = new Size(117, 22);
            cancelToolStripMenuItem.Text = "Cancel";
            // 
            // _timTimer
            // 
            _timTimer.Tick += new EventHandler(_timTimer_Tick);
            // 
            // frmrbnMain
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(752, 546);
            this.Controls.Add(spcVertical);
            this.Controls.Add(stbMain);
            this.Controls.Add(ribbonMain);
            this.Name = "frmrbnMain";
            this.Text = "VALNOTEC Preconstruction 2.0";
            this.Load += new EventHandler(frmrbnMain_Load);
            ((ISupportInitialize)stbMain).EndInit();
            ((ISupportInitialize)ribbonMain).EndInit();
            spcVertical.Panel1.ResumeLayout(false);
            spcVertical.Panel2.ResumeLayout(false);
            spcVertical.ResumeLayout(false);
            spcLeft.Panel1.ResumeLayout(false);
            spcLeft.Panel2.ResumeLayout(false);
            spcLeft.Panel2.PerformLayout();
            spcLeft.ResumeLayout(false);
            ((ISupportInitialize)grdLeft).EndInit();
            spcRight.Panel1.ResumeLayout(false);
            spcRight.Panel2.ResumeLayout(false);
            spcRight.Panel2.PerformLayout();
            spcRight.ResumeLayout(false);
            ((ISupportInitialize)grdRight).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
