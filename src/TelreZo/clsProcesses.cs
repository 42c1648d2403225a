/*
 * Runs the commands of a ribbon-driven WinForms window. The host first sets the ribbon, the grid,
 * the status-bar label and controls, and the clsMYOB helper through write-only properties. It then
 * calls RunProcess with a command name and optional arguments. RunProcess blocks re-entry with
 * _bIsWorking, locks the ribbon tabs, and then does one of three things: opens a client dialog,
 * runs an OLE DB query into the grid through LoadGridData and ShowGridData, or runs one step of a
 * two-step transfer. A first step fills the grid and raises the Process events with directives
 * naming further RunProcess cases. The second step or PROCESSCANCEL ends in
 * ProcessCompletionCleanUpAndReset, which clears the grid and the directives and restores the
 * tabs.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data;
using System.Data.SqlClient;
using C1.Win.C1Ribbon;
using Misc.Misc;

namespace TelreZo
{
	/// <summary>
	/// Description of clsProcesses.
	/// </summary>
	public class clsProcesses
	{
		private const String C_ClassName = "clsProcesses()";
		#region private variables
        /// <summary>
        /// Re-entry guard. It is true only while RunProcess runs, and the finally at the end of
        /// RunProcess clears it. Application.DoEvents and modal dialogs inside the branches let
        /// other UI events run, and a RunProcess call arriving during that time returns at once
        /// instead of nesting.
        /// </summary>
        private bool _bIsWorking = false;
        /// <summary>
        /// These references stay null until the host assigns the matching properties. RunProcess
        /// and its helpers use them without null checks, so they must all be set before the first
        /// command runs.
        /// </summary>
        private C1.Win.C1Ribbon.C1Ribbon _ribbonMain = null;
        private C1.Win.C1FlexGrid.C1FlexGrid _grdData = null;
        private TextBox _txtData = null;
        private SplitContainer _spcTextMenu = null;
        private SplitContainer _spcTextData = null;
        private RibbonLabel _lblStatusBarText = null;
        private RibbonProgressBar _prbProgressBar = null;
        /// <summary>
        /// Does the MYOB/VALNOTEC work for the transfer branches. The import Part1 calls return an
        /// int, and only 0 takes the branch that raises directives. For the Part2 calls, any value
        /// above 0 makes RunProcess show an error message.
        /// </summary>
        private clsMYOB _cMYOB = null;
 		#endregion
		#region events
        /// <summary>
        /// Raised with the arguments -1 and true when a transfer finishes, is cancelled, or fails
        /// in its first step. How those values are used is up to the subscriber.
        /// </summary>
        public event MenuEventHandler MenuItemShowEvent;	
		/// <summary>
		/// Each Process event is raised with a ProcessDirective carrying a command name during a
		/// first step. ProcessCompletionCleanUpAndReset raises it with null. All four are invoked
		/// without a null check, so handlers must be attached before any transfer command runs.
		/// </summary>
		public event ProcessEventHandler ProcessEventDataSelectAll;
		public event ProcessEventHandler ProcessEventDataSelectNone;
        public event ProcessEventHandler ProcessEventCancel;
        public event ProcessEventHandler ProcessEventProcessSelection;  
		#endregion
		#region public properties
        /// <summary>
        /// Read-only view of the guard, so callers can tell whether a command is still inside
        /// RunProcess.
        /// </summary>
        public bool IsWorking
        {
            get { return _bIsWorking; }
        }
        /// <summary>
        /// The setters below only store the reference. Nothing is validated or wired up until
        /// RunProcess uses it.
        /// </summary>
        public C1.Win.C1Ribbon.C1Ribbon ribbonMain
        {
            set { _ribbonMain = value; }
        }
        public C1.Win.C1FlexGrid.C1FlexGrid grdData
        {
            set { _grdData = value; }
        }
        public TextBox txtData
        {
            set { _txtData = value; }
        }
        public SplitContainer spcTextMenu
        {
            set { _spcTextMenu = value; }
        }
        public SplitContainer spcTextData
        {
            set { _spcTextData = value; }
        }
        public RibbonLabel lblStatusBarText
        {
            set { _lblStatusBarText = value; }
        }
        public RibbonProgressBar prbProgressBar
        {
            set { _prbProgressBar = value; }
        }
        public clsMYOB cMYOB
        {
            set { _cMYOB = value; }
        }
		#endregion
		#region private methods
		#endregion
		#region public methods
        /// <summary>
        /// sProcess picks the command. fCallingForm is the owner for the client dialogs and can be
        /// null. olist[0] is read by CLIENTADD, the COMPARE steps, FIRSTCOLUMNSELECTALL and
        /// PROCESSCANCEL. Those commands need at least one argument; with none, indexing olist
        /// throws and only the finally runs.
        /// </summary>
        public void RunProcess(IWin32Window fCallingForm, String sProcess, params object[] olist)
        {
            //Process control
            if (_bIsWorking) return;  //This avoids the commands being run twice or more
            //If _bIsWorking, exit the event. 
            //Make sure that this is not set to false anywhere in any of these menu handling events as it will mess it up.
            _bIsWorking = true; //Working - this is set first in the event as its the only thing that sets this to true. The delegate is set false next to last
            //Our process for setting the status bar to red etc does not work here because the next set of actions can be very longwinded, this should be set to transparent and blank by the next event
            //Hide progress bar
            _prbProgressBar.Visible = false;
            //Disable ribbon tabs initially, re-enable them later
            _ribbonMain.Tabs["ribbonTabFile"].Enabled = false;
            // The Edit tab is hidden rather than disabled. The branches that open a selection step
            // make it visible and selected again.
            _ribbonMain.Tabs["ribbonTabEdit"].Visible = false;
            _ribbonMain.Tabs["ribbonTabAuto"].Enabled = false;

            // Command names are compared after upper-casing, so callers may pass any case. An
            // unmatched name falls to the default branch and only reports it. The File and Auto
            // tabs were disabled and the Edit tab hidden above; a branch that leaves no Edit step
            // open enables them again itself, the others through ProcessCompletionCleanUpAndReset.
            try
            {
                // sProcess must not be null. ToUpper would throw here, and only the finally would
                // run, leaving the File and Auto tabs disabled.
                switch (sProcess.ToUpper())
                {
                    // Opens the client form to add a record. The dialog result is ignored, and the
                    // form is disposed in the finally whether ShowDialog returns or throws.
                    case "CLIENTADD":
                        frmClient f1 = new frmClient();
                        try
                        {
                            f1.RunMode = frmClient.eRunMode.New;
                            // olist[0] is parsed with int.Parse. For example, "1" selects Company,
                            // while "0" or any other whole number selects Individual. Text that is
                            // not a number throws FormatException before the dialog opens.
                            f1.AddMode = int.Parse(olist[0].ToString()) == 1 ? frmClient.eAddMode.Company : frmClient.eAddMode.Individual;
                            // Record 0 is passed because a new client has no existing row.
                            f1.curRecord = 0;
                            if (f1.ShowDialog(fCallingForm) == DialogResult.OK)
                            {
                            }
                            f1.Dispose();
                        }
                        finally
                        {
                            if (f1 != null) f1.Dispose();
                        }
                        _ribbonMain.Tabs["ribbonTabFile"].Enabled = true;
                        _ribbonMain.Tabs["ribbonTabAuto"].Enabled = true;
                        _bIsWorking = false;
                        break;
                    case "CLIENTEDIT":
                        {
                            // Unlike add and delete, editing sets a wait cursor and a red status
                            // caption while the dialog is open, and clears both afterwards.
                            Cursor.Current = Cursors.WaitCursor;
                            _lblStatusBarText.Text = "Edit Client";
                            _lblStatusBarText.ForeColorOuter = Color.FromName("Red");
                            frmClient f1edit = new frmClient();
                            try
                            {
                                f1edit.RunMode = frmClient.eRunMode.Edit;
                                // The record key comes from column 0 of the current grid row. The
                                // list queries put fldlngBranchUniqueID there, and ShowGridData
                                // hides it without removing it. The unboxing cast needs the cell
                                // to hold an Int32, otherwise it throws InvalidCastException.
                                f1edit.curRecord = (int)_grdData[_grdData.Row, 0];
                                if (f1edit.ShowDialog(fCallingForm) == DialogResult.OK)
                                {
                                }
                                f1edit.Dispose();
                            }
                            finally
                            {
                                if (f1edit != null) f1edit.Dispose();
                            }
                            _lblStatusBarText.ForeColorOuter = Color.FromName("transparent");
                            _lblStatusBarText.Text = "";
                            Cursor.Current = Cursors.Default;
                            _ribbonMain.Tabs["ribbonTabFile"].Enabled = true;
                            _ribbonMain.Tabs["ribbonTabAuto"].Enabled = true;
                            _bIsWorking = false;
                            break;
                        }
                    // Same pattern as add, in Delete mode, using the key from column 0 of the
                    // selected row. No status text or cursor change is made.
                    case "CLIENTDELETE":
                        frmClient f1del = new frmClient();
                        try
                        {
                            f1del.RunMode = frmClient.eRunMode.Delete;
                            f1del.curRecord = (int)_grdData[_grdData.Row, 0];
                            if (f1del.ShowDialog(fCallingForm) == DialogResult.OK)
                            {
                            }
                            f1del.Dispose();
                        }
                        finally
                        {
                            if (f1del != null) f1del.Dispose();
                        }
                        _ribbonMain.Tabs["ribbonTabFile"].Enabled = true;
                        _ribbonMain.Tabs["ribbonTabAuto"].Enabled = true;
                        _bIsWorking = false;
                        break;
                    // Lists company clients. It collapses the second panel of _spcTextData, shows
                    // a red Loading caption, and calls DoEvents so both repaint before the query
                    // blocks the UI thread.
                    case "LISTCLIENTSCOMPANY":
                        {
                            // set mouse
                            Cursor.Current = Cursors.WaitCursor;
                            _lblStatusBarText.Text = "Loading...";
                            _lblStatusBarText.ForeColorOuter = Color.FromName("Red");
                            _spcTextData.Panel2Collapsed = true;
                            Application.DoEvents();
                            //not rigid or best performance but works.
                            String szSQLGetData = "SELECT fldlngBranchUniqueID, fldtxtCompanyName AS [Company Name], fldtxtTradingName AS [Trading Name], fldtxtPhone AS Phone, fldtxtOtherName AS [Other Name], fldtxtTitle AS Title FROM tblMailAddr ";
                            szSQLGetData += " WHERE fldintDeleted = 0 AND fldintCompany <> 0";
                            szSQLGetData += " ORDER BY fldtxtCompanyName";
                            OleDbDataAdapter da;
                            // The connection string is read from the VALNOTECConnectionString key
                            // in the TelreZo section of the file that VALNOTEC3ConfigFile returns.
                            // Fill opens and closes the connection itself.
                            da = new OleDbDataAdapter(szSQLGetData, clsMisc.Instance.IniReadValue("TelreZo", "VALNOTECConnectionString", clsMisc.Instance.VALNOTEC3ConfigFile()));
                            LoadGridData(da);
                            _lblStatusBarText.ForeColorOuter = Color.FromName("transparent");
                            _lblStatusBarText.Text = "";
                            Cursor.Current = Cursors.Default;
                            _ribbonMain.Tabs["ribbonTabFile"].Enabled = true;
                            _ribbonMain.Tabs["ribbonTabAuto"].Enabled = true;
                            _bIsWorking = false;
                            break;
                        }
                    // Mirrors the company list, filtered on fldintIndividual and sorted by
                    // customer name. Its grid has one column fewer because no trading name is
                    // selected.
                    case "LISTCLIENTSINDIVIDUALS":
                        {
                            // set mouse
                            Cursor.Current = Cursors.WaitCursor;
                            _lblStatusBarText.Text = "Loading...";
                            _lblStatusBarText.ForeColorOuter = Color.FromName("Red");
                            _spcTextData.Panel2Collapsed = true;
                            Application.DoEvents();
                            //not rigid or best performance but works.
                            String szSQLGetData = "SELECT fldlngBranchUniqueID, fldtxtCustomerName AS [Customer Name], fldtxtPhone AS Phone, fldtxtOtherName AS [Other Name], fldtxtTitle AS Title FROM tblMailAddr ";
                            szSQLGetData += " WHERE fldintDeleted = 0 AND fldintIndividual <> 0";
                            szSQLGetData += " ORDER BY fldtxtCustomerName";
                            OleDbDataAdapter da;
                            da = new OleDbDataAdapter(szSQLGetData, clsMisc.Instance.IniReadValue("TelreZo", "VALNOTECConnectionString", clsMisc.Instance.VALNOTEC3ConfigFile()));
                            LoadGridData(da);
                            _lblStatusBarText.ForeColorOuter = Color.FromName("transparent");
                            _lblStatusBarText.Text = "";
                            Cursor.Current = Cursors.Default;
                            _ribbonMain.Tabs["ribbonTabFile"].Enabled = true;
                            _ribbonMain.Tabs["ribbonTabAuto"].Enabled = true;
                            _bIsWorking = false;
                            break;
                        }
                    // First step of the sales import. Part1 runs on a grid reset by
                    // SetGridDefaults. A result of 0 publishes only the cancel and process
                    // directives, so the Select group of the Edit tab is hidden.
                    // ProcessCompletionCleanUpAndReset shows that group again at the end.
                    case "EBSIMPORTMYOBSALESALL":
                        _lblStatusBarText.Text = "Loading ...";
                        Application.DoEvents();
                        SetGridDefaults();
                        if (_cMYOB.VALNOTECImportMYOBSalesAllToVALNOTECPart1() == 0)
                        {
                            // The process directive names EBSIMPORTMYOBSALESALLPROCESS, the case
                            // below that runs Part2.
                            ProcessEventCancel.Invoke(new ProcessDirective(null, "PROCESSCANCEL", ""));
                            ProcessEventProcessSelection.Invoke(new ProcessDirective(null, "EBSIMPORTMYOBSALESALLPROCESS", ""));
                            _ribbonMain.Tabs["ribbonTabEdit"].Visible = true;
                            _ribbonMain.Tabs["ribbonTabEdit"].Groups["RibbonGroupSelect"].Visible = false;
                            _ribbonMain.Tabs["ribbonTabEdit"].Selected = true;
                            MessageBox.Show("All new sales in MYOB have been loaded to the grid.\r\n" +
                                "Please use the buttons on the toolbar to cancel or process these records in to VALNOTEC.");
                        }
                        else
                        {
                            // Failure path: the grid is cleared and the File and Auto tabs are
                            // re-enabled here. The Edit tab stays hidden because no selection step
                            // is open.
                            MessageBox.Show("Process error.");
                            MenuItemShowEvent(-1, true);
                            _grdData.DataSource = null;
                            _grdData.Rows.Count = 0;
                            _ribbonMain.Tabs["ribbonTabFile"].Enabled = true;
                            _ribbonMain.Tabs["ribbonTabAuto"].Enabled = true;
                        }
                        _bIsWorking = false;
                        break;
                    // Second step. The return value of Part2 is not checked. The grid is cleared
                    // before the reset, and the message comes last so the ribbon is already
                    // restored while it shows.
                    case "EBSIMPORTMYOBSALESALLPROCESS":
                        _cMYOB.VALNOTECImportMYOBSalesAllToVALNOTECPart2();
                        _grdData.DataSource = null;
                        _grdData.Rows.Count = 0;
                        ProcessCompletionCleanUpAndReset();
                        _bIsWorking = false;
                        MessageBox.Show("Process completed.");
                        break;

                    // Customer import first step. It follows the sales import exactly, with the
                    // Customers Part1 call and the EBSIMPORTMYOBCUSTOMERSALLPROCESS directive.
                    case "EBSIMPORTMYOBCUSTOMERSALL":
                        _lblStatusBarText.Text = "Loading ...";
                        Application.DoEvents();
                        SetGridDefaults();
                        if (_cMYOB.VALNOTECImportMYOBCustomersAllPart1() == 0)
                        {
                            ProcessEventCancel.Invoke(new ProcessDirective(null, "PROCESSCANCEL", ""));
                            ProcessEventProcessSelection.Invoke(new ProcessDirective(null, "EBSIMPORTMYOBCUSTOMERSALLPROCESS", ""));
                            _ribbonMain.Tabs["ribbonTabEdit"].Visible = true;
                            _ribbonMain.Tabs["ribbonTabEdit"].Groups["RibbonGroupSelect"].Visible = false;
                            _ribbonMain.Tabs["ribbonTabEdit"].Selected = true;
                            MessageBox.Show("All new customers in MYOB have been loaded to the grid.\r\n" +
                                "Please use the buttons on the toolbar to cancel or process these records in to VALNOTEC.");
                        }
                        else
                        {
                            MessageBox.Show("Process error.");
                            MenuItemShowEvent(-1, true);
                            _grdData.DataSource = null;
                            _grdData.Rows.Count = 0;
                            _ribbonMain.Tabs["ribbonTabFile"].Enabled = true;
                            _ribbonMain.Tabs["ribbonTabAuto"].Enabled = true;
                        }
                        // This branch does not clear _bIsWorking itself; the finally after the
                        // switch still runs.
                        break;
                    // Customer import second step, the same as the sales second step but calling
                    // the Customers Part2.
                    case "EBSIMPORTMYOBCUSTOMERSALLPROCESS":
                        _cMYOB.VALNOTECImportMYOBCustomersAllPart2();
                        _grdData.DataSource = null;
                        _grdData.Rows.Count = 0;
                        ProcessCompletionCleanUpAndReset();
                        _bIsWorking = false;
                        MessageBox.Show("Process completed.");
                        break;
                
                    // Contacts-to-MYOB first step. olist[0] chooses the tab handling below. In the
                    // manual case, the four directives let the user tick rows and run the second
                    // step.
                    case "COMPAREEBSCONTACTSTOMYOBCUSTOMERSPART1":
                        //olist[0] (Int) - 0 is manual, 1 is auto (this is important!)
                        _lblStatusBarText.Text = "Loading ...";
                        Application.DoEvents();
                        SetGridDefaults();
                        _cMYOB.CompareVALNOTECContactsToMYOBCustomersPart1(olist[0].ToInt());  //this always loads the grid, only if auto will it call the part2
                        //Check that there are rows
                        if (_grdData.Rows.Count > 1)
                        {
                            ProcessEventDataSelectAll.Invoke(new ProcessDirective(null, "FIRSTCOLUMNSELECTALL", ""));
                            ProcessEventDataSelectNone.Invoke(new ProcessDirective(null, "FIRSTCOLUMNSELECTNONE", ""));
                            ProcessEventCancel.Invoke(new ProcessDirective(null, "PROCESSCANCEL", ""));
                            ProcessEventProcessSelection.Invoke(new ProcessDirective(null, "COMPAREEBSCONTACTSTOMYOBCUSTOMERSPART2", ""));
                            // Manual mode shows the Edit tab with its message. Auto mode only
                            // re-enables and selects the Auto tab, so the File tab stays disabled
                            // until the cleanup.
                            if (olist[0].ToInt() == 0)
                            {
                                _ribbonMain.Tabs["ribbonTabEdit"].Visible = true;
                                _ribbonMain.Tabs["ribbonTabEdit"].Selected = true;
                                MessageBox.Show("All new Contacts (Mail addresses) in VALNOTEC that are NOT in MYOB have been loaded to the grid.\r\n" +
                                    "Please use the buttons on the toolbar to select and process these records in to MYOB.");
                            }
                            else
                            {
                                _ribbonMain.Tabs["ribbonTabAuto"].Enabled = true;
                                _ribbonMain.Tabs["ribbonTabAuto"].Selected = true;
                            }
                        }
                        else
                        {
                            if (olist[0].ToInt() == 0)
                            {
                                MessageBox.Show("There were no new Contacts (Mail addresses) in VALNOTEC that do not already exist in MYOB.");
                            }
                            // The guard is cleared first so that the nested RunProcess call is not
                            // rejected at entry. The argument "1" makes PROCESSCANCEL skip its
                            // question and reset straight away.
                            _bIsWorking = false;
                            RunProcess(null, "PROCESSCANCEL", "1"); //do this to cleanup and cancel
                        }
                        Application.DoEvents();
                        _bIsWorking = false;
                        break;
         
                    // Ticks the first-column checkbox of every data row, starting at 1 to skip the
                    // header. Each row is scrolled into view and DoEvents repaints it. For
                    // example, with 4 rows, the loop runs for rows 1 to 3 and shows "Processing
                    // Row 2 of 3" on the second pass.
                    case "FIRSTCOLUMNSELECTALL":
                        for (int i = 1; i < _grdData.Rows.Count; i++)
                        {
                            _lblStatusBarText.Text = "Processing Row " + i.ToString() + " of " + (_grdData.Rows.Count - 1).ToString();
                            _grdData.ShowCell(i, 0);
                            Application.DoEvents();
                            _grdData.SetCellCheck(i, 0, C1.Win.C1FlexGrid.CheckEnum.Checked);
                        }
                        // olist[0] decides which tab is shown afterwards. With 0, the Edit tab is
                        // shown and selected; with any other value, the Auto tab is enabled and
                        // selected.
                        if (olist[0].ToInt() == 0)
                        {
                            _ribbonMain.Tabs["ribbonTabEdit"].Visible = true;
                            _ribbonMain.Tabs["ribbonTabEdit"].Selected = true;
                        }
                        else
                        {
                            _ribbonMain.Tabs["ribbonTabAuto"].Enabled = true;
                            _ribbonMain.Tabs["ribbonTabAuto"].Selected = true;
                        }
                        _lblStatusBarText.Text = "Done";
                        Application.DoEvents();
                        _bIsWorking = false;
                        break;
                    // Clears the ticks the same way. It does not read olist, and it always returns
                    // to the Edit tab.
                    case "FIRSTCOLUMNSELECTNONE":
                        for (int i = 1; i < _grdData.Rows.Count; i++)
                        {
                            _lblStatusBarText.Text = "Processing Row " + i.ToString() + " of " + (_grdData.Rows.Count - 1).ToString();
                            _grdData.ShowCell(i, 0);
                            Application.DoEvents();
                            _grdData.SetCellCheck(i, 0, C1.Win.C1FlexGrid.CheckEnum.Unchecked);
                        }
                        _ribbonMain.Tabs["ribbonTabEdit"].Visible = true;
                        _ribbonMain.Tabs["ribbonTabEdit"].Selected = true;
                        _lblStatusBarText.Text = "Done";
                        Application.DoEvents();
                        _bIsWorking = false;
                        break;

                    // Second step for contacts. olist[0] passes the manual or auto mode through,
                    // and the reset runs whatever Part2 did.
                    case "COMPAREEBSCONTACTSTOMYOBCUSTOMERSPART2":
                        _cMYOB.CompareVALNOTECContactsToMYOBCustomersPart2(olist[0].ToInt());
                        ProcessCompletionCleanUpAndReset();
                        _bIsWorking = false;
                        break;

                    // MYOB-cards-to-VALNOTEC first step. With 1, the branch raises no directives
                    // and changes no tabs after Part1. With any other value, it publishes all four
                    // directives and explains the row colours.
                    case "COMPAREMYOBCUSTOMERSTOEBSMAILADDRPART1":  //This grids the data, if auto, it also moves on
                        _lblStatusBarText.Text = "Loading ...";
                        Application.DoEvents();
                        SetGridDefaults();
                        _cMYOB.CompareMYOBCustomersToVALNOTECMailAddrPart1(olist[0].ToInt());
                        if (olist[0].ToInt() == 1)
                        {
                            //Auto
                        }
                        else
                        {
                            //Manual
                            ProcessEventDataSelectAll.Invoke(new ProcessDirective(null, "FIRSTCOLUMNSELECTALL", ""));
                            ProcessEventDataSelectNone.Invoke(new ProcessDirective(null, "FIRSTCOLUMNSELECTNONE", ""));
                            ProcessEventCancel.Invoke(new ProcessDirective(null, "PROCESSCANCEL", ""));
                            ProcessEventProcessSelection.Invoke(new ProcessDirective(null, "COMPAREMYOBCUSTOMERSTOEBSMAILADDRPART2", ""));
                            _ribbonMain.Tabs["ribbonTabEdit"].Visible = true;
                            _ribbonMain.Tabs["ribbonTabEdit"].Selected = true;
                            MessageBox.Show("All new MYOB Cards that are not already in VALNOTEC have been loaded to the grid.\r\n" +
                                "Please use the buttons on the toolbar to select and process these records in to VALNOTEC.\r\n" +
                                "\tNote: The rows highlighted in Red (If any) do not have a valid address\r\n" +
                                "\tThe rows highlighted in Light Blue (If any) are OK in VALNOTEC but MYOB has this VALNOTEC ID assigned to a different Card\r\n" +
                                "\t\tThe program will attempt to resolve this problem if it is selected for import,\r\n" +
                                "\tThe rows highlighted in Light yellow (If any) have the MYOB card ID already in VALNOTEC,\r\n" +
                                "\ttherefore these records will NOT be sent to MYOB (even if ticked).");
                        }
                        _bIsWorking = false;
                        break;
                    // Second step for the cards. The mode is passed on, and the reset follows
                    // unconditionally.
                    case "COMPAREMYOBCUSTOMERSTOEBSMAILADDRPART2":  
                        _cMYOB.CompareMYOBCustomersToVALNOTECMailAddrPart2(olist[0].ToInt());
                        ProcessCompletionCleanUpAndReset();
                        _bIsWorking = false;
                        break;

                    // Jobs-to-sales first step. The four directives are raised whether or not
                    // Part1 produced any rows, then olist[0] chooses between the Edit tab (0) and
                    // the Auto tab.
                    case "COMPAREEBSJOBSTOMYOBSALESPART1":
                        _lblStatusBarText.Text = "Loading ...";
                        Application.DoEvents();
                        SetGridDefaults();
                        _cMYOB.CompareVALNOTECJobsToMYOBSalesPart1(olist[0].ToInt());
                        ProcessEventDataSelectAll.Invoke(new ProcessDirective(null, "FIRSTCOLUMNSELECTALL", ""));
                        ProcessEventDataSelectNone.Invoke(new ProcessDirective(null, "FIRSTCOLUMNSELECTNONE", ""));
                        ProcessEventCancel.Invoke(new ProcessDirective(null, "PROCESSCANCEL", ""));
                        ProcessEventProcessSelection.Invoke(new ProcessDirective(null, "COMPAREEBSJOBSTOMYOBSALESPART2", ""));
                        if (olist[0].ToInt() == 0)
                        {
                            _ribbonMain.Tabs["ribbonTabEdit"].Visible = true;
                            _ribbonMain.Tabs["ribbonTabEdit"].Selected = true;
                            MessageBox.Show("All new VALNOTEC jobs that are not already in MYOB have been loaded to the grid.\r\n" +
                                "Please use the buttons on the toolbar to select and process these records in to MYOB.\r\n" +
                                "Note: The rows highlighted in Red (If any) do not have the 'Invoice To' in MYOB yet,\r\n" +
                                "\tThe rows highlighted in Light Blue (If any) do not have a MYOB Service Code,\r\n" +
                                "\tThe rows highlighted in Light yellow (If any) have an incorrect Quantity or Unit price\r\n" +
                                "\ttherefore these records will NOT be sent to MYOB (even if ticked).");
                        }
                        else
                        {
                            _ribbonMain.Tabs["ribbonTabAuto"].Enabled = true;
                            _ribbonMain.Tabs["ribbonTabAuto"].Selected = true;
                        }
                        _bIsWorking = false;
                        break;
                    case "COMPAREEBSJOBSTOMYOBSALESPART2":
                        // A Part2 result above 0 counts as an error and shows an abort message.
                        // The cleanup still runs afterwards in both cases.
                        if (_cMYOB.CompareVALNOTECJobsToMYOBSalesPart2(olist[0].ToInt()) > 0)
                        {
                            MessageBox.Show("An Error was encountered while sending VALNOTEC jobs to MYOB. Process aborted!");
                        }
                        ProcessCompletionCleanUpAndReset();
                        _bIsWorking = false;
                        break;

                    // Treatment codes first step. Part1 takes no mode, but olist[0] is still read
                    // to choose the tab, so an argument is required.
                    case "COMPAREMYOBTREATMENTCODESWITHEBSPART1":
                        _lblStatusBarText.Text = "Loading ...";
                        Application.DoEvents();
                        SetGridDefaults();
                        _cMYOB.CompareMYOBTreatmentCodesWithVALNOTECPart1();
                        ProcessEventDataSelectAll.Invoke(new ProcessDirective(null, "FIRSTCOLUMNSELECTALL", ""));
                        ProcessEventDataSelectNone.Invoke(new ProcessDirective(null, "FIRSTCOLUMNSELECTNONE", ""));
                        ProcessEventCancel.Invoke(new ProcessDirective(null, "PROCESSCANCEL", ""));
                        ProcessEventProcessSelection.Invoke(new ProcessDirective(null, "COMPAREMYOBTREATMENTCODESWITHEBSPART2", ""));
                        if (olist[0].ToInt() == 0)
                        {
                            _ribbonMain.Tabs["ribbonTabEdit"].Visible = true;
                            _ribbonMain.Tabs["ribbonTabEdit"].Selected = true;
                            MessageBox.Show("All treatment codes in MYOB have been loaded to the grid.\r\n" +
                                "Please use the buttons on the toolbar to select and process these records in to MYOB.\r\n" +
                                "Note: The rows highlighted in Red (If any) are already in VALNOTEC\r\n" +
                                "\ttherefore these records will NOT be sent to VALNOTEC (even if ticked).");
                        }
                        else
                        {
                            _ribbonMain.Tabs["ribbonTabAuto"].Enabled = true;
                            _ribbonMain.Tabs["ribbonTabAuto"].Selected = true;
                        }
                        _bIsWorking = false;
                        break;
                    // Treatment codes second step. olist is not read, and a result above 0 is
                    // reported as an error before the reset.
                    case "COMPAREMYOBTREATMENTCODESWITHEBSPART2":
                        if (_cMYOB.CompareMYOBTreatmentCodesWithVALNOTECPart2() > 0)
                        {
                            MessageBox.Show("An Error was encountered while sending MYOB treatment codes to VALNOTEC. Process aborted!");
                        }
                        ProcessCompletionCleanUpAndReset();
                        _bIsWorking = false;
                        break;

                    // Cancels an open two-step process. With olist[0] equal to 1, the default of
                    // Yes stands. Otherwise a Yes/No question is asked, with Yes as the default
                    // button.
                    case "PROCESSCANCEL":
                        DialogResult option = DialogResult.Yes;
                        // The argument is turned into text before conversion. For example, the "1"
                        // passed by the contacts branch converts to 1 and skips the question.
                        if (olist[0].ToString().ToInt()== 1)
                        {
                            //auto, just force it
                        }
                        else
                        {
                            option = MessageBox.Show("Do you wish to cancel the current process?", "Cancel Process", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, 0);
                        }
                        // Yes clears the grid and resets everything. No only shows the Edit tab
                        // again, because the entry code hid it, so the selection step can go on
                        // with the File and Auto tabs still disabled.
                        if (option == DialogResult.Yes)
                        {
                            _grdData.DataSource = null;
                            _grdData.Rows.Count = 0;
                            _lblStatusBarText.Text = "Done";
                            Application.DoEvents();
                            ProcessCompletionCleanUpAndReset();
                        }
                        else
                        {
                            _ribbonMain.Tabs["ribbonTabEdit"].Visible = true;
                            _ribbonMain.Tabs["ribbonTabEdit"].Selected = true;
                        }
                        _bIsWorking = false;
                        break;
                    // Test hook. It resets the grid, calls the helper's test method, and
                    // re-enables the File and Auto tabs. The finally clears the guard.
                    case "DEVELOPERONLYSHORTTERMTESTING":
                        _lblStatusBarText.Text = "Loading ...";
                        Application.DoEvents();
                        SetGridDefaults();
                        _cMYOB.DEVELOPERONLYShortTermTesting();
                        _ribbonMain.Tabs["ribbonTabFile"].Enabled = true;
                        _ribbonMain.Tabs["ribbonTabAuto"].Enabled = true;
                        break;
                    default:
                        MessageBox.Show("Unknown command - " + sProcess.ToUpper());
                        _ribbonMain.Tabs["ribbonTabFile"].Enabled = true;
                        _ribbonMain.Tabs["ribbonTabAuto"].Enabled = true;
                        break;
                }
            }
            finally
            {
                // Every path ends with the guard cleared, including unknown commands and a command
                // that fails. RunProcess can then start again once this call returns.
                _bIsWorking = false;
            }
        }
        #endregion
        /// <summary>
        /// Ends a two-step process. It passes null to each Process event in place of the directives
        /// raised by the first steps. It then shows the Select group again for the next import,
        /// hides the Edit tab, enables the File and Auto tabs, selects File, and clears the grid
        /// and the status text. It also clears the guard, which matches the finally in RunProcess.
        /// </summary>
        private void ProcessCompletionCleanUpAndReset()
        {
            ProcessEventDataSelectAll.Invoke(null);
            ProcessEventDataSelectNone.Invoke(null);
            ProcessEventCancel.Invoke(null);
            ProcessEventProcessSelection.Invoke(null);
            _ribbonMain.Tabs["ribbonTabEdit"].Groups["RibbonGroupSelect"].Visible = true;
            _ribbonMain.Tabs["ribbonTabFile"].Enabled = true;
            _ribbonMain.Tabs["ribbonTabEdit"].Visible = false;
            _ribbonMain.Tabs["ribbonTabAuto"].Enabled = true;
            _ribbonMain.Tabs["ribbonTabFile"].Selected = true;
            _grdData.DataSource = null;
            _grdData.Rows.Count = 0;
            MenuItemShowEvent(-1, true);
            _lblStatusBarText.Text = "";
            _bIsWorking = false;
        }
        private void LoadGridData(OleDbDataAdapter da)
        {
            // DoEvents lets the caption repaint and any closed message box finish repainting
            // before the blocking Fill. Fill loads the whole result into a new DataTable, which
            // ShowGridData then binds.
            _lblStatusBarText.Text = "Loading ...";
            //Allow the process to clear the message box.
            Application.DoEvents();
            DataTable dt = new DataTable();
            da.Fill(dt);
            ShowGridData(dt);
        }
        private void LoadGridData(OdbcDataAdapter da)
        {
            // Same steps as the OLE DB overload, for an ODBC adapter.
            _lblStatusBarText.Text = "Loading ...";
            //Allow the process to clear the message box.
            Application.DoEvents();
            DataTable dt = new DataTable();
            da.Fill(dt);
            ShowGridData(dt);
        }
        /// <summary>
        /// Sets Defaults on the grid
        /// </summary>
        private void SetGridDefaults()
        {
            // The grid is unbound first, then emptied, then given a single row that becomes the
            // fixed header, with no fixed or frozen columns. Row-range selection is set and
            // editing is turned off. Redraw is left false: ShowGridData turns it back on after
            // binding, while the transfer branches call this method directly before their Part1
            // step.
            _grdData.DataSource = null;
            _grdData.Rows.Count = 0;
            _grdData.Cols.Fixed = 0;
            _grdData.Cols.Frozen = 0;
            _grdData.Rows.Count = 1;
            _grdData.Rows.Fixed = 1;
            _grdData.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.RowRange;
            _grdData.AllowEditing = false;
            _grdData.Redraw = false;
        }
        /// <summary>
        /// Loads the data to the grid default format
        /// </summary>
        private void ShowGridData(DataTable dt)
        {
            // The grid is reset again before the new table is bound. Every column is set to a
            // width of 150, and column 0 is then hidden. That column holds the key the client
            // dialogs read, so it stays in the grid but is not shown. Redraw and DoEvents then
            // paint the result before the caption reads Done.
            _lblStatusBarText.Text = "Loading...";
            SetGridDefaults();
            _grdData.DataSource = dt;
            for (int i = 0; i < _grdData.Cols.Count; i++)
            {
                _grdData.Cols[i].Width = 150;
            }
            _grdData.Cols[0].Visible = false;
            _grdData.Redraw = true;
            Application.DoEvents();
            _lblStatusBarText.Text = "Done";
        }
    }
}
