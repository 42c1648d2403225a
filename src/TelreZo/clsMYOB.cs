/*
 * Moves customer, sales and treatment-code data between the MYOB tables, reached over one shared
 * ODBC connection, and the VALNOTEC database, reached through short-lived clsLordaRen objects. A
 * C1FlexGrid serves as the table the user reviews between steps. Most operations come in
 * Part1/Part2 pairs: Part1 loads the grid, saves a CSV snapshot and colours or ticks rows, and
 * Part2 walks the rows from row 1, writes to the other side and removes the rows it finished. Grid
 * columns follow each Part1 query's SELECT order and are read by number elsewhere. Each operation
 * opens and closes the ODBC connection itself, and the import helpers run inside that window.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Misc.Misc;
using LordaRen;


namespace TelreZo
{
	/// <summary>
	/// Holds the grid, the status label and at most one ODBC connection, and nothing else carries
	/// state between calls. A Part2 method therefore works on whatever rows and columns the grid
	/// holds when it is called, whether Part1 put them there or the user loaded a CSV in between.
	/// Column positions are part of that contract: each Part2 reads cells by fixed index, so any
	/// change to a Part1 query's column list must be matched in the Part2 and helper methods that
	/// read it.
	/// </summary>
	public class clsMYOB
	{
		private const string C_ClassName = "clsMYOB()";

		private long Add(int a, int b)
		{
			return a + b;
		}

		Func<int, int, long> AddAD;

		/// <summary>
		/// Replaced on every OpenODBCConnection call and set back to null by CloseODBCConnection.
		/// The import helpers, the card re-linking methods and GetADONETError all create commands
		/// or adapters on it, so they must run while the calling operation has it open.
		/// </summary>
		private OdbcConnection _OdbcConn;

		/// <summary>
		/// Read once by Initialise from the MYOB section of the configuration file and then
		/// combined into _sODBCConnectionString. Changing the configuration file has no effect on
		/// an instance that already exists.
		/// </summary>
		private string _sDatabaseFile = string.Empty;
		private string _sMYOBExecutableFile = string.Empty;
		private string _sKeyFile = string.Empty;
		private string _sUser = string.Empty;
		private string _sPassword = string.Empty;
		private string _sODBCConnectionString = string.Empty;

		/// <summary>
		/// Returns the driver string that Initialise assembled. Every OpenODBCConnection call
		/// builds a new connection from this same string.
		/// </summary>
		public string ODBCConnectionString {
			get { return _sODBCConnectionString; }
		}

		public OdbcConnection OdbcConn {
			get { return _OdbcConn; }
		}

		/// <summary>
		/// Both fields stay null when the single-argument constructor is used. Almost every
		/// operation writes to them, so that constructor only suits the members that take their own
		/// controls (the relink and unlink methods) or need none (csvToDataTable and
		/// RemoveMYOBLinksFromtblCustomer).
		/// </summary>
		private C1.Win.C1FlexGrid.C1FlexGrid _grdData = null;
		private C1.Win.C1Ribbon.RibbonLabel _lblStatusBarText = null;

		/// <summary>
		/// First names checked against tblEmployee.fldtxtFirstName by VALNOTECAddEmployees, which
		/// inserts only the missing ones. Because the check runs before each insert, an entry
		/// listed twice still yields one employee. The memo parser also uses this list: the first
		/// memo word found in it marks where the employee part of a memo begins.
		/// </summary>
		private List<string> _slEmployees = new List<string>() {"ARLO", "BRYCE", "COLE", "DEAN", "ELLIS", 
																"FINN", "GRANT", "HUGO", "ARLO", "UNKNOWN", "IVAN",
																"JARED", "KANE", "LIAM", "MILES", "NOEL",
																"OSCAR", "PIERS", "QUINN", "REID", "SETH", 
																"TATE", "UDO", "VERN", "WADE", "XAVI", 
																"YURI", "ZANE", "ABEL", "BRUNO", "UDO", 
																"CLIVE", "DARIO", "EMIL", "FELIX", "DEAN", 
																"GIDEON", "HEATH"};

		/// <summary>
		/// Searched as plain substrings by FindPositionInString, in list order. The short forms
		/// such as ST and RD can therefore match inside longer words, not only as separate
		/// street-type words.
		/// </summary>
		private List<string> _slStreetTypes = new List<string>() {"ST", "STREET", "RD", "ROAD", "CR", "CRESENT",
																    "AV", "AVENUE", "CRT", "COURT", "PL", "PLACE", 
																    "DR", "DRIVE", "DRV", "TERRACE", "PDE", "PARADE",
																    "ESP", "ESPLANADE", "PARK", "LANE", "GROVE",
																    "CIRCUIT", "ROW", "RISE", "CRESCENT", "POINT",
																    "WAY", "CLOSE"};

		private List<string> _slPOBoxTypes = new List<string>() {"PO BOX", "P O BOX", 
																   "P.O. BOX", "PO.BOX", "PO. BOX", "PBOX",
																   "P/O. BOX", "P.O.BOX", "GPO BOX", "G.P.O. BOX",
																   "P.O BOX", "G.P.O BOX", "P.O.", "BOX", "RMB"};

		/// <summary>
		/// Leaves the grid and the status label null. See the note on those fields for which
		/// members still work with an instance built this way.
		/// </summary>
		public clsMYOB(string sDefaultConfigFilename) {
			AddAD = (a, b) => a + b;

			Initialise(sDefaultConfigFilename, null, null);
		}

		/// <summary>
		/// Keeps references to the form's grid and status label. Every Part1/Part2 operation reads
		/// and rewrites this same grid, and status text is written to the label during each long
		/// loop.
		/// </summary>
		public clsMYOB(string sDefaultConfigFilename, C1.Win.C1FlexGrid.C1FlexGrid grdData, C1.Win.C1Ribbon.RibbonLabel lblStatusBarText) {
			AddAD = (a, b) => a + b;

			Initialise(sDefaultConfigFilename, grdData, lblStatusBarText);
		}

		/// <summary>
		/// Lists the customer cards whose CardIdentification is still '*None', parses their
		/// addresses and colours each row by what VALNOTEC already holds. MistyRose means no
		/// address part was parsed. Azure means a live tblMailAddr row matches by name and address,
		/// is linked, and a card still carries that row's id as CardIdentification. LemonChiffon
		/// means there is no such match, but a tblMailAddr row already linked to this CardRecordID
		/// has address parts. iSilent nonzero skips the prompt and always parses. Always returns 0.
		/// </summary>
		public int CompareMYOBCustomersToVALNOTECMailAddrPart1(int iSilent) {
			int iBranchId = 0;
			using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) { iBranchId = eb.BranchID; }

			// The leading blank Import column moves every other column one place right, which is
			// why this listing is processed with offset 1. The empty Lot, Unit, StreetNo, Street
			// and POBox columns are filled later by the address parser. The join to Sales returns
			// one row per sale, so a customer with several sales appears several times until the
			// DISTINCT step below.
			string sql = "SELECT " +
						"'' As Import, " + 
						"Customers.CardRecordID, " +
						"Customers.CardIdentification, " +
						"Customers.Name, " +
						"Customers.Lastname, " +
						"Customers.Firstname, " +
						"Customers.IsIndividual, " +
						"Address.Street, " + 
						"Address.Location, " + 
						"Address.StreetLine1, " +
						"Address.StreetLine2, " +
						"Address.StreetLine3, " +
						"Address.StreetLine4, " +
						"Address.City, " +
						"Address.State, " +
						"Address.Postcode, " +
						"Address.Country, " +
						"'' AS Lot, " + 
						"'' AS Unit, " +
						"'' AS StreetNo, " +
						"'' AS Street, " +
						"'' AS POBox, " + 
						"Address.Phone1, " +
						"Address.Phone2, " +
						"Address.Phone3, " +
						"Address.Fax, " + 
						"Address.Email, " +
						"'' As [VALNOTEC Cross Ref ID] " +
						"FROM " +
						"MYOB.Customers Customers " +
						"INNER JOIN MYOB.Address Address ON Address.CardRecordID = Customers.CardRecordID " +
						"INNER JOIN MYOB.Sales Sales ON Sales.CardRecordID = Customers.CardRecordID " +
						"INNER JOIN MYOB.Cards Cards ON Address.CardRecordID = Cards.CardRecordID " +
						"WHERE Cards.CardTypeID = 'C' AND " +
						"Customers.CardIdentification = '*None' " +
						"ORDER BY Customers.CardRecordID, Customers.Name, Address.Street";

			// DoEvents lets the form repaint the wait cursor and status text before the blocking
			// fill starts. The same pattern is used before each long step in this class.
			Cursor.Current = Cursors.WaitCursor;
			_lblStatusBarText.Text = "Loading Customers ...";
			Application.DoEvents();

			OpenODBCConnection();
			OdbcDataAdapter odbcDA = new OdbcDataAdapter(sql, _OdbcConn);
			DataTable dt = new DataTable();
			odbcDA.Fill(dt);

			// The raw rows are shown at once so the user can see them while the duplicate removal
			// below runs.
			_grdData.DataSource = dt;
			Application.DoEvents();
	
			//TEMP TABLE STUFF BEGIN
			using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) {
				// Round trip through a temporary VALNOTEC table. SELECT DISTINCT * collapses rows
				// that are identical in every column, which reduces the repeated rows from the
				// Sales join to one row per customer address.
				eb.CreateNewDBTableFromExistingDataTable("_TempTable", dt);
				dt = eb.VALNOTECDataSelect("SELECT DISTINCT * FROM _TempTable");
				// The DROP statement is sent through the select call, and its result is discarded.
				eb.VALNOTECDataSelect("DROP TABLE _TempTable");
				_grdData.DataSource = dt;
				_grdData.Redraw = true;
				Application.DoEvents();

				Cursor.Current = Cursors.Default;
				Application.DoEvents();

				//TEMP TABLE STUFF END

				DialogResult dr = DialogResult.Yes;
				// With iSilent set, the dialog is skipped and dr keeps its Yes default, so silent
				// runs always parse the addresses.
				if (iSilent == 0) {
					dr = MessageBox.Show("The grid shows all the customer records in MYOB " + 
						"\r\nWould you like to proceed with pre-processing these address ready for VALNOTEC?",
						"pre-processing for VALNOTEC",
						MessageBoxButtons.YesNo, 
						MessageBoxIcon.Question, 
						MessageBoxDefaultButton.Button1, 
						0);
				}

				// Offset 1 is used because the Import column occupies column 0. The parser writes
				// the Lot to POBox values into columns 17 to 21 and also saves its own CSV
				// snapshot.
				if (dr == DialogResult.Yes) {MYOBExportProcessCustomersAddressesIntoGrid(1);}

				//Save the transformed data
				_grdData.Cols[0].DataType = typeof(bool);
				// Only column 0 stays editable. It is typed as bool so it shows as a checkbox, and
				// the compare Part2 methods that honour ticks read it with GetCellCheck.
				_grdData.AllowEditing = true;
				_grdData.Cols[0].AllowEditing = true;

				for (int i = 1; i < _grdData.Cols.Count; i++) {
					_grdData.Cols[i].AllowEditing = false;
				}

				Application.DoEvents();

				// Snapshot of the parsed grid under a fixed file name, so each run overwrites the
				// file from the previous run.
				clsMisc.ValidatePath("C:\\PELRORIX\\TelreZo");
				_grdData.SaveGrid("C:\\PELRORIX\\TelreZo\\MYOBCompareMYOBCustomersToVALNOTECRawData.csv",
						C1.Win.C1FlexGrid.FileFormatEnum.TextComma,
						C1.Win.C1FlexGrid.FileFlags.IncludeFixedCells);

				// iCol stays 1 throughout and only accounts for the Import column. iCol itself is
				// CardRecordID, iCol+3 is Lastname, iCol+16 to iCol+20 are the parsed Lot, Unit,
				// StreetNo, Street and POBox, and iCol+26 is the VALNOTEC cross-reference column.
				int iCol = 1;
				int iRow = 1;
				while (iRow < _grdData.Rows.Count) {
					_lblStatusBarText.Text = "Analysing Customers Addresses " + iRow + 
										     " of " + (_grdData.Rows.Count - 1).ToString();
					_grdData.ShowCell(iRow, iCol + 8);
					Application.DoEvents();

					// A row with none of the five parsed parts cannot be matched by address, so it
					// is only coloured and no lookup is made for it.
					if (_grdData[iRow, iCol + 16].ToString().Trim().Length <= 0 &&
						_grdData[iRow, iCol + 17].ToString().Trim().Length <= 0 &&
						_grdData[iRow, iCol + 18].ToString().Trim().Length <= 0 &&
						_grdData[iRow, iCol + 19].ToString().Trim().Length <= 0 &&
						_grdData[iRow, iCol + 20].ToString().Trim().Length <= 0) { 
							_grdData.Rows[iRow].StyleNew.BackColor = Color.MistyRose;
					} else {
						//Find customer name
						string sName = clsMisc.CleanToAlphaNumExcept(_grdData[iRow, iCol + 3].ToString().Trim(), " ");
						dt = eb.VALNOTECDataSelect("SELECT fldlngBranchUniqueID, fldlngMYOBCustomerTableID " + 
							" FROM tblMailAddr " +
							" WHERE (fldtxtCustomerName = '" + sName + "' OR fldtxtCompanyName = '" + sName + "') AND " +
							" (fldtxtLotNumber = '" + EscapeSql(_grdData[iRow, iCol + 16].ToString().Trim()) + "' OR fldtxtLotNumber = 'LOT " + EscapeSql(_grdData[iRow, iCol + 16].ToString().Trim()) + "') AND " +
							" (fldtxtUnitNumber = '" + EscapeSql(_grdData[iRow, iCol + 17].ToString().Trim()) + "' OR " +
							" fldtxtUnitNumber = 'UNIT " + EscapeSql(_grdData[iRow, iCol + 17].ToString().Trim()) + "') AND " +
							" fldtxtStreetNumber = '" + EscapeSql(_grdData[iRow, iCol + 18].ToString().Trim()) + "' AND " +
							" fldtxtStreetName = '" + EscapeSql(_grdData[iRow, iCol + 19].ToString().Trim()) + "' AND " +
							" fldtxtPOBox = '" + EscapeSql(_grdData[iRow, iCol + 20].ToString().Trim()) + "' AND " +
							" fldintDeleted = 0 ");
						
						// The first match's fldlngBranchUniqueID is written into the
						// cross-reference column whether or not that match turns out to be linked.
						if (dt.Rows.Count > 0) {
							//Found Record
							int lVALNOTECBranchUniqueID = StringConversionExtensions.ToInt(dt.Rows[0][0]);
							_grdData[iRow, iCol + 26] = dt.Rows[0][0].ToString();
							// A positive fldlngMYOBCustomerTableID means VALNOTEC considers the
							// row linked. The link is confirmed only if some customer card carries
							// this VALNOTEC id as its CardIdentification, and only then is the row
							// coloured Azure.
							if (StringConversionExtensions.ToInt(dt.Rows[0][1]) > 0) {
								//Checks out, now check MYOB to make sure it has not been deleted
								odbcDA = new OdbcDataAdapter("SELECT Customers.CardRecordID, Customers.CardIdentification " + 
								"FROM MYOB.Customers " +
								" WHERE Customers.CardIdentification = "
								+ lVALNOTECBranchUniqueID, _OdbcConn);
								dt = new DataTable();
								odbcDA.Fill(dt);
								if (dt.Rows.Count > 0) {
									_grdData.Rows[iRow].StyleNew.BackColor = Color.Azure;
								}
							}
						} else {
							// There is no name-and-address match, so the code falls back to any
							// undeleted row that already points at this CardRecordID.
							dt = eb.VALNOTECDataSelect("SELECT fldlngBranchUniqueID, fldlngMYOBCustomerTableID, " + 
							"fldtxtLotNumber, fldtxtUnitNumber, fldtxtStreetNumber, " +
							"fldtxtStreetName, fldtxtPOBox " +
							" FROM tblMailAddr " +
							" WHERE fldlngMYOBCustomerTableID = " + StringConversionExtensions.ToLong(_grdData[iRow, iCol]) + " AND " +
							" fldintDeleted = 0");
						
							if (dt.Rows.Count > 0) {
								// The row is coloured only when that linked row has at least one
								// address part of its own. Such a row was not found by the
								// name-and-address lookup above.
								if (!(dt.Rows[0][2].ToString().Trim().Length <= 0 &&
									dt.Rows[0][3].ToString().Trim().Length <= 0 &&
									dt.Rows[0][4].ToString().Trim().Length <= 0 &&
									dt.Rows[0][5].ToString().Trim().Length <= 0 &&
									dt.Rows[0][6].ToString().Trim().Length <= 0)) {
									_grdData.Rows[iRow].StyleNew.BackColor = Color.LemonChiffon;
								}
							}
						}
					}
					iRow++;
				}
			}
			// The connection is closed only after the loop, because the Azure check queries the
			// customer cards for each row.
			CloseODBCConnection();
			_lblStatusBarText.Text = "Done (" + (_grdData.Rows.Count - 1).ToString() + " Records)";
			return 0;
		}

		/// <summary>
		/// Writes the Part1 grid into VALNOTEC and back-links the cards, passing offset 1 to match
		/// the Import column that Part1 added. Every row is handed to the import whether it is
		/// ticked or not. The final message counts only the MYOB and VALNOTEC rejects. iSilent
		/// nonzero suppresses the message but not the status text.
		/// </summary>
		public int CompareMYOBCustomersToVALNOTECMailAddrPart2(int iSilent) {
			int iMYOBRejectCount = 0;
			int iVALNOTECRejectCount = 0;
			int iUserRejectCount = 0;

			ImportMYOBCustomersDataInGridToVALNOTEC(1, out iMYOBRejectCount, out iVALNOTECRejectCount, out iUserRejectCount, iSilent);

			_lblStatusBarText.Text =
				"Processed " + (_grdData.Rows.Count - 1).ToString() + " Records, " +
				"Records rejected by MYOB = " + iMYOBRejectCount + ", " +
				"Records rejected by VALNOTEC = " + iVALNOTECRejectCount + ", " +
				"Records rejected by User = " + iUserRejectCount;
			if (iSilent == 0) {
				if (iMYOBRejectCount + iVALNOTECRejectCount > 0) {
					MessageBox.Show((iMYOBRejectCount + iVALNOTECRejectCount) + " records failed to import (or were not required) for VALNOTEC");
				} else {
					MessageBox.Show("Completed successfully");
				}
			}
			return 0;
		}

		/// <summary>
		/// Lists VALNOTEC contacts that are not yet linked to a card (fldlngMYOBCustomerTableID of
		/// 0 or less) and are the invoice-to contact of an undeleted job created on or after a
		/// chosen date. DISTINCT collapses the repeats from contacts that have several jobs.
		/// Cancelling the picker keeps the current time as the start, so only jobs created from now
		/// on are listed. iSilent nonzero uses a fixed earliest date without asking.
		/// </summary>
		public int CompareVALNOTECContactsToMYOBCustomersPart1(int iSilent) {
			DateTime dt = DateTime.Now;
			frmDatePicker fdp = new frmDatePicker();
			fdp.CaptionText = "Please select a starting date (Only Contacts added after this date will be displayed)";
			if (iSilent == 0) {
				fdp.MinDate = DateTime.Parse("23/02/2010");
				if (fdp.ShowDialog() == DialogResult.OK) { dt = fdp.StartDate; }
			} else { dt = DateTime.Parse("23/02/2010"); }

			Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();

			//All new contacts since the start date
			string sql = "SELECT DISTINCT '' As Import, " +
						"tblMailAddr.fldlngBranchUniqueID, " +
						"tblMailAddr.fldtxtOtherName, " +
						"tblMailAddr.fldtxtCustomerName, " +
						"tblMailAddr.fldtxtCompanyName, " +
						"tblMailAddr.fldintIndividual, " +
						"tblMailAddr.fldtxtLotNumber, " +
						"tblMailAddr.fldtxtUnitNumber, " +
						"tblMailAddr.fldtxtStreetNumber, " +
						"tblMailAddr.fldtxtStreetName, " +
						"tblMailAddr.fldtxtPOBox, " +
						"tblSuburbs.fldtxtSuburb, " +
						"tblSuburbs.fldtxtState, " +
						"tblSuburbs.fldintPostCode, " +
						"tblSuburbs.fldtxtCountry, " +
						"tblMailAddr.fldtxtPhone, " +
						"tblMailAddr.fldtxtFax, " +
						"tblMailAddr.fldtxtEmail " +
						"FROM tblMailAddr INNER JOIN tblSuburbs ON " +
						"tblMailAddr.fldlngSuburb = tblSuburbs.fldlngBranchUniqueID " +
						"INNER JOIN tblJOB ON tblJOB.fldlngInvoiceTo = tblMailAddr.fldlngBranchUniqueID " +
						"WHERE tblMailAddr.fldintDeleted = 0 AND " +
						"tblMailAddr.fldlngMYOBCustomerTableID <= 0 AND " +
						"tblJOB.fldintDeleted = 0 AND tblJOB.fldlngInvoiceTo > 0 AND " +
						"(tblJOB.flddateRecordCreatedDate >= '" + clsMisc.ConvertDateAsStringAUToDateAsStringUSA(dt.ToString()) + "')";
			// The columns land in the grid in SELECT order, which Part2 indexes: 1 id, 2 other
			// name, 3 customer name, 4 company name, 5 individual flag, 6 to 10 lot, unit, street
			// number, street name and PO box, 11 to 14 suburb, state, postcode and country, 15 to
			// 17 phone, fax and email.
			using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) {
				DataTable dtAddresses = new DataTable();
				dtAddresses = eb.VALNOTECDataSelect(sql);
				_grdData.DataSource = dtAddresses;
				_grdData.Cols[0].DataType = typeof(bool);
				_grdData.AllowEditing = true;
				_grdData.Cols[0].AllowEditing = true;

				for (int i = 1; i < _grdData.Cols.Count; i++) {
					_grdData.Cols[i].AllowEditing = false;
				}
				_grdData.Redraw = true;
				Cursor.Current = Cursors.Default;
				Application.DoEvents();
			}

			// The minute-stamped name keeps earlier snapshots, unless two runs fall in the same
			// minute.
			string sCSVPathAndFilename = "C:\\PELRORIX\\TelreZo\\CompareVALNOTECContactsToMYOBCustomers" + 
									  DateTime.Now.ToString("yyyyMMddHHmm") + ".csv";
			_grdData.SaveGrid(sCSVPathAndFilename,
					C1.Win.C1FlexGrid.FileFormatEnum.TextComma,
					C1.Win.C1FlexGrid.FileFlags.IncludeFixedCells);
			// The saved CSV is loaded back with Rows.Fixed at 0, so its header line is read into
			// row 0 like any other line. Row 0 is then made the single fixed row again, and Part2
			// works on the reloaded cells.
			_grdData.Rows.Fixed = 0;
			_grdData.LoadGrid(sCSVPathAndFilename, C1.Win.C1FlexGrid.FileFormatEnum.TextComma);
			_grdData.Rows.Fixed = 1;

			_lblStatusBarText.Text = "Done (" + (_grdData.Rows.Count - 1).ToString() + " Records)";
			Application.DoEvents();
			return 0;
		}

		/// <summary>
		/// For each ticked row with a positive VALNOTEC id, looks for a customer card whose
		/// StreetLine1 contains the row's joined address and whose Lastname equals the chosen name.
		/// It then either re-points that card's CardIdentification to the VALNOTEC id or adds a new
		/// card, and finally stores the card's CardRecordID in tblMailAddr. Rows that complete are
		/// removed, so the grid afterwards shows unticked, skipped or failed rows. The notes and
		/// error files are emptied first and then appended to per row.
		/// </summary>
		public int CompareVALNOTECContactsToMYOBCustomersPart2(int iSilent) {
			OpenODBCConnection();
			Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();

			clsMisc.WriteStringToFile("C:\\PELRORIX\\TelreZo\\CCompareVALNOTECContactsToMYOBCustomersERRORS.txt", "", true, false);
			clsMisc.WriteStringToFile("C:\\PELRORIX\\TelreZo\\CCompareVALNOTECContactsToMYOBCustomersNotes.txt", "", true, false);
			string sError = String.Empty;

			using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) {
				//Now what has been selected
				for (int iRow = 1; iRow < _grdData.Rows.Count; iRow++) {
					for (int iCol = 0; iCol < _grdData.Cols.Count; iCol++) {
						// Nulls become empty strings and apostrophes are stripped from every cell,
						// because these values are later placed inside quoted SQL literals without
						// escaping. The stripped values are also what stays visible on the grid.
						_grdData[iRow, iCol] = (_grdData[iRow, iCol] == null ? String.Empty : _grdData[iRow, iCol]);
						_grdData[iRow, iCol] = _grdData[iRow, iCol].ToString().Replace("'", "");
					}

					_lblStatusBarText.Text = "Processing Row " + (iRow).ToString() + " of " + (_grdData.Rows.Count - 1).ToString();
					_grdData.ShowCell(iRow, 0);
					Application.DoEvents();

					// Rows with no positive id, or with the box unticked, are left on the grid
					// untouched.
					if (StringConversionExtensions.ToDouble(_grdData[iRow, 1]) <= 0 ||
						_grdData.GetCellCheck(iRow, 0) == C1.Win.C1FlexGrid.CheckEnum.Unchecked) {
					} else {

						// Chooses the name stored as the card's last name. The customer name is
						// used when the individual flag is positive or a customer name exists;
						// otherwise the company name is used, and the other name if that is still
						// blank. For example, flag 0, an empty customer name and company name ABC
						// TRADING give ABC TRADING.
						string sLastName = (StringConversionExtensions.ToDouble(_grdData[iRow, 5]) > 0 || _grdData[iRow, 3].ToString().Length > 0) ? _grdData[iRow, 3].ToString() : _grdData[iRow, 4].ToString();
						// Lot, unit, street number, street name and PO box are joined with single
						// spaces, and only the ends are trimmed later. Lot and unit blank with 12
						// and ELM ST give 12 ELM ST, while a unit of 3 gives 3 12 ELM ST.
						string sAddress = _grdData[iRow, 6].ToString() + " " + _grdData[iRow, 7].ToString() + " " + _grdData[iRow, 8].ToString() + " " + _grdData[iRow, 9].ToString() + " " + _grdData[iRow, 10].ToString();
						if (!(sLastName.Trim().Length > 0)) { sLastName = _grdData[iRow, 2].ToString();}

						// The LIKE pattern matches any StreetLine1 that contains the joined
						// address. Only the first matching row is used below.
						string sql = "SELECT Customers.CardRecordID, Customers.CardIdentification, Customers.Name, Customers.Lastname, " +
							"Customers.Firstname, Customers.IsIndividual, Address.Street, Address.Location, " +
							"Address.StreetLine1, Address.StreetLine2, Address.StreetLine3, Address.StreetLine4, " +
							"Address.City, Address.State, Address.Postcode, Address.Country " +
							" FROM MYOB.Customers Customers INNER JOIN MYOB.Address Address ON Address.CardRecordID = Customers.CardRecordID " +
							" WHERE Address.StreetLine1 LIKE '%" + sAddress.Trim() + "%' AND " +
							" Customers.Lastname = '" + sLastName.Trim() + "' " +
							" ORDER BY Customers.CardRecordID, Customers.Name, Address.Street";
		
						OdbcDataAdapter odbcDA = new OdbcDataAdapter(sql, _OdbcConn);
						DataTable dt = new DataTable();
						odbcDA.Fill(dt);

						if (dt.Rows.Count > 0) {
							//We need to update the MYOB Customer record
							clsMisc.WriteStringToFile("C:\\PELRORIX\\TelreZo\\CCompareVALNOTECContactsToMYOBCustomersNotes.txt", "Already exists, updating - " +
								((StringConversionExtensions.ToDouble(_grdData[iRow, 5]) > 0 || _grdData[iRow, 3].ToString().Length > 0) ? "Individual, " : "Company, ") +
								sLastName.Trim() + ", " + sAddress.Trim() + "\r\n", true, true);

							// An existing card keeps its record and only has its
							// CardIdentification set to the VALNOTEC id, through the same
							// import-table path that the customer import uses.
							UpdateMYOBCustomerRecordOnly(sLastName.Trim(), dt.Rows[0][0].ToString(),
														 StringConversionExtensions.ToInt(_grdData[iRow, 1]));
						} else { 
							//Add record to MYOB and link VALNOTEC3 SITE (tblMailAddr) record with new MYOB Entry
							clsMisc.WriteStringToFile("C:\\PELRORIX\\TelreZo\\CCompareVALNOTECContactsToMYOBCustomersNotes.txt", "Adding - " +
								((StringConversionExtensions.ToDouble(_grdData[iRow, 5]) > 0 || _grdData[iRow, 3].ToString().Length > 0) ? "Individual, " : "Company, ") +
								sLastName.Trim() + ", " + sAddress.Trim() + "\r\n", true, true);

							// New cards use the VALNOTEC id as CardID, which is the value the
							// lookup after this block searches CardIdentification for. The whole
							// joined address goes into the first address line, and the other two
							// lines are left empty.
							sql =	"INSERT INTO Import_Customer_Cards " +
									" (CardID, FirstName, CoLastName, " + 
									" Address1AddressLine1, Address1AddressLine2, Address1AddressLine3, " +
									" Address1City, Address1State, Address1PostCode, " +
									" Address1Country, InvoiceDelivery, " +
									" Address1Phone1, Address1Fax, Address1Email " +
									" ) VALUES ( '" +
									_grdData[iRow, 1] + "', '" +//CardID
									_grdData[iRow, 2] + "', '" + //FirstName
									sLastName.Trim() + "',  '" +  //LastName
									sAddress.Trim() + "', '', '',  '" +//Addresslines
									_grdData[iRow, 11] + "', '" + //City
									_grdData[iRow, 12] + "', '" + //State
									_grdData[iRow, 13] + "',  '" +//Postcode
									_grdData[iRow, 14] + "', 'A',  '" +//Country and Delivery
									_grdData[iRow, 15] + "', '" + //Phone
									_grdData[iRow, 16] + "', '" + //Fax
									_grdData[iRow, 17] + "' )"; //Email
							// Each insert runs in its own transaction, so a failing row rolls back
							// alone and the loop moves on to the next row.
							OdbcCommand odbcCommand = _OdbcConn.CreateCommand();
							OdbcTransaction odbcTransAction = null;
							try {
								odbcTransAction = _OdbcConn.BeginTransaction();
	  							odbcCommand.CommandText = sql;
								odbcCommand.Transaction = odbcTransAction;
								odbcCommand.ExecuteNonQuery();
								odbcTransAction.Commit();
							}
							catch (OdbcException odbcException) {
								// After an ODBC error the loop does not skip ahead. The
								// CardIdentification lookup below still runs and, when no card was
								// created, logs the not-found error and keeps the row. A general
								// exception skips that lookup instead.
								odbcTransAction.Rollback();
								foreach (OdbcError odbcError in odbcException.Errors) { 
									sError = "ODBC/MYOB Error '" + odbcError.Message + "' - Name = " + 
											  _grdData[iRow, 2] + " " + sLastName.Trim() + ", Address = " + sAddress;
									clsMisc.WriteStringToFile("C:\\PELRORIX\\TelreZo\\CCompareVALNOTECContactsToMYOBCustomersERRORS.txt", sError + "\r\n", true, true);
								}
							} 
							catch (Exception Ex) {
								sError = "General Error '" + Ex.Message + "' - Name = " + 
										  _grdData[iRow, 2] + " " + sLastName.Trim() + ", Address = " + sAddress;
								clsMisc.WriteStringToFile("C:\\PELRORIX\\TelreZo\\CCompareVALNOTECContactsToMYOBCustomersERRORS.txt", sError + "\r\n", true, true);
								continue;
							}
						}

						// This lookup runs after both branches. It finds the card that now carries
						// the VALNOTEC id and takes its CardRecordID as the link.
						sql =	"SELECT CardRecordID, CardIdentification " +
								" FROM Customers " +
								" WHERE CardIdentification = '" + _grdData[iRow, 1].ToString() + "'";
						odbcDA = new OdbcDataAdapter(sql, _OdbcConn);
						dt = new DataTable();
						odbcDA.Fill(dt);

						if (dt.Rows.Count > 0) {
							// Stores the link and the send date. The date goes through the same
							// month-first string conversion as the other date literals in this
							// class.
							sql =	"UPDATE tblMailAddr " +
									" SET fldlngMYOBCustomerTableID = " + dt.Rows[0][0] + ",  " +
									" flddateMYOBSentToDate = '" + clsMisc.ConvertDateAsStringAUToDateAsStringUSA(DateTime.Now.ToString()) + "' " +
									" WHERE fldlngBranchUniqueID = " + StringConversionExtensions.ToLong(_grdData[iRow, 1]);
							eb.VALNOTECDataUpdate(sql);
						} else {
							clsMisc.WriteStringToFile(
								"C:\\PELRORIX\\TelreZo\\CCompareVALNOTECContactsToMYOBCustomersERRORS.txt",
								"General Error '" +
								"Failed to find newly added MYOB Card; VALNOTEC Customer " + _grdData[iRow, 1] +
								" not updated' - Name = " +
								_grdData[iRow, 2] + " " + sLastName.Trim() + ", Address = " + sAddress +
								"\r\n", true, true);
							continue;
						}
						// Removing the row shifts the next row into this index, so iRow is
						// decremented after the call and the loop's increment revisits the same
						// index. With rows 1 to 3 and row 1 done, old row 2 becomes row 1 and is
						// processed next.
						_grdData.Rows.Remove(iRow--);
					}
				}
			}

			CloseODBCConnection();
			_lblStatusBarText.Text = "Done";
			Application.DoEvents();

			// Any row beyond the header means something stayed on the grid, so the error file is
			// opened with its associated program.
			if (iSilent == 0) {
					if (_grdData.Rows.Count > 1) {
					MessageBox.Show("The records displayed on the grid failed to export (or were not required) to MYOB\n" +
						"Press Ok to view error report");
					  Process.Start("C:\\PELRORIX\\TelreZo\\CCompareVALNOTECContactsToMYOBCustomersERRORS.txt");
					} else {
						MessageBox.Show("Completed successfully");
					}
				}
			return 0;
		}

		/// <summary>
		/// Fills the grid with customer cards for VALNOTEC import in one of two ways. The first is
		/// a CSV the user picks, which is assumed to be already parsed and laid out like the
		/// parser's output. The second is every customer card with sales, deduplicated and then
		/// parsed on request. Returns 1 when the dialog is cancelled, 2 when the chosen file does
		/// not exist and 0 otherwise. This grid has no Import column, so offset 0 applies.
		/// </summary>
		public int VALNOTECImportMYOBCustomersAllPart1() {
			//Check
			DialogResult dr = MessageBox.Show(
				"This process normally extracts the Customers (InvoiceTo) data from the MYOB database \r\nand imports the records into VALNOTEC. But you may have the MYOB Customers (InvoiceTo) data in a CSV file. " +
				"\r\nDo you wat to load from the MYOBCustomersDataAfterGridProcessing.csv file? " +
				"\r\n(NOTE: If Yes, it is assumed that the data is in the correct format for VALNOTEC)",
				 "Load from CSV",
				 MessageBoxButtons.YesNo,
				 MessageBoxIcon.Question,
				 MessageBoxDefaultButton.Button1, 0);

			if (dr == DialogResult.Yes) { 
				OpenFileDialog ofd = new OpenFileDialog();
				ofd.Filter = "Data Import Files (*.csv)|*.csv" +
							 "|Excel Import Files (*.xls)|*.xls" +
							 "|Text Files (*.txt)|*.txt";
				ofd.Title = "MYOBCustomersDataAfterGridProcessing.csv File"; 
				ofd.FileName = "MYOBCustomersDataAfterGridProcessing.csv";
              
				if (ofd.ShowDialog() == DialogResult.Cancel) return 1;
   
				if(File.Exists(ofd.FileName)) {
					_grdData.LoadGrid(ofd.FileName, C1.Win.C1FlexGrid.FileFormatEnum.TextComma);
               } else {
					return 2;
				} 
    
				_grdData.Redraw = true;
				Cursor.Current = Cursors.Default;
				return 0;
			} else {
				//get MYOB Customers (InvoiceTo)
				string sql = "SELECT Customers.CardRecordID, Customers.CardIdentification, Customers.Name, Customers.Lastname, " +
						"Customers.Firstname, Customers.IsIndividual, Address.Street, Address.Location, " +
						"Address.StreetLine1, Address.StreetLine2, Address.StreetLine3, Address.StreetLine4, " +
						"Address.City, Address.State, Address.Postcode, Address.Country, " +
						"'' AS Lot, " + 
						"'' AS Unit, " +
						"'' AS StreetNo, " +
						"'' AS Street, " +
						"'' AS POBox, " + 
						"Address.Phone1, Address.Phone2, Address.Phone3, Address.Fax, Address.Email " +
						"FROM " +
						"MYOB.Customers Customers INNER JOIN MYOB.Address Address ON Address.CardRecordID = Customers.CardRecordID " +
						"INNER JOIN MYOB.Sales Sales ON Sales.CardRecordID = Customers.CardRecordID " +
						"INNER JOIN MYOB.Cards Cards ON Address.CardRecordID = Cards.CardRecordID " +
						"WHERE Cards.CardTypeID = 'C' " +
						"ORDER BY Customers.CardRecordID, Customers.Name, Address.Street";

				Cursor.Current = Cursors.WaitCursor;
				_lblStatusBarText.Text = "Loading Customers ...";
				Application.DoEvents();

				OpenODBCConnection();
				OdbcDataAdapter odbcDA = new OdbcDataAdapter(sql, _OdbcConn);
				DataTable dt = new DataTable();
				odbcDA.Fill(dt);

				_grdData.DataSource = dt;
				_grdData.Redraw = true;
				Application.DoEvents();

				// The connection is closed here because the duplicate removal and parsing below
				// use only VALNOTEC and the grid.
				CloseODBCConnection();

				//TEMP TABLE STUFF BEGIN
				clsMisc.ValidatePath("C:\\PELRORIX\\TelreZo");
				// This raw snapshot is taken before DISTINCT, so it still holds one row per sale
				// for each customer.
				_grdData.SaveGrid("C:\\PELRORIX\\TelreZo\\MYOBCustomersAllRawData.csv",
								  C1.Win.C1FlexGrid.FileFormatEnum.TextComma,
								  C1.Win.C1FlexGrid.FileFlags.IncludeFixedCells);
     
				// Same temporary-table round trip as in the compare listing: SELECT DISTINCT *
				// keeps one copy of rows that are equal in every column.
				using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) {
					eb.CreateNewDBTableFromExistingDataTable("_TempTable", dt);
					dt = eb.VALNOTECDataSelect("SELECT DISTINCT * FROM _TempTable");
					eb.VALNOTECDataSelect("DROP TABLE _TempTable");
					_grdData.DataSource = dt;
					_grdData.Redraw = true;
					Application.DoEvents();
				}

				Cursor.Current = Cursors.Default;
				//TEMP TABLE STUFF END
            
				dr = MessageBox.Show("The grid shows all the customer records in MYOB " + 
					"\r\nWould you like to proceed with pre-processing these address ready for VALNOTEC?",
					"pre-processing for VALNOTEC",
					MessageBoxButtons.YesNo, 
					MessageBoxIcon.Question, 
					MessageBoxDefaultButton.Button1, 0);

				// Offset 0 applies: without the Import column, StreetLine1 and StreetLine2 are
				// columns 8 and 9 and the parsed parts go to columns 16 to 20.
				if (dr == DialogResult.Yes) {MYOBExportProcessCustomersAddressesIntoGrid(0);}
				_lblStatusBarText.Text = "Done (" + (_grdData.Rows.Count - 1).ToString() + " Records)";
				return 0;
			}
		}

		public int VALNOTECImportMYOBCustomersAllPart2() {
			int iRejectCount = 0;
			OpenODBCConnection();
			// The same variable is passed for all three out counters. Each counter's initial
			// zeroing and every later increment therefore land in it, and iRejectCount ends as the
			// MYOB rejects plus the VALNOTEC rejects.
			ImportMYOBCustomersDataInGridToVALNOTEC(0, out iRejectCount, out iRejectCount, out iRejectCount, 0);
			_lblStatusBarText.Text = "Done ( " + (_grdData.Rows.Count - 1).ToString() +
				" Records) Records not able to be processed = " + iRejectCount;
			if (iRejectCount > 0) {
				MessageBox.Show("The records displayed on the grid failed to import (or were not required) for VALNOTEC");
			} else {
				MessageBox.Show("Completed successfully");
			}
			return 0;
		}

		/// <summary>
		/// Builds the sales grid that Part2 imports, either from a saved CSV or from sales lines
		/// queried and parsed here. The same clean-up is then applied to both: text up to the first
		/// semicolon is cut from columns 2, 6 and 7, and commas in the item number and item name
		/// become spaces. Consecutive rows with the same memo and invoice number are then merged.
		/// Returns 1 when the dialog is cancelled, 2 when the file is missing and 0 otherwise.
		/// </summary>
		public int VALNOTECImportMYOBSalesAllToVALNOTECPart1() {

			//Get MYOB Data
			//Check
			DialogResult dr = MessageBox.Show("This process normally extracts the Sales data (including the memo field) from the MYOB database " + 
										   	  "\r\nand imports the records into VALNOTEC (Sites, Jobs, Employees). But you may have the MYOB Sales data in a CSV file. " 
											  + "\r\nDo you wat to load from the SalesDataAfterGridProcess.csv file? " +
											  "\r\n(NOTE: If Yes, it is assumed that the data is in the correct format for VALNOTEC)",
										   	  "Load from CSV",
										   	  MessageBoxButtons.YesNo,
												MessageBoxIcon.Question,
												MessageBoxDefaultButton.Button1, 0);

			if (dr == DialogResult.Yes) {

				OpenFileDialog ofd = new OpenFileDialog();
				ofd.Filter = "Data Import Files (*.csv)|*.csv" +
							 "|Excel Import Files (*.xls)|*.xls" +
							 "|Text Files (*.txt)|*.txt";
				ofd.Title = "SalesDataAfterGridProcess.csv File"; 
				ofd.FileName = "SalesDataAfterGridProcess.csv";
              
				if (ofd.ShowDialog() == DialogResult.Cancel) return 1;
   
				if(File.Exists(ofd.FileName)) {
					_grdData.Rows.Fixed = 0;
					_grdData.LoadGrid(ofd.FileName, C1.Win.C1FlexGrid.FileFormatEnum.TextComma);
					_grdData.Rows.Fixed = 1; //otherwise the first row is not resized
				} else {
					return 2;
				}

				_grdData.Redraw = true;
				Cursor.Current = Cursors.Default;
			} else {

				// Returns one row per sale line, ordered by memo so that lines of the same sale
				// sit next to each other for the merge. Column order: 0 CardRecordID, 1 Memo, 2
				// InvoiceDate, 3 ShipToAddress, 4 to 10 the columns the memo parser fills, 11
				// InvoiceNumber, 12 InvoiceTotal, 13 ItemNumber, 14 ItemName, 15 SalesPersonID,
				// and 16 and 17 the employee's last and first names.
				string sql = "SELECT " +
					"Sales.CardRecordID, " +
					"Sales.Memo, " +
					"Sales.InvoiceDate, " +
					"Sales.ShipToAddress, " +
					"'' AS Lot, " + 
					"'' AS Unit, " +
					"'' AS StreetNo, " +
					"'' AS Street, " +
					"'' AS Suburb, " +
					"'NotUsed' AS PestControl, " +
					"'' AS Tech, " +
					"Sales.InvoiceNumber, " +
					"OutstandingBalance + TotalPaid AS InvoiceTotal, " +
					"Items.ItemNumber, " +
					"Items.ItemName, " +
					"Sales.SalesPersonID, " +
					"Employees.LastName, " +
					"Employees.FirstName " +
					"FROM " +
					"MYOB.Sales Sales INNER JOIN MYOB.ItemSaleLinesAll ItemSaleLinesAll ON ItemSaleLinesAll.SaleID = Sales.SaleID " +
					"INNER JOIN MYOB.Items Items ON Items.ItemID = ItemSaleLinesAll.ItemID " +
					"INNER JOIN MYOB.Employees Employees ON Employees.EmployeeID = Sales.SalesPersonID " +
					"ORDER BY Sales.Memo";			//all sales (data is permanent, cards may be updated)

				Cursor.Current = Cursors.WaitCursor;
				_lblStatusBarText.Text = "Loading Sales ...";
				Application.DoEvents();

				OpenODBCConnection();
				OdbcDataAdapter odbcDA = new OdbcDataAdapter(sql, _OdbcConn);
				DataTable dt = new DataTable();
				odbcDA.Fill(dt);
				_grdData.DataSource = dt;
     
				// Column 12 is the invoice total, computed as outstanding balance plus amount
				// paid, and is shown with the currency format.
				_grdData.Cols[12].Format = "c";
				_grdData.Redraw = true;
				Cursor.Current = Cursors.Default;
				Application.DoEvents();
				CloseODBCConnection();

				clsMisc.ValidatePath("C:\\PELRORIX\\TelreZo");
				_grdData.SaveGrid("C:\\PELRORIX\\TelreZo\\RawSalesData" +
					DateTime.Now.ToString("yyyyMMddHHmm") + ".csv",
								  C1.Win.C1FlexGrid.FileFormatEnum.TextComma,
								  C1.Win.C1FlexGrid.FileFlags.IncludeFixedCells);

				// Memo parsing runs only on freshly queried data. A loaded CSV is taken as already
				// parsed.
				MYOBExportProcessMemoAddressesOnGrid();
			}

			//Get rid of ; in addresses
			for (int iRow = 0; iRow < _grdData.Rows.Count; iRow++) {
				// The loop starts at row 0, so the header row gets the same treatment. Empty cells
				// become empty strings first, so the ToString calls below never see null.
				for (int iCol = 0; iCol < _grdData.Cols.Count; iCol++) {
					_grdData[iRow, iCol] = (_grdData[iRow, iCol] == null ? "" : _grdData[iRow, iCol]);
				}

				// Keeps only the text after the first semicolon. For A;B, IndexOf gives 1 and
				// Right keeps 3 - 2 = 1 character, which is B.
				int iIndex = _grdData[iRow, 2].ToString().IndexOf(";");
				if (iIndex >= 0) { _grdData[iRow, 2] = StringExtensions.Right((_grdData[iRow, 2]).ToString(), (_grdData[iRow, 2]).ToString().Length - (iIndex + 1)); }
				iIndex = _grdData[iRow, 6].ToString().IndexOf(";");
				if (iIndex >= 0) { _grdData[iRow, 6] = StringExtensions.Right((_grdData[iRow, 6]).ToString(), (_grdData[iRow, 6]).ToString().Length - (iIndex + 1)); }
				iIndex = _grdData[iRow, 7].ToString().IndexOf(";");
				if (iIndex >= 0) { _grdData[iRow, 7] = StringExtensions.Right((_grdData[iRow, 7]).ToString(), (_grdData[iRow, 7]).ToString().Length - (iIndex + 1)); }
			}

			//Remove commas from item numbers and names
			for (int iRow = 0; iRow < _grdData.Rows.Count; iRow++) {
				// Commas are removed because the merge below joins items with commas, and the job
				// import later splits them on commas again.
				_grdData[iRow, 13] = _grdData[iRow, 13].ToString().Replace(",", " "); //Get rid of any commas here
				_grdData[iRow, 14] = _grdData[iRow, 14].ToString().Replace(",", " "); //Get rid of any commas here
			}
			
			//Merge separate Memos with same Invoice No/Site Address
			for (int iRow = 1; iRow < _grdData.Rows.Count; iRow++) {
				_lblStatusBarText.Text = "Merging Invoices " + iRow.ToString() + 
									     " of " + (_grdData.Rows.Count - 1).ToString();
				_grdData.ShowCell(iRow, 1);
				Application.DoEvents();

				if (iRow < _grdData.Rows.Count - 1) {
					// Memo and invoice number are compared with the next row only, trimmed and
					// case-insensitively. After a merge the next row is removed and iRow is
					// stepped back, so the same row is compared with its new neighbour. A run of
					// three lines A, B and C therefore ends as one row holding A,B,C.
					if (_grdData[iRow, 1].ToString().Trim().ToUpper() == _grdData[iRow + 1, 1].ToString().Trim().ToUpper() &&
						_grdData[iRow, 11].ToString().Trim().ToUpper() == _grdData[iRow + 1, 11].ToString().Trim().ToUpper()
					) {
						//Merge item numbers and names and delete unwanted record
						_grdData[iRow, 13] = _grdData[iRow, 13] + "," + _grdData[iRow + 1, 13].ToString();
						_grdData[iRow, 14] = _grdData[iRow, 14] + "," + _grdData[iRow + 1, 14].ToString();
 
						_grdData.Rows.Remove(iRow + 1); 
						iRow--; //force record recheck
					}
				}
			}
		   
			_lblStatusBarText.Text = "Done (" + (_grdData.Rows.Count - 1).ToString() + " Records)";
			return 0;
		} 

		/// <summary>
		/// Adds any listed employee names missing from tblEmployee before importing, so the job
		/// import can find employees by first name.
		/// </summary>
		public int VALNOTECImportMYOBSalesAllToVALNOTECPart2() {
			VALNOTECAddEmployees(_lblStatusBarText);

			//Now import Customer, Job Service, Treatment and Job records into VALNOTEC
			VALNOTECImportProcessSalesMemoDataInGridToVALNOTEC();

			_lblStatusBarText.Text = "Done (" + (_grdData.Rows.Count - 1).ToString()  + " Records)";
			return 0;
		}

		public int UpdateTransactionTableWithAllImportedMYOBSalesPart1() {
			MessageBox.Show("STILL TO BE IMPLEMENTED!!!");
			string sql = "SELECT " +
				"'' AS [Select], " +
				"tblJOB.fldlngBranchUniqueID AS [JOB ID], " +
				"tblCustomer.fldlngBranchUniqueID AS [Site ID], " +
				"tblTransactions.fldlngBranchUniqueID AS [Transaction ID], " +
				"tblJOB.fldlngEmpuID AS [Employee ID], " +
				"'' AS [Employee], " +
				"'' AS [Site Address], " +
				"'' AS [Job Services], " +
				"'' AS [Job Quantity], " +
				"tblJOB.flddateJobDate AS [Job Date], " +
				"CONVERT(VARCHAR(10), tblJOB.fldtimStartTime, 108) AS [Start Time], " +
				"tblTransactions.fldcurrDebit AS [Job Cost], " +
				"tblCustomer.fldtxtTitle AS Title, " +
				"tblCustomer.fldtxtCustomerName AS [Customer Name], " +
				"tblCustomer.fldtxtOtherName AS [Other Name], " +
				"tblCustomer.fldtxtLotNumber AS [Lot Number], " +
				"tblCustomer.fldtxtUnitNumber AS [Unit Number], " +
				"tblCustomer.fldtxtStreetNumber AS [Street Number], " +
				"tblCustomer.fldtxtStreetName AS [Street Name], " +
				"tblMailAddr.fldlngMYOBCustomerTableID " +
				"FROM tblJOB INNER JOIN " +
				"tblTransactions ON tblJOB.fldlngBranchUniqueID = tblTransactions.fldlngSourceTableID INNER JOIN " +
				"tblCustomer ON tblJOB.fldlngCustuID = tblCustomer.fldlngBranchUniqueID INNER JOIN " +
				"tblMailAddr ON tblJOB.fldlngInvoiceTo = tblMailAddr.fldlngBranchUniqueID " +
				"WHERE (tblTransactions.fldtxtSourceTableName = 'tblJOB') AND " +
				"(tblTransactions.fldlngMYOBSalesTableID = 0) and " +
				"tblTransactions.fldintDeleted = 0";
			sql = sql ?? "";

			return 0;
		}

		public int UpdateTransactionTableWithAllImportedMYOBSalesPart2() {
			MessageBox.Show("STILL TO BE IMPLEMENTED!!!");
			return 0;
		}

		/// <summary>
		/// Lists VALNOTEC jobs ready to be sent as sales. A job must have its paperwork returned,
		/// be completed, have a quote value above 1.00 and be dated strictly after the chosen date.
		/// It must also not be deleted, not be quote-only, be top-level (fldlngMasterJobID 0), not
		/// be sent yet and not be marked do-not-send. Cancelling the picker keeps the current time,
		/// and iSilent nonzero uses a fixed earliest date. Column 0 becomes the Select checkbox
		/// that Part2 reads.
		/// </summary>
		public int CompareVALNOTECJobsToMYOBSalesPart1(int iSilent) {
				DateTime dt = DateTime.Now;
				frmDatePicker fdp = new frmDatePicker();
				fdp.CaptionText = "Please select a starting date (Only Jobs added after this date will be displayed)";
				if (iSilent == 0) {
					fdp.MinDate = DateTime.Parse("23/02/2010");
					if (fdp.ShowDialog() == DialogResult.OK) { dt = fdp.StartDate; }
				} else { dt = DateTime.Parse("23/02/2010"); }

				Cursor.Current = Cursors.WaitCursor;
				Application.DoEvents();

				//All jobs since the start date
				string sql = "SELECT '' AS [Select], " +
								"tblJOB.fldlngBranchUniqueID AS [JOB ID], " +
								"tblCustomer.fldlngBranchUniqueID AS [Site ID], " +
								"tblTransactions.fldlngBranchUniqueID AS [Transaction ID], " +
								"tblJOB.fldlngEmpuID AS [Employee ID], " +
								"'' AS [Employee], " +
								"'' AS [Site Address], " +
								"'' AS [Job Services], " +
								"'' AS [Job Quote], " +
								"'' AS [Job Quantity], " +
								"tblJOB.flddateJobDate AS [Job Date], " +
								"CONVERT(VARCHAR(10), tblJOB.fldtimStartTime, 108) AS [Start Time], " +
								"tblTransactions.fldcurrDebit AS [Job Cost], " +
								"tblCustomer.fldtxtTitle AS Title, " +
								"tblCustomer.fldtxtCustomerName AS [Customer Name], " +
								"tblCustomer.fldtxtOtherName AS [Other Name], " +
								"tblCustomer.fldtxtLotNumber AS [Lot Number], " +
								"tblCustomer.fldtxtUnitNumber AS [Unit Number], " +
								"tblCustomer.fldtxtStreetNumber AS [Street Number], " +
								"tblCustomer.fldtxtStreetName AS [Street Name], " +
								"tblMailAddr.fldlngMYOBCustomerTableID, " +
								"tblJOB.fldtxtInvoiceNumber " +
								"FROM tblJOB INNER JOIN " +
								"tblTransactions ON tblJOB.fldlngBranchUniqueID = tblTransactions.fldlngSourceTableID INNER JOIN " +
								"tblCustomer ON tblJOB.fldlngCustuID = tblCustomer.fldlngBranchUniqueID INNER JOIN " +
								"tblMailAddr ON tblJOB.fldlngInvoiceTo = tblMailAddr.fldlngBranchUniqueID " +
								"WHERE tblJOB.fldintPaperworkReturned > 0 AND tblJOB.fldintCompleted > 0 AND " +
								"tblJOB.fldcurrQuoteValue > 1.00 AND tblJOB.flddateJobDate > '" + clsMisc.ConvertDateAsStringAUToDateAsStringUSA(dt.ToString()) +  "' AND " +
								"tblJOB.fldintDeleted = 0 AND tblJOB.fldintQuoteOnly = 0 AND tblJOB.fldlngMasterJobID = 0 AND " +
								"tblJOB.fldlngMYOBSalesTableID <= 0 AND tblJOB.fldlngMYOBDoNotSendTo = 0";
				
				// Part2 reads these columns by number: 1 job id, 2 site id, 4 employee id, 5
				// employee name, 6 site address, 7 to 9 the lists filled below, 10 job date, 12
				// job cost, 13 to 15 title, customer name and other name, 20 the contact's card
				// link and 21 the job's invoice number. Style 108 in CONVERT formats the start
				// time as hh:mi:ss.
				using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) {
					DataTable dtJobs = new DataTable();
					dtJobs = eb.VALNOTECDataSelect(sql);
					_grdData.DataSource = dtJobs;
					_grdData.Cols[0].DataType = typeof(bool);
					_grdData.AllowEditing = true;
					_grdData.Cols[0].AllowEditing = true;

					for (int i = 1; i < _grdData.Cols.Count; i++) {
						_grdData.Cols[i].AllowEditing = false;
					}
					_grdData.Redraw = true;
					Cursor.Current = Cursors.Default;
					Application.DoEvents();

					//Read the records and update the required columns
					string sTec = string.Empty;
					string sJobSvc = string.Empty;
					string sJobQty = string.Empty;
					string sLocation = string.Empty;
					for (int iRow = 1; iRow < _grdData.Rows.Count; iRow++) {
						_lblStatusBarText.Text = "Updating Row " + iRow.ToString() + " of " + (_grdData.Rows.Count - 1).ToString();
						_grdData.ShowCell(iRow, 0);
						Application.DoEvents();

						// Fills the blank columns for each row. The employee name comes from the
						// employee id and the site address from the site id. From the job id come
						// the comma-separated lists that Part2 splits: the method's return value
						// goes to column 7, and its sJobSvc and sJobQty outputs go to columns 8
						// and 9.
						_grdData[iRow, 5] = eb.GetEmployeeName(StringConversionExtensions.ToInt(_grdData[iRow, 4].ToString()));
						_grdData[iRow, 6] = eb.GetSiteAddress(StringConversionExtensions.ToInt(_grdData[iRow, 2].ToString()));
						_grdData[iRow, 7] = eb.GetMYOBJobServicesCodes(StringConversionExtensions.ToInt(_grdData[iRow, 1].ToString()), out sTec, out sJobSvc, out sJobQty, out sLocation);
						_grdData[iRow, 8] = sJobSvc;
						_grdData[iRow, 9] = sJobQty;
					}
				}

				clsMisc.ValidatePath("C:\\PELRORIX\\TelreZo");
				string sCSVPathAndFilename = "C:\\PELRORIX\\TelreZo\\CompareSalesJobsToMYOB" + 
					DateTime.Now.ToString("yyyyMMddHHmm") + ".csv";
				_grdData.SaveGrid(sCSVPathAndFilename,
					              C1.Win.C1FlexGrid.FileFormatEnum.TextComma,
 					              C1.Win.C1FlexGrid.FileFlags.IncludeFixedCells);
				// Same save-and-reload as the contacts listing. The minute-stamped file is the
				// saved copy of this listing.
				_grdData.Rows.Fixed = 0;
				_grdData.LoadGrid(sCSVPathAndFilename, C1.Win.C1FlexGrid.FileFormatEnum.TextComma);
				_grdData.Rows.Fixed = 1;
			_lblStatusBarText.Text = "Done (" + (_grdData.Rows.Count - 1).ToString() + " Records)";
			Application.DoEvents();
			return 0;
		}

		/// <summary>
		/// Sends each ticked job as a sale. A row qualifies with a positive job id, a positive card
		/// link and a non-empty column 7. For each such row the method builds a multi-line
		/// Import_Item_Sales insert and checks its inc-tax total against the job cost. It then runs
		/// the insert in a transaction, finds the new SaleID and writes it to tblJOB and
		/// tblTransactions. Completed rows are removed, and rows with a duplicate invoice number, a
		/// total mismatch or a failed step stay and are logged.
		/// </summary>
		public int CompareVALNOTECJobsToMYOBSalesPart2(int iSilent) {
			Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();

			clsMisc.WriteStringToFile("C:\\PELRORIX\\TelreZo\\CompareVALNOTECJobsToMYOBSalesERRORS.txt", "", true, false);
			string sError = String.Empty;

			using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) {
				OpenODBCConnection();
				// The highest SaleID seeds a counter that supplies invoice numbers for jobs that
				// have none. Each such job takes the current value and then increments it, so with
				// a maximum of 500 the first two such jobs get 500 and 501.
				OdbcDataAdapter odbcDA = new OdbcDataAdapter("SELECT MAX(SaleID) FROM Sales",
												 _OdbcConn);
				DataTable dt = new DataTable();
				odbcDA.Fill(dt);
				Int32 lSalesID = StringConversionExtensions.ToInt(dt.Rows[0][0]);
		
				//Now what has been selected
				for (int iRow = 1; iRow < _grdData.Rows.Count; iRow++) {
					_lblStatusBarText.Text = "Processing Row " + (iRow).ToString() + " of " + (_grdData.Rows.Count - 1).ToString();
					_grdData.ShowCell(iRow, 0);
					Application.DoEvents();

					if (StringConversionExtensions.ToDouble(_grdData[iRow, 1]) <= 0 || 
						StringConversionExtensions.ToDouble(_grdData[iRow, 20]) <= 0 || 
						_grdData[iRow, 7].ToString().Length <= 0 ||
						_grdData.GetCellCheck(iRow, 0) == C1.Win.C1FlexGrid.CheckEnum.Unchecked) {
					} else {
						// The memo sent to the sale is the site address, the employee name and
						// column 7, joined with semicolons.
						string sAddress = _grdData[iRow, 6] + "; " + _grdData[iRow, 5] + "; " + _grdData[iRow, 7];
						decimal dGST = decimal.Round(StringConversionExtensions.ToDecimal(_grdData[iRow, 12].ToString()) / 11, 2);
						decimal dTotal = StringConversionExtensions.ToDecimal(_grdData[iRow, 12].ToString()) - dGST;
						decimal dCreditsSoFar = 0;

						// Only the first returned row's credit amount is used, as the amount
						// already paid for this job.
						string sql = "SELECT DISTINCT tblTransactions.fldlngAnyUniqueID, tblTransactions.fldcurrCredit AS Credits " +
									 " FROM tblTransactions INNER JOIN " +
									 " tblCustomer ON tblTransactions.fldlngCustomerUniqueID = tblCustomer.fldlngBranchUniqueID INNER JOIN " +
                                     " tblJOB ON tblTransactions.fldlngBranchUniqueID = tblJOB.fldlngCustuID " +
                                     " WHERE (tblTransactions.fldintDeleted = 0) AND fldtxtSourceTableName = 'tblPayments' AND " +
                                     " (tblTransactions.fldlngAnyUniqueID = " + StringConversionExtensions.ToLong(_grdData[iRow, 1]) + ")";
						DataTable dtCredits = eb.VALNOTECDataSelect(sql);
						if (dtCredits.Rows.Count > 0) {
							dCreditsSoFar = StringConversionExtensions.ToDecimal(dtCredits.Rows[0][1]);
						}

						//Are there multiple techs? Need to allocate code for each tech
						string [] tecs = System.Text.RegularExpressions.Regex.Split(_grdData[iRow, 7].ToString().Trim(), ",");
						// Columns 7, 8 and 9 are split on commas and paired by position. Part i of
						// column 7 becomes the line's ItemNumber, part i of column 8 its
						// tax-inclusive unit price and part i of column 9 its quantity. Columns 8
						// and 9 must therefore have at least as many parts as column 7, or the
						// indexing below throws.
						string [] codes = System.Text.RegularExpressions.Regex.Split(_grdData[iRow, 8].ToString().Trim(), ",");
						string [] qtys = System.Text.RegularExpressions.Regex.Split(_grdData[iRow, 9].ToString().Trim(), ",");
						// The job date is parsed with the current culture and rewritten day-first
						// for the SaleDate and ShippingDate values.
						string sSaleDate = String.Format("{0:dd/MM/yyyy}", DateTime.Parse(_grdData[iRow, 10].ToString()));
						string sInvoiceNumber = String.Empty;
						string sJobSheetNumber = _grdData[iRow, 1].ToString();

						//We may need to create a unique Sales.InvoiceNumber
						if (_grdData[iRow, 21].ToString().Trim().Length > 0) {
							// An existing VALNOTEC invoice number is cut to eight characters. When
							// its first two characters equal the branch id, the last eight are
							// kept; otherwise the first eight are kept. With branch 12, 1200004567
							// becomes 00004567 and AB123456789 becomes AB123456.
							sInvoiceNumber = _grdData[iRow, 21].ToString().Trim();
							if (StringExtensions.Left(sInvoiceNumber, 2) == eb.BranchID.ToString()) {
								sInvoiceNumber = StringExtensions.Right(sInvoiceNumber, 8);
							} else {
								sInvoiceNumber = StringExtensions.Left(sInvoiceNumber, 8);
							}
						} else {
							sInvoiceNumber = (lSalesID++).ToString();
						}

						//Check if job has not been exported for some reason
						sql = "SELECT ShipToAddress " +
							  " FROM Sales " + 
							  " WHERE InvoiceNumber = '" + EscapeSql(sInvoiceNumber) + "'";	
						odbcDA = new OdbcDataAdapter(sql, _OdbcConn);
						dt = new DataTable();
						odbcDA.Fill(dt);
						// An invoice number already present in Sales means nothing is inserted:
						// the row is logged and stays on the grid.
						if (dt.Rows.Count > 0) {
							sError = "VALNOTEC/MYOB Error - InvoiceNumber = " + sInvoiceNumber + " already exists, Name = " + 
								_grdData[iRow, 13] + " " + _grdData[iRow, 15] + " " + _grdData[iRow, 14] + ", Address = " + _grdData[iRow, 6];
							clsMisc.WriteStringToFile("C:\\PELRORIX\\TelreZo\\CompareVALNOTECJobsToMYOBSalesERRORS.txt", sError + "\r\n", true, true);
							continue;
						} else {

							// The credit already paid is split evenly across the lines and written
							// as each line's AmountPaid. For example, 90 over three lines gives 30
							// each.
							dCreditsSoFar = dCreditsSoFar / tecs.Length;

							// One INSERT statement carries every line of the sale as a separate
							// row tuple after VALUES.
							String sqlSales = "INSERT INTO Import_Item_Sales " + 
											" (RecordID, Memo, SaleDate, " +
											" InvoiceNumber, CustomersNumber, ItemNumber, DeliveryStatus, " + 
											" Quantity, ExTaxPrice, IncTaxPrice, " +
											" ExTaxTotal, IncTaxTotal, ShippingDate, " +
											" TaxCode, GSTAmount,  " +
											" PaymentIsDue, SaleStatus, AmountPaid, " +
											" DiscountDays, BalanceDueDays, PercentDiscount, " +
											" PercentMonthlyCharge " +
											" ) VALUES ";

							decimal dTotalSalesValue = 0;

							for (int i = 0; i < tecs.Length; i++) {

								// Each line's tax-inclusive price is split into GST, one eleventh
								// rounded to cents, and the ex-tax remainder, and both are then
								// multiplied by the quantity. A price of 55 and a quantity of 2
								// give GST 5.00, ex-tax price 50.00, ex-tax total 100.00, inc-tax
								// total 110.00 and GST amount 10.00.
								decimal dItemGST = decimal.Round(StringConversionExtensions.ToDecimal(codes[i]) / 11, 2);
								decimal dExTaxPrice = StringConversionExtensions.ToDecimal(codes[i]) - dItemGST;
								decimal dExTaxTotal = dExTaxPrice * StringConversionExtensions.ToDecimal(qtys[i]);
								decimal dIncTaxTotal = StringConversionExtensions.ToDecimal(codes[i]) * StringConversionExtensions.ToDecimal(qtys[i]);
								decimal dGSTQuantity = dItemGST * StringConversionExtensions.ToDecimal(qtys[i]);

								dTotalSalesValue = dTotalSalesValue + dIncTaxTotal;

								// The tuples are wrapped in one extra pair of parentheses: one
								// opens before the first tuple and one closes after the last, with
								// a comma between tuples. Two lines therefore give VALUES (( ... )
								// , ( ... )).
								if (i == 0) {
									sqlSales = sqlSales + "(";
								}

								sqlSales = sqlSales + "( '" +
									EscapeSql(_grdData[iRow, 20]) + "', '" +
									EscapeSql(sAddress.Trim()) + "', '" +
									sSaleDate + "',  '" +
									EscapeSql(sInvoiceNumber) + "', '" +
									EscapeSql(sJobSheetNumber) + "', '" +
									EscapeSql(tecs[i]) + "', 'A',  " +
									StringConversionExtensions.ToDecimal(qtys[i]) + ", " +
									dExTaxPrice + ", " +
									StringConversionExtensions.ToDecimal(codes[i]) + ",  " +
									dExTaxTotal + ", " +
									dIncTaxTotal + ", '" +
									sSaleDate + "',  'GST', " +
									dGSTQuantity + ",  0, 'I', " +
									dCreditsSoFar + ",  0, 0, 0, 0)";
								if (tecs.Length > 0) {

									if (i < tecs.Length - 1) {
										sqlSales = sqlSales + " , ";
									}
									if (i == tecs.Length - 1) {
										sqlSales = sqlSales + ")";
									}
								}
							}

							//A little extra error checking
							if (dTotalSalesValue != StringConversionExtensions.ToDecimal(_grdData[iRow, 12])) {
								// The summed inc-tax line totals must equal the job cost exactly.
								// Otherwise the row is coloured LemonChiffon, logged and kept, and
								// nothing is sent for it.
								_grdData.Rows[iRow].StyleNew.BackColor = Color.LemonChiffon;
								sError = "Invoice totals error - InvoiceNumber = " + sInvoiceNumber + ", Name = " + 
									_grdData[iRow, 13] + " " + _grdData[iRow, 15] + " " + _grdData[iRow, 14] + ", Address = " + _grdData[iRow, 6];
									clsMisc.WriteStringToFile("C:\\PELRORIX\\TelreZo\\CompareVALNOTECJobsToMYOBSalesERRORS.txt", sError + "\r\n", true, true);
							} else {
								//Add records to MYOB
								OdbcCommand odbcCommand = _OdbcConn.CreateCommand();
								OdbcTransaction odbcTransAction = null;
								try {
									// The insert is sent in its own transaction, so a rejected
									// sale leaves no partial lines behind.
									odbcTransAction = _OdbcConn.BeginTransaction();
									odbcCommand.CommandText = sqlSales;
									odbcCommand.Transaction = odbcTransAction;
									odbcCommand.ExecuteNonQuery();
									odbcTransAction.Commit();
								}
								catch (OdbcException odbcException) {
									// An ODBC error is logged once per message, but the loop
									// carries on to the SaleID lookup, which logs its own error
									// and keeps the row if no sale was created. A general
									// exception skips straight to the next row.
									odbcTransAction.Rollback();
									foreach (OdbcError odbcError in odbcException.Errors) { 
										sError = "ODBC/MYOB Error '" + odbcError.Message + "' - InvoiceNumber = " + 
											sInvoiceNumber + ", Name = " + 
											_grdData[iRow, 13] + " " + _grdData[iRow, 15] + " " + _grdData[iRow, 14] + ", Address = " + _grdData[iRow, 6];
										clsMisc.WriteStringToFile("C:\\PELRORIX\\TelreZo\\CompareVALNOTECJobsToMYOBSalesERRORS.txt", sError + "\r\n", true, true);
									}
								} 
								catch (Exception Ex) {
									sError = "General Error '" + Ex.Message + "' - InvoiceNumber = " + 
										sInvoiceNumber + ", Name = " + 
										_grdData[iRow, 13] + " " + _grdData[iRow, 15] + " " + _grdData[iRow, 14] + ", Address = " + _grdData[iRow, 6];
									clsMisc.WriteStringToFile("C:\\PELRORIX\\TelreZo\\CompareVALNOTECJobsToMYOBSalesERRORS.txt", sError + "\r\n", true, true);
									continue;
								}

								//And then update VALNOTEC JOB table List Set SalesID = Sales.SaleID where JobID is the same
								sql = "SELECT SaleID " +
									" FROM Sales " + 
									" WHERE CustomerPONumber = '" + EscapeSql(sJobSheetNumber) + "'";	
								// The new sale is found by a CustomerPONumber equal to the job id
								// that was sent as CustomersNumber. Only the first matching SaleID
								// is used.
								odbcDA = new OdbcDataAdapter(sql, _OdbcConn);
								dt = new DataTable();
								odbcDA.Fill(dt);
								if (dt.Rows.Count > 0) {
									// The SaleID and send date are written to the job, then the
									// SaleID is written to every transaction whose
									// fldlngAnyUniqueID is that job id. VALNOTECDataInsert is the
									// call used to run these UPDATE statements.
									sql = "UPDATE tblJOB " +
										" SET fldlngMYOBSalesTableID = " + dt.Rows[0][0] + ",  " +
										" flddateMYOBSentToDate = '" + clsMisc.ConvertDateAsStringAUToDateAsStringUSA(DateTime.Now.ToString()) + "' " +
										" WHERE fldlngBranchUniqueID = " + StringConversionExtensions.ToLong(_grdData[iRow, 1]);
									eb.VALNOTECDataInsert(sql);
									sql = "UPDATE tblTransactions " +
										" SET fldlngMYOBSalesTableID = " + dt.Rows[0][0] + 
										" WHERE fldlngAnyUniqueID = " + StringConversionExtensions.ToLong(_grdData[iRow, 1]);
									eb.VALNOTECDataInsert(sql);
								} else {
									sError = "General Error 'Failed to update VALNOTEC tblJOB and tblTransactions where JobID = " + _grdData[iRow, 1] + " with MYOB SaleID' - InvoiceNumber = " + 
										sInvoiceNumber + ", Name = " + 
										_grdData[iRow, 13] + " " + _grdData[iRow, 15] + " " + _grdData[iRow, 14] + ", Address = " + _grdData[iRow, 6];
									clsMisc.WriteStringToFile("C:\\PELRORIX\\TelreZo\\CompareVALNOTECJobsToMYOBSalesERRORS.txt", sError + "\r\n", true, true);
									continue;
								}
								// Same remove-and-step-back as in the contacts export, so the row
								// that moves up into this index is not skipped.
								_grdData.Rows.Remove(iRow--);
							}
						}
					}
				}
			}
			
			CloseODBCConnection();
			_lblStatusBarText.Text = "Done (" + (_grdData.Rows.Count - 1).ToString() + " Records)";
			Application.DoEvents();

			if (iSilent == 0) {
				if (_grdData.Rows.Count > 1) {
					MessageBox.Show("The records displayed on the grid failed to export (or were not required) to MYOB\nPress Ok to view error report");
					Process.Start("C:\\PELRORIX\\TelreZo\\CompareVALNOTECJobsToMYOBSalesERRORS.txt");
				} else {
					MessageBox.Show("Completed successfully");
				}
			}
			return 0;
		}

		/// <summary>
		/// Lists every item code with an Import checkbox and saves a raw snapshot. It then replaces
		/// commas in the code and name with spaces and colours MistyRose the codes that
		/// tblTreatment already has. The uncoloured rows are the candidates for Part2.
		/// </summary>
		public int CompareMYOBTreatmentCodesWithVALNOTECPart1() {

				string sql = "SELECT DISTINCT '' As Import, " +
							"Items.ItemNumber, " +
							"Items.ItemName " +
							"FROM " +
							"MYOB.Items Items " +
							"ORDER BY Items.ItemNumber";

				Cursor.Current = Cursors.WaitCursor;
				_lblStatusBarText.Text = "Loading treatment codes ...";
				Application.DoEvents();

				OpenODBCConnection();
				OdbcDataAdapter odbcDA = new OdbcDataAdapter(sql, _OdbcConn);
				DataTable dt = new DataTable();
				odbcDA.Fill(dt);
				_grdData.DataSource = dt;

				_grdData.Cols[0].DataType = typeof(bool);
				_grdData.AllowEditing = true;
				_grdData.Cols[0].AllowEditing = true;

				for (int i = 1; i < _grdData.Cols.Count; i++) {
					_grdData.Cols[i].AllowEditing = false;
				}
				_grdData.Redraw = true;
				Application.DoEvents();
			
				//Save it for later import
				clsMisc.ValidatePath("C:\\PELRORIX\\TelreZo");
				_grdData.SaveGrid("C:\\PELRORIX\\TelreZo\\RawTreatmentCodeData" +
					DateTime.Now.ToString("yyyyMMddHHmm") + ".csv",
					C1.Win.C1FlexGrid.FileFormatEnum.TextComma,
					C1.Win.C1FlexGrid.FileFlags.IncludeFixedCells);

			// The loop starts at row 0, so the header cells are rewritten the same way. The raw
			// snapshot above was saved before this replacement, with the commas still in place.
			for (int i = 0; i < _grdData.Rows.Count; i++) {
					_grdData[i, 1] = _grdData[i, 1].ToString().Replace(",", " "); //Get rid of any commas here
					_grdData[i, 2] = _grdData[i, 2].ToString().Replace(",", " "); //Get rid of any commas here
				}

			using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) {
				for (int i = 1; i < _grdData.Rows.Count; i++) {
					// Codes are compared after trimming and escaping, the same form in which
					// AddTreatment looks them up and stores them.
					dt = eb.VALNOTECDataSelect("SELECT fldlngBranchUniqueID FROM tblTreatment WHERE fldtxtTreatmentCode = '" + EscapeSql(_grdData[i, 1].ToString().Trim()) +"'");
					if (dt.Rows.Count > 0) {
						_grdData.Rows[i].StyleNew.BackColor = Color.MistyRose;
					}
				}
			}
			CloseODBCConnection();
			_lblStatusBarText.Text = "Done (" + (_grdData.Rows.Count - 1).ToString() + " Records)";
			Cursor.Current = Cursors.Default;
			Application.DoEvents();
			return 0;
		}

		/// <summary>
		/// Adds each ticked row's code and name through AddTreatment. For a code already present,
		/// AddTreatment returns the existing id and inserts nothing, so ticking a MistyRose row
		/// adds no record.
		/// </summary>
		public int CompareMYOBTreatmentCodesWithVALNOTECPart2() {
			using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) {
				for (int i = 1; i < _grdData.Rows.Count; i++) {
					if (_grdData[i, 1].ToString().Length <= 0 || 
						_grdData.GetCellCheck(i, 0) == C1.Win.C1FlexGrid.CheckEnum.Unchecked) {
					} else {
						_lblStatusBarText.Text = "Adding treatment - " + _grdData[i, 1].ToString();
						Application.DoEvents();
						AddTreatment(eb, _grdData[i, 1].ToString(), _grdData[i, 2].ToString());
					}
				}
			}
			MessageBox.Show("Completed successfully");
			return 0;
		}

		public int DEVELOPERONLYReSyncVALNOTECSitesToMYOB() {
			return 0;
		}

		public int DEVELOPERONLYShortTermTesting() {
			DialogResult dr = MessageBox.Show("Do you want to proceed? ",
						 "safety catch only for VALNOTEC",
						 MessageBoxButtons.YesNo,
						 MessageBoxIcon.Question,
						 MessageBoxDefaultButton.Button2,
						 0);

			if (dr != DialogResult.Yes) { return 0;}

			OpenODBCConnection();
			OdbcDataAdapter odbcDA = new OdbcDataAdapter("SELECT top 1 SaleID FROM Sales ORDER BY SaleID",
							 _OdbcConn);
			DataTable dt = new DataTable();
			odbcDA.Fill(dt);
			_grdData.DataSource = dt;
			_grdData.Redraw = true;
			Application.DoEvents();
			
			CloseODBCConnection();

			return 0;
		}

		private int FindRow(DataTable dt, string sWhatToFind, int iCompareColumn) {
			for (int i = 0; i < dt.Rows.Count; i++) {
				if (sWhatToFind.Trim().ToUpper() == dt.Rows[i][iCompareColumn].ToString().Trim().ToUpper()) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Reads a CSV file as a table through the text ODBC driver. The folder is the data source,
		/// and the file name in brackets is the table, so the whole file is selected.
		/// </summary>
		public DataTable csvToDataTable(string sPath, string sFilename) {
			return csvToDataTable(sPath, sFilename, "select * from [" + sFilename + "]");
		}

		/// <summary>
		/// The connection is never opened explicitly, because DataAdapter.Fill opens a closed
		/// connection for the fill and closes it again. The resulting columns are whatever the
		/// driver infers from the file.
		/// </summary>
		public DataTable csvToDataTable(string sPath, string sFilename, string sSelectQuery) {

			string connectionString = @"Driver={Microsoft Text Driver (*.txt; *.csv)};Dbq=" + sPath + ";";
			OdbcConnection conn = new OdbcConnection(connectionString);

			OdbcDataAdapter objCommand = new OdbcDataAdapter(sSelectQuery, conn);
			DataTable excelDataSet = new DataTable();
			objCommand.Fill(excelDataSet);

			return excelDataSet;
		} 

		/// <summary>
		/// The UPDATE has no WHERE clause, so every tblMailAddr row loses its card link.
		/// </summary>
		public int RemoveMYOBLinksFromtblCustomer() {

			using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) {
				string sql = "UPDATE tblMailAddr " +
							 " SET fldlngMYOBCustomerTableID = 0";
				eb.VALNOTECDataUpdate(sql);
			}
			return 0;
		}

		/// <summary>
		/// Unlinks jobs sent within a date range, with both bounds inclusive. Transactions are
		/// cleared first, one UPDATE per job found, because the final job UPDATE resets
		/// flddateMYOBSentToDate to a fixed early date. After that reset, the same range would no
		/// longer find those jobs.
		/// </summary>
		public int RemoveMYOBLinksFromtblJobtblTransactions(ProgressBar prbProgressBar, Label lblStatusText,
															DateTime dtStartDate, DateTime dtEndDate) {
			using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) {
				String sql = "SELECT fldlngBranchUniqueID " +
							 " FROM tblJOB " +
							 " WHERE flddateMYOBSentToDate >= '" + clsMisc.ConvertDateAsStringAUToDateAsStringUSA(dtStartDate.ToString()) +
							 "' AND " +
							 " flddateMYOBSentToDate <= '" + clsMisc.ConvertDateAsStringAUToDateAsStringUSA(dtEndDate.ToString()) +
							 "'";
				DataTable dt = eb.VALNOTECDataSelect(sql);
				if (dt.Rows.Count > 0) {
					prbProgressBar.Minimum = 0;
					prbProgressBar.Value = 0;
					prbProgressBar.Maximum = dt.Rows.Count;
					prbProgressBar.Visible = true;
					lblStatusText.Text = "";
					for (int i = 0; i < dt.Rows.Count; i++) {
						sql = "UPDATE tblTransactions " +
							  " SET fldlngMYOBSalesTableID = 0" +
							  " WHERE fldlngAnyUniqueID = " + dt.Rows[i][0];
						eb.VALNOTECDataUpdate(sql);
						prbProgressBar.Value = prbProgressBar.Value + 1;
					}
				}			
				//Now clean up the job record
				sql = "UPDATE tblJOB " +
					  " SET fldlngMYOBSalesTableID = 0, " +
					  " flddateMYOBSentToDate = '01/01/1980' " +
					  " WHERE flddateMYOBSentToDate >= '" + clsMisc.ConvertDateAsStringAUToDateAsStringUSA(dtStartDate.ToString()) +
					  "' AND " +
					  " flddateMYOBSentToDate <= '" + clsMisc.ConvertDateAsStringAUToDateAsStringUSA(dtEndDate.ToString()) +
					  "'";
				eb.VALNOTECDataUpdate(sql);
			}
			// Set even when no jobs matched; in that case the bar keeps whatever Minimum and
			// Maximum it already had.
			prbProgressBar.Value = prbProgressBar.Maximum;
			lblStatusText.Text = "COMPLETED";
			Application.DoEvents();
			return 0;
		}

		/// <summary>
		/// Rebuilds every link from the customer cards. First all tblMailAddr links are cleared.
		/// Then each card whose CardIdentification is non-empty and not '*None' writes its
		/// CardRecordID into fldlngMYOBCustomerTableID on the tblMailAddr row whose id equals that
		/// CardIdentification. Cards whose identification converts to 0 are skipped.
		/// </summary>
		public int RelinkVALNOTECWithMYOB(ProgressBar prbProgressBar, Label lblStatusText) {

			using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) {
				//Clear out all old MYOB links first
				string sql = "UPDATE tblMailAddr SET fldlngMYOBCustomerTableID = 0";
				eb.VALNOTECDataUpdate(sql);

				//Now bring down all the MYOB.Customers and update the VALNOTEC3 tblMailAddr reference by looking 
				//up Customer.CardIdentification with tblMailAddr.fldLngBranchUniqueID
				OpenODBCConnection();
				Application.DoEvents();
				sql = "SELECT CardRecordID, CardIdentification " +
					" FROM Customers " +
					" WHERE LENGTH(CardIdentification) > 0 AND CardIdentification != '*None'";
				OdbcDataAdapter odbcDA = new OdbcDataAdapter(sql, _OdbcConn);
				DataTable dt = new DataTable();
				odbcDA.Fill(dt);
				if (dt.Rows.Count > 0) {
					prbProgressBar.Minimum = 0;
					prbProgressBar.Value = 0;
					prbProgressBar.Maximum = dt.Rows.Count;
					prbProgressBar.Visible = true;
					lblStatusText.Text = "";
					for (int i = 0; i < dt.Rows.Count; i++) {
						prbProgressBar.Value = prbProgressBar.Value + 1;
						Application.DoEvents();
						if (StringConversionExtensions.ToLong(dt.Rows[i][1]) == 0) {
							//Not really interested
						} else {
							sql = "UPDATE tblMailAddr " +
								  "SET fldlngMYOBCustomerTableID = " + dt.Rows[i][0] + 
								  " WHERE fldlngBranchUniqueID = " + StringConversionExtensions.ToLong(dt.Rows[i][1]);
							eb.VALNOTECDataUpdate(sql);
						}
					}					
				}
				// The count shown is the number of cards read, including the ones that were
				// skipped.
				prbProgressBar.Value = prbProgressBar.Maximum;
				lblStatusText.Text = "COMPLETED - " + (dt.Rows.Count).ToString() + " Records";
			}
			CloseODBCConnection();
			return 0;
		}

		public int MYOBExportDataSIMPLEEXAMPLE(C1.Win.C1FlexGrid.C1FlexGrid _grdData) {
			//use _OdbcConn
			OdbcDataAdapter odbcDA = new OdbcDataAdapter("SELECT * FROM Sales",
											 _OdbcConn);
			DataTable dt = new DataTable();
			odbcDA.Fill(dt);
			_grdData.DataSource = dt;
			return 0;
		}

		/// <summary>
		/// Reads the database file, program path, key file, user and password from the MYOB section
		/// and builds the driver connection string once. The string requests read-write access,
		/// which the import-table inserts in this class need.
		/// </summary>
		private void Initialise(string sDefaultConfigFilename, C1.Win.C1FlexGrid.C1FlexGrid grdData, C1.Win.C1Ribbon.RibbonLabel lblStatusBarText) {
			_grdData = grdData;
			_lblStatusBarText = lblStatusBarText;

			_sDatabaseFile = clsMisc.Instance.IniReadValue("MYOB", "database",
													 sDefaultConfigFilename);
			
			_sMYOBExecutableFile = clsMisc.Instance.IniReadValue("MYOB", "MYOBExecutable",
													 sDefaultConfigFilename);
			
			_sKeyFile = clsMisc.Instance.IniReadValue("MYOB", "KeyFile",
													 sDefaultConfigFilename);

			_sUser = clsMisc.Instance.IniReadValue("MYOB", "user",
													 sDefaultConfigFilename);
			
			_sPassword = clsMisc.Instance.IniReadValue("MYOB", "password",
													 sDefaultConfigFilename);

			_sODBCConnectionString = "Driver={MYOAU0901};" +
									"Database=" + _sDatabaseFile + ";" +
									"TYPE=MYOB;" +
									"UID=" + _sUser + ";" +
									"PWD=" + _sPassword + ";" +
									"KEY=" + _sKeyFile + ";" +
									"ACCESS_TYPE=READ_WRITE;" +
									"HOST_EXE_PATH=" + _sMYOBExecutableFile + ";" +
									"DRIVER_COMPLETION=DRIVER_PROMPT;" +
									"SQL_LOGIN_TIMEOUT=30;" +
									"SUPPRESS_WARNINGS=false;" +
									"NETWORK_PROTOCOL=TCPIP;";
		}
		/// <summary>
		/// Keeps at most one connection by closing any open one first. A failure is shown in a
		/// message box and swallowed, which leaves _OdbcConn unopened; callers are not told.
		/// </summary>
		private void OpenODBCConnection() {
			if (_OdbcConn != null && _OdbcConn.State != ConnectionState.Closed) {CloseODBCConnection();}

			try {
				_OdbcConn = new OdbcConnection(_sODBCConnectionString);
				_OdbcConn.Open();
			}
			catch (OdbcException odbcException) {
				MessageBox.Show(odbcException.Message);
			}
			catch (Exception Ex) {
				MessageBox.Show(Ex.Message);
			}
		}

		/// <summary>
		/// Setting the field to null marks the connection as gone. If Close throws, the error is
		/// shown and swallowed, and the field keeps the old object.
		/// </summary>
		private void CloseODBCConnection() {
			try {
				if (_OdbcConn != null) _OdbcConn.Close();
				_OdbcConn = null;
			}
			catch (OdbcException odbcException) {
				MessageBox.Show(odbcException.Message);
			}
			catch (Exception Ex) {
				MessageBox.Show(Ex.Message);
			}
		}

		/// <summary>
		/// Creates one tblJOB row for an imported sale, flagged completed, invoiced and paid, along
		/// with its job services. The employee comes from the first name in sEmployees. The start
		/// time is half an hour after that employee's latest start on the same date, and the finish
		/// is another half hour later. Quote and job value are both the invoice value, and the GST
		/// amount is that value divided by 11, unrounded.
		/// </summary>
		private int VALNOTECImportProcessJob(int iCustomerID, string sDate, string sEmployees, string sTreatmentCode, string sTreatmentDescription,
										string sMemo, string sMYOBCardRecordID, string sInvoiceNumber, decimal dInvoiceValue, string sSalesPerson,
			C1.Win.C1Ribbon.RibbonLabel _lblStatusBarText) {
			string sql = String.Empty;
			const int iJobStartMinute = 30;
			int iEmployeeID = 0;
			int iJOBUniqueID = 0;
			using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) {
				sEmployees = sEmployees.Replace(",", " "); //get rid of commas
				// Commas become spaces and runs of spaces are collapsed, so the split yields no
				// empty names. An empty string still splits into one empty entry, which the check
				// below catches.
				while (sEmployees.IndexOf("  ") >= 0) { sEmployees = sEmployees.Replace("  ", " ");}
				string [] techNames = System.Text.RegularExpressions.Regex.Split(sEmployees.Trim(), " ");
				iEmployeeID = 0;
				if (techNames.Length <= 0 || techNames[0].Trim().Length <= 0) {
					DataTable dt = eb.VALNOTECDataSelect("SELECT fldlngBranchUniqueID FROM tblEmployee WHERE fldtxtFirstName = 'UNKNOWN'");
					if (dt.Rows.Count > 0) {
						iEmployeeID = (int)dt.Rows[0][0];
					}
				} else {
					// Both branches break on the first pass, so only the first name is looked up.
					// A match gives that employee's id, and no match gives the id of the employee
					// named UNKNOWN.
					for (int i = 0; techNames.Length > 0 && i < techNames.Length; i++) {
						string s = "SELECT fldlngBranchUniqueID FROM tblEmployee WHERE fldtxtFirstName = '" + EscapeSql(techNames[i].Trim()) + "'";
						DataTable dt = eb.VALNOTECDataSelect(s);
						if (dt.Rows.Count > 0) {
							iEmployeeID = (int)dt.Rows[0][0];
							break;
						} else {
							DataTable dt1 = eb.VALNOTECDataSelect("SELECT fldlngBranchUniqueID FROM tblEmployee WHERE fldtxtFirstName = 'UNKNOWN'");
							iEmployeeID = (int)dt1.Rows[0][0];
							break;
						}
					}						
				}

				_lblStatusBarText.Text = "adding job";
				Application.DoEvents();

				string sJobDate = EscapeSql(clsMisc.ConvertDateAsStringAUToDateAsStringUSA(sDate));
				// sJobDate is already month-first, as VALNOTECImportProcessJobStartTime expects.
				// With no earlier job that day it returns 06:30, so the job runs from 07:00 to
				// 07:30.
				string sStartTime = VALNOTECImportProcessJobStartTime(iEmployeeID, sJobDate);
				DateTime dtStartTime = DateTime.Parse(sStartTime);
				dtStartTime = dtStartTime.AddMinutes(iJobStartMinute);
				string sAddTime = string.Format("{0:HH:mm}", dtStartTime);
				string sAddTime1 = string.Format("{0:HH:mm}", dtStartTime.AddMinutes(iJobStartMinute));
				string sNotes = 
					"Imported from MYOB on " + DateTime.Now.ToString("dd/MM/yyyy HH:mm") + 
					", Tech names - " + sEmployees +
					", MYOB Sales person - " + sSalesPerson;
                
				// Apostrophes and commas are removed from the memo before it joins the notes, and
				// the notes are then escaped as a whole in the insert.
				sMemo = sMemo.Replace("'", "");
				sMemo = sMemo.Replace(",", "");
				sNotes = sNotes + "\r\n " + sMemo;

				// fldlngMYOBSalesTableID receives sMYOBCardRecordID converted to a number, the
				// same value that is stored as the reference number. The job, end, invoice,
				// completion and quote dates all use the sale date, and the created date is today
				// in month-first form.
				sql =
					"INSERT INTO tblJOB " + 
					"(fldlngEmpuID, flddateJobDate, flddateJobEndDate, flddateInvoicedDate, fldlngMYOBSalesTableID, fldtimStartTime, " + 
					"fldtimFinishTime, fldtimExpDuration, fldintInvoiced, fldintPaid, fldintCompleted, fldintPaperworkReturned," + 
					"flddateCompletedDate, flddateQuoteDate, fldintAutoBooked, fldtxtJobStatus, fldlngCustuID, " + 
					"fldtxtReferenceNumber, fldtxtInvoiceNumber, fldcurrQuoteValue, fldcurrJobValue, fldcurrGSTAmount, fldmemComments," + 
					"flddateRecordCreatedDate " +
					") VALUES (" +
					iEmployeeID.ToString() + ", " +
					"'" + sJobDate + "', " +
					"'" + sJobDate + "', " +
					"'" + sJobDate + "'," +
					StringConversionExtensions.ToLong(sMYOBCardRecordID) + ", " +
					"'" + sAddTime + "', " +
					"'" + sAddTime1 + "', " +
					"'12:30', 1, 1, 1, 1, " +
					"'" + sJobDate + "'," +
					"'" + sJobDate + "', 1, 'Completed', " + iCustomerID.ToString() + ", " + 
					"'" + EscapeSql(sMYOBCardRecordID) + "', " + 
					"'" + EscapeSql(sInvoiceNumber) + "', " +
					dInvoiceValue.ToString() + ", " +  
					dInvoiceValue.ToString() + ", " +
					(dInvoiceValue / 11).ToString() + ", " +
					"'" + EscapeSql(sNotes) + "', " +
					"'" + string.Format("{0:MM/dd/yyyy}", DateTime.Now) + "')";				
				eb.VALNOTECDataInsert(sql);
				// The new job's id comes from VALNOTECUpdateBranchUniqueIDUsingMAXRecord on
				// tblJOB, and the job services are then attached to that id.
				iJOBUniqueID = eb.VALNOTECUpdateBranchUniqueIDUsingMAXRecord("tblJOB");

				VALNOTECImportProcessJobServiceAndTreatments(iJOBUniqueID, sDate, sTreatmentCode, sTreatmentDescription, _lblStatusBarText);
				MessageBox.Show("Code to add records to transaction table still to be done!!");
			}

			return 0;
		}

		/// <summary>
		/// The query orders by start time descending and only the first row is read, so the result
		/// is the employee's latest fldtimStartTime on that date, formatted HH:mm. With no jobs
		/// that day it returns 06:30.
		/// </summary>
		private string VALNOTECImportProcessJobStartTime(int iEmpoyeeID, string sDateInUSAFormat) {
			using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) {
				String sql = "SELECT fldtimStartTime " +
							 " FROM tblJOB " +
							 " WHERE fldlngEmpuID = " + iEmpoyeeID.ToString() + " AND " +
							 " flddateJobDate = '" + sDateInUSAFormat + "' " +
							 " ORDER BY fldtimStartTime DESC";
				DataTable dt = eb.VALNOTECDataSelect(sql);
				if (dt.Rows.Count > 0) {
					return string.Format("{0:HH:mm}", DateTime.Parse(dt.Rows[0][0].ToString()));
				}
				return "06:30";
			}
		}

		/// <summary>
		/// Each missing first name is inserted as an employee of type O, marked employed. Its code
		/// is the first two letters, its user name is the name itself and its password is a fresh
		/// GUID in 32-hex-digit N form. The new row's id is then assigned through the MAX-record
		/// helper.
		/// </summary>
		private int VALNOTECAddEmployees(C1.Win.C1Ribbon.RibbonLabel _lblStatusBarText) {
			string sql = String.Empty;
			using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) {
				for (int i = 0; i < _slEmployees.Count; i++) {
					DataTable dt = eb.VALNOTECDataSelect("SELECT fldlngBranchUniqueID FROM tblEmployee WHERE fldtxtFirstName = '" + _slEmployees[i].Trim() + "'");
					if (dt.Rows.Count > 0) {
					} else {

						_lblStatusBarText.Text = "adding Employees";
						Application.DoEvents();

						sql = "INSERT INTO tblEmployee (fldtxtFirstName, fldtxtEmpType, fldintEmployed, " +
								"fldtxtCode, fldtxtUserName, fldtxtPassword) VALUES ('" +
								_slEmployees[i].Trim() + "', " +
								"'O', " +
								"1," +
								"'" + StringExtensions.Left(_slEmployees[i].Trim(), 2) + "', " +
								"'" + _slEmployees[i].Trim() + "', " +
								"'" + Guid.NewGuid().ToString("N") + "')";
						eb.VALNOTECDataInsert(sql);
						int iUniqueID = eb.VALNOTECUpdateBranchUniqueIDUsingMAXRecord("tblEmployee");
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Splits sTreatmentCodes on commas and, for each code, finds or creates the treatment
		/// through AddTreatment. It then adds a tblJobService row with a one-year warranty that
		/// starts on the job date. Every code receives the same sTreatmentDescription, and a code
		/// without a treatment id is reported in a message box and skipped.
		/// </summary>
		private int VALNOTECImportProcessJobServiceAndTreatments(int iJobID, string sJobDate, string sTreatmentCodes, string sTreatmentDescription,
			C1.Win.C1Ribbon.RibbonLabel _lblStatusBarText) {
			string sql = string.Empty;
			int iTreatmentID = 0;
			using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) {
				_lblStatusBarText.Text = "Checking treatment - " + sTreatmentCodes;
				Application.DoEvents();
				string [] treatmentCodes = System.Text.RegularExpressions.Regex.Split(sTreatmentCodes.Trim(), ",");
				for (int i = 0; i < treatmentCodes.Length; i++) {
					iTreatmentID = AddTreatment(eb, treatmentCodes[i], sTreatmentDescription);
					if (iTreatmentID > 0) {
						_lblStatusBarText.Text = "adding JobService - " + treatmentCodes[i].Trim();
						Application.DoEvents();
						
						// sJobDate is the day-first sale date. It is parsed with the current
						// culture and a year is added; both the start and end dates are then
						// converted to month-first for the insert.
						string sWarrantyEnd = clsMisc.ConvertDateAsStringAUToDateAsStringUSA(DateTime.Parse(sJobDate).AddYears(1).ToString());
						string sWarrantyStart = clsMisc.ConvertDateAsStringAUToDateAsStringUSA(sJobDate);
						sql = "INSERT INTO tblJobService ( " +
							"fldlngJobuID, fldlngTreatmentuID, flddateWarrantyStart, flddateWarrantyEnd " +
							") VALUES (" +
							iJobID.ToString() + ", " +
							iTreatmentID.ToString() + "," +
							"'" + sWarrantyStart + "', " +
							"'" + sWarrantyEnd + "')";
						eb.VALNOTECDataInsert(sql);
						int iUniqueID = eb.VALNOTECUpdateBranchUniqueIDUsingMAXRecord("tblJobService");
				   } else {
						MessageBox.Show("OooPs! - no treatment ID For - " + treatmentCodes[i]);
					}
				}			
			}
			return 0;	
		}

		/// <summary>
		/// Returns the tblTreatment id for a code, creating the treatment when it is missing. An
		/// empty code maps to the treatment coded Unknown. A new code is written to tblTreatment
		/// with warranty length 12 and flags 1, mirrored into tblMYOBTreatment, and its
		/// tblTreatment id is returned. Only a zero-length code takes the Unknown path; a code made
		/// only of spaces is trimmed to empty on the other path.
		/// </summary>
		private int AddTreatment(LordaRen.clsLordaRen ds, string sTreatment, string sTreatmentDescription) {
			int iTreatmentID = 0;
			string strSql = string.Empty;
			if (!(sTreatment.Length > 0)) {
				DataTable dt = ds.VALNOTECDataSelect("SELECT fldlngBranchUniqueID FROM tblTreatment WHERE fldtxtTreatmentCode = 'Unknown'");
				if (dt.Rows.Count > 0) {
					iTreatmentID = (int)dt.Rows[0][0];
				} else {
					_lblStatusBarText.Text = "adding treatment - Unknown";
					Application.DoEvents();

					strSql = 
						"INSERT INTO tblTreatment (fldtxtTreatmentCode, fldtxtDescription, fldintWarrantyLength, fldlngFlags " +
						") VALUES ('Unknown', 'Unknown', 12, 1) "; 
					ds.VALNOTECDataInsert(strSql);
					iTreatmentID = ds.VALNOTECUpdateBranchUniqueIDUsingMAXRecord("tblTreatment");
					strSql = 
						"INSERT INTO tblMYOBTreatment (fldtxtTreatmentCode, fldtxtDescription, fldintWarrantyLength" +
						") VALUES ('Unknown', 'Unknown', 12) ";
					ds.VALNOTECDataInsert(strSql);
					ds.VALNOTECUpdateBranchUniqueIDUsingMAXRecord("tblMYOBTreatment");
				}
			} else {

				DataTable dt = ds.VALNOTECDataSelect("SELECT fldlngBranchUniqueID FROM tblTreatment WHERE fldtxtTreatmentCode = '" + EscapeSql(sTreatment.Trim()) + "'");
				if (dt.Rows.Count > 0) {
					iTreatmentID = (int)dt.Rows[0][0];
				} else {
					_lblStatusBarText.Text = "adding treatment - " + sTreatment;
					Application.DoEvents();

					strSql = 
						"INSERT INTO tblTreatment (fldtxtTreatmentCode, fldtxtDescription, fldintWarrantyLength, fldlngFlags " +
						") VALUES ('" + EscapeSql(sTreatment.Trim()) + "', " +
						"'" + EscapeSql(sTreatmentDescription) + "', " +
						"12, 1) ";
					ds.VALNOTECDataInsert(strSql);
					iTreatmentID = ds.VALNOTECUpdateBranchUniqueIDUsingMAXRecord("tblTreatment");
					strSql = 
						"INSERT INTO tblMYOBTreatment (fldtxtTreatmentCode, fldtxtDescription, fldintWarrantyLength" +
						") VALUES ('" + EscapeSql(sTreatment.Trim()) + "', " +
						"'" + EscapeSql(sTreatmentDescription) + "', " +
						"12) ";
					ds.VALNOTECDataInsert(strSql);
					ds.VALNOTECUpdateBranchUniqueIDUsingMAXRecord("tblMYOBTreatment");
				}
			}
			return iTreatmentID;
		}

		/// <summary>
		/// Writes the parsed customer rows into tblMailAddr and back-links each one to its card.
		/// iOffset is 1 when column 0 is an Import column and 0 otherwise, and the tick is not
		/// checked. A row is either rejected, coloured and skipped, used to fill a linked record
		/// that had no address, or inserted. Rows that reach the end then have their card's
		/// CardIdentification set through UpdateMYOBCustomerRecordOnly. Always returns 0.
		/// </summary>
		private int ImportMYOBCustomersDataInGridToVALNOTEC(int iOffset, out int iMYOBRejectCount, out int iVALNOTECRejectCount, out int iUserRejectCount, int iSilent) {
			using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) {
				string sql = string.Empty;
				string sVALNOTEC = string.Empty;
				int iSuburbID = 0;
				int lVALNOTECBranchUniqueID = 0;
				int iIndex = 0;
				iMYOBRejectCount = 0;
				iVALNOTECRejectCount = 0;
				iUserRejectCount = 0;
				OpenODBCConnection();
				Application.DoEvents();
	
				// Columns are read as offsets from the first customer column: +0 CardRecordID, +2
				// Name, +3 Lastname, +4 Firstname, +5 IsIndividual, +12 City and +14 Postcode. +16
				// to +20 are Lot, Unit, StreetNo, Street and POBox, and +21 to +25 are Phone1,
				// Phone2, Phone3, Fax and Email.
				for (int iRow = 1; iRow < _grdData.Rows.Count; iRow++) {
					for (int iCol = 0; iCol < _grdData.Cols.Count; iCol++) {
						_grdData[iRow, iCol] = _grdData[iRow, iCol] == null ? String.Empty : _grdData[iRow, iCol];
						_grdData[iRow, iCol] = _grdData[iRow, iCol].ToString().Replace("'", "");
					}

					_lblStatusBarText.Text = "Processing tblMailAddr addresses " + iRow + " of " + _grdData.Rows.Count;
					_grdData.ShowCell(iRow, 1);
					_grdData.Row = iRow;
					Application.DoEvents();

					//We will use MYOB.CardIdentification as a link to the VALNOTEC SITE MYOBCustomerTableID for myob database fidelity
					if (_grdData[iRow, iOffset + 16].ToString().Trim().Length <= 0 &&
						_grdData[iRow, iOffset + 17].ToString().Trim().Length <= 0 &&
						_grdData[iRow, iOffset + 18].ToString().Trim().Length <= 0 &&
						_grdData[iRow, iOffset + 19].ToString().Trim().Length <= 0 &&
						_grdData[iRow, iOffset + 20].ToString().Trim().Length <= 0) { 
						// Nothing was parsed from the address, so the row can be neither matched
						// nor stored and counts as a VALNOTEC reject.
						iVALNOTECRejectCount++;
					} else {

						// A blank postcode becomes 0000 so the numeric comparison has a value. The
						// suburb is matched on city name and postcode, then on the suburb named
						// UNKNOWN, which is created the first time it is needed.
						if (!(_grdData[iRow, iOffset + 14].ToString().Trim().Length > 0)) { _grdData[iRow, iOffset + 14] = "0000"; }
						DataTable dt = eb.VALNOTECDataSelect("SELECT fldlngBranchUniqueID FROM tblSuburbs " +
								" WHERE fldtxtSuburb = '" + _grdData[iRow, iOffset + 12].ToString().Trim() +
								"' AND " +
								" fldintPostCode = " + StringConversionExtensions.ToInt(_grdData[iRow, iOffset + 14].ToString().Trim()));
						if (dt.Rows.Count > 0) {
							iSuburbID = (int)dt.Rows[0][0];
						} else {
							DataTable dt1 = eb.VALNOTECDataSelect("SELECT fldlngBranchUniqueID FROM tblSuburbs WHERE fldtxtSuburb = 'UNKNOWN'");
							if (dt1.Rows.Count > 0) {
								iSuburbID = (int)dt1.Rows[0][0];
							} else {
								sql = "INSERT INTO tblSuburbs (fldtxtSuburb, fldintPostCode, fldtxtState, fldtxtCountry) VALUES " +
									"('UNKNOWN', " + 
									"0000, " +
									"'Unknown', " +
									"'AUSTRALIA') ";
								eb.VALNOTECDataInsert(sql);
								iSuburbID = eb.VALNOTECUpdateBranchUniqueIDUsingMAXRecord("tblSuburbs");
							}
						}

						//Check for Dupes first
						string sName = clsMisc.CleanToAlphaNumExcept(_grdData[iRow, iOffset + 3].ToString().Trim(), " ");
						// Duplicate check with the same matching as the compare listing: the
						// cleaned name against customer or company name, lot and unit with or
						// without prefix, and the other three parts exactly, among undeleted rows
						// only.
						dt = eb.VALNOTECDataSelect("SELECT fldlngBranchUniqueID, fldlngMYOBCustomerTableID " + 
									" FROM tblMailAddr " +
									" WHERE (fldtxtCustomerName = '" + sName + "' OR fldtxtCompanyName = '" + sName + "') AND " +
									" (fldtxtLotNumber = '" + _grdData[iRow, iOffset + 16].ToString().Trim() + "' OR fldtxtLotNumber = 'LOT " + _grdData[iRow, iOffset + 16].ToString().Trim() + "') AND " +
									" (fldtxtUnitNumber = '" + _grdData[iRow, iOffset + 17].ToString().Trim() + "' OR " +
									" fldtxtUnitNumber = 'UNIT " + _grdData[iRow, iOffset + 17].ToString().Trim() + "') AND " +
									" fldtxtStreetNumber = '" + _grdData[iRow, iOffset + 18].ToString().Trim() + "' AND " +
									" fldtxtStreetName = '" + _grdData[iRow, iOffset + 19].ToString().Trim() + "' AND " +
									" fldtxtPOBox = '" + _grdData[iRow, iOffset + 20].ToString().Trim() + "' AND " +
									" fldintDeleted = 0 ");
					
						if (dt.Rows.Count > 0) {
							//Found Record
							lVALNOTECBranchUniqueID = StringConversionExtensions.ToInt(dt.Rows[0][0]);
							// A linked match whose id is still some card's CardIdentification is
							// already done, so it is coloured Azure and skipped. A match that is
							// unlinked, or whose card no longer carries the id, falls through with
							// lVALNOTECBranchUniqueID set, so the card is re-linked below.
							if (StringConversionExtensions.ToInt(dt.Rows[0][1]) > 0) {
								//Checks out, now check MYOB to make sure it has not been deleted
								OdbcDataAdapter odbcDA = new OdbcDataAdapter("SELECT Customers.CardRecordID, Customers.CardIdentification " + 
									 "FROM MYOB.Customers " +
									 " WHERE Customers.CardIdentification = " + lVALNOTECBranchUniqueID, _OdbcConn);
							   
								dt = new DataTable();
								odbcDA.Fill(dt);
								if (dt.Rows.Count > 0) {
									_grdData.Rows[iRow].StyleNew.BackColor = Color.Azure;
									continue;
								}
							}
						} else { 

							// There is no match by name and address, so the code looks for an
							// undeleted row already linked to this CardRecordID.
							dt = eb.VALNOTECDataSelect("SELECT fldlngBranchUniqueID, fldlngMYOBCustomerTableID, " + 
							"fldtxtLotNumber, fldtxtUnitNumber, fldtxtStreetNumber, " +
							"fldtxtStreetName, fldtxtPOBox " +
							" FROM tblMailAddr " +
							" WHERE fldlngMYOBCustomerTableID = " + StringConversionExtensions.ToLong(_grdData[iRow, iOffset]) + " AND " +
							" fldintDeleted = 0");

							if (dt.Rows.Count > 0) {
								// A linked row with no address parts receives the parsed parts,
								// and iRow is stepped back so this grid row is processed again. On
								// that second pass the name-and-address check can find the row if
								// its name also matches. A linked row that has an address of its
								// own is coloured LemonChiffon. Either way, nothing else happens
								// on this pass.
								if (dt.Rows[0][2].ToString().Trim().Length <= 0 &&
									dt.Rows[0][3].ToString().Trim().Length <= 0 &&
									dt.Rows[0][4].ToString().Trim().Length <= 0 &&
									dt.Rows[0][5].ToString().Trim().Length <= 0 &&
									dt.Rows[0][6].ToString().Trim().Length <= 0){

									eb.VALNOTECDataUpdate(
										"UPDATE tblMailAddr SET " +
										" fldtxtLotNumber = '" + _grdData[iRow, iOffset + 16].ToString().Trim() + "', " +
										" fldtxtUnitNumber = '" + _grdData[iRow, iOffset + 17].ToString().Trim() + "', " +
										" fldtxtStreetNumber = '" + _grdData[iRow, iOffset + 18].ToString().Trim() + "', " +
										" fldtxtStreetName = '" + _grdData[iRow, iOffset + 19].ToString().Trim() + "', " +
										" fldtxtPOBox = '" + _grdData[iRow, iOffset + 20].ToString().Trim() + "' " +
										" WHERE fldlngBranchUniqueID = " + dt.Rows[0][0]);
									iRow--;	//reread to gather the updated info
								} else {
									_grdData.Rows[iRow].StyleNew.BackColor = Color.LemonChiffon;
								}
								continue;
							}

							//Not in VALNOTEC, add new record
							bool bFlag = (_grdData[iRow, iOffset + 5].ToString().Trim().ToUpper() == "Y" ? true : false);
							if (_grdData[iRow, iOffset + 19].ToString().Length > 50) _grdData[iRow, iOffset + 19] = StringExtensions.Left(_grdData[iRow, iOffset + 19].ToString(), 50);
							if (_grdData[iRow, iOffset + 2].ToString().Length > 50) _grdData[iRow, iOffset + 2] = StringExtensions.Left(_grdData[iRow, iOffset + 2].ToString(), 50);

							sql = "INSERT INTO tblMailAddr (fldtxtLotNumber, fldtxtUnitNumber, fldtxtStreetNumber,fldtxtStreetName, fldlngSuburb, fldtxtPOBox, " +
								"fldintIndividual, fldintCompany, fldtxtOtherName, fldtxtCompanyName, fldtxtCustomerName, fldtxtInvoiceName, fldtxtPhone, fldtxtHomePhone, " +
								"fldtxtWorkPhone, fldtxtFax, fldtxtEmail, fldlngMYOBCustomerTableID, flddateRecordCreatedDate ) VALUES ('" 
								+ _grdData[iRow, iOffset + 16] + "', '" + _grdData[iRow, iOffset + 17] + "', '" + _grdData[iRow, iOffset + 18] + "', '" 
								+ _grdData[iRow, iOffset + 19] + "', " + iSuburbID.ToString() + ", '" + _grdData[iRow, iOffset + 20] + "', " 
								+ (bFlag ? "1" : "0") + ", " + (bFlag ? "0" : "1") + ", '" + _grdData[iRow, iOffset + 4] 
								+ "', '" + _grdData[iRow, iOffset + 2] + "', '" + _grdData[iRow, iOffset + 3] + "', '" + _grdData[iRow, iOffset + 2] + "', '" 
								+ _grdData[iRow, iOffset + 21] + "', '" + _grdData[iRow, iOffset + 22] 
								+ "', '" + _grdData[iRow, iOffset + 23] + "', '" + _grdData[iRow, iOffset + 24] + "', '" 
								+ _grdData[iRow, iOffset + 25] + "', " + StringConversionExtensions.ToLong(_grdData[iRow, iOffset]) + ", '" + string.Format("{0:MM/dd/yyyy}",DateTime.Now) + "') ";
							string sError = string.Empty;
							// On an insert error the message is shown and the row is skipped
							// without linking.
							eb.VALNOTECDataInsert(sql, true, out sError);
							if (sError.Length > 0) {
								MessageBox.Show("clsMYOB():" + sError);
								continue;
							}
							Application.DoEvents();

							// The new row's id is assigned by the MAX-record helper. It is then
							// used for the job update below and as the CardID sent to the card.
							lVALNOTECBranchUniqueID = eb.VALNOTECUpdateBranchUniqueIDUsingMAXRecord("tblMailAddr");
							 
							// Jobs whose reference number equals this CardRecordID, as written by
							// the sales job import, get this contact as both invoice-to and
							// contact.
							sql = "UPDATE tblJOB " +
								" SET fldlngInvoiceTo = " + lVALNOTECBranchUniqueID.ToString() +
								",  fldlngContactID = " + lVALNOTECBranchUniqueID.ToString() +
								"  WHERE fldtxtReferenceNumber = '" + _grdData[iRow, iOffset] + "'";
							eb.VALNOTECDataUpdate(sql);
						}
						// Retry loop around the card update. A result of 0 ends it, and the first
						// 1 retries the same id once. A later 1, or any 2, moves iIndex to the
						// next row of dt when dt has more than one row and retries with that row's
						// id; otherwise it counts an MYOB reject and stops. iIndex is shared by
						// all rows of the call, and dt is whichever table this row's last lookup
						// left behind.
						int iMYOBFlags = 0, iLoopFlags = 0;

						while (true) {
							iMYOBFlags = UpdateMYOBCustomerRecordOnly(_grdData[iRow, iOffset + 2].ToString(), _grdData[iRow, iOffset].ToString(), lVALNOTECBranchUniqueID);
							switch (iMYOBFlags) {
								case 0:
									break;
								case 1:
								case 2:
									if (iMYOBFlags == 1 && iLoopFlags == 0) {
										iLoopFlags++;
										break;
									}
									iIndex++;
									if (dt.Rows.Count > 1 && iIndex < dt.Rows.Count) {
										lVALNOTECBranchUniqueID = StringConversionExtensions.ToInt(dt.Rows[iIndex][0]);
									} else {
										iMYOBRejectCount++;
										iMYOBFlags = 3;
									}
									break;

								default:
									iMYOBRejectCount++;
									break;
							}
							if (iMYOBFlags > 0 && iMYOBFlags < 3) { continue; } else { break; }
						}
					}
				}
			}

			CloseODBCConnection();
			return 0;
		}

		/// <summary>
		/// Sets an existing card's CardIdentification by inserting an Import_Customer_Cards row
		/// that names its RecordID, with CardID set to the VALNOTEC id. UPDATE DUPLICATES is sent
		/// first, in the same transaction. Returns 0 on success, and also after any error other
		/// than a duplicate card id, which is only shown.
		/// </summary>
		private int UpdateMYOBCustomerRecordOnly(string sCoLastName, string sRecordID, int iMailAddrID) {
			//Update MYOB.CardIdentification
			bool bReturn = true;
			if (bReturn) {
				OdbcCommand odbcCommand = _OdbcConn.CreateCommand();
				OdbcTransaction odbcTransAction = null;
				try {
					odbcTransAction = _OdbcConn.BeginTransaction();
  					odbcCommand.CommandText = "UPDATE DUPLICATES";
					odbcCommand.Transaction = odbcTransAction;
					odbcCommand.ExecuteNonQuery();
					odbcCommand.CommandText = "INSERT INTO Import_Customer_Cards " + 
											 " (CoLastName, RecordID, CardID, InvoiceDelivery " +
											 " ) VALUES ( '" +
											 EscapeSql(sCoLastName) + "' ,'" + EscapeSql(sRecordID) + "' ,'" +
											 iMailAddrID.ToString() + "', 'A')";
					odbcCommand.ExecuteNonQuery();
					odbcTransAction.Commit();
				}
				catch (OdbcException odbcException) {
					odbcTransAction.Rollback();
					// Only the first driver error is inspected. On Card ID not unique, the card
					// that already holds that id is re-pointed; a result of 0 from that makes this
					// method return 1 so the caller retries, and anything else returns 2.
					if (odbcException.Errors[0].Message.IndexOf("Card ID not unique") >= 0) {
						if (UpdateMYOBCustomerRecordOnlyWithRealBranchUniqueID(sCoLastName, sRecordID, iMailAddrID) == 0) { return 1; }
						return 2;
					} else {
						MessageBox.Show(GetADONETError(odbcException));
					}
				} 
				catch (Exception Ex) {
					MessageBox.Show(Ex.Message);
				}
			}
			return 0;
		}

		/// <summary>
		/// Frees a contested card id. It finds the card whose CardIdentification equals
		/// iMailAddrID, then the tblMailAddr row whose link is that card's CardRecordID. It then
		/// sets the card's CardIdentification to that row's own id, using the card's Lastname as
		/// CoLastName. Returns 0 when the card was re-pointed, 1 when no card holds the id or the
		/// import failed, and 2 when no tblMailAddr row links to the card.
		/// </summary>
		private int UpdateMYOBCustomerRecordOnlyWithRealBranchUniqueID(string sCoLastName, string sRecordID, int iMailAddrID) { 
			OdbcDataAdapter odbcDA = new OdbcDataAdapter("SELECT Customers.CardRecordID, Customers.CardIdentification, Customers.Name, Customers.Lastname, " +
				"Customers.Firstname, Customers.IsIndividual, Address.Street, Address.Location, " +
				"Address.StreetLine1, Address.StreetLine2, Address.StreetLine3, Address.StreetLine4 " +
				" FROM MYOB.Customers Customers LEFT JOIN MYOB.Address Address ON Address.CardRecordID = Customers.CardRecordID " +
				" WHERE Customers.CardIdentification = '" + iMailAddrID.ToString() + "'", _OdbcConn);
			DataTable dt = new DataTable();
			odbcDA.Fill(dt);
			if (dt.Rows.Count > 0) {
				//We need to find where it got messed up
				string sql = "SELECT fldlngBranchUniqueID " +
							 " FROM tblMailAddr " +
							 " WHERE fldlngMYOBCustomerTableID = " + dt.Rows[0][0];
				using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) {
					DataTable dt1 = new DataTable();
					dt1 = eb.VALNOTECDataSelect(sql);
					if (dt1.Rows.Count > 0) {
						OdbcCommand odbcCommand = _OdbcConn.CreateCommand();
						OdbcTransaction odbcTransAction = null;
						try {
							odbcTransAction = _OdbcConn.BeginTransaction();
  							odbcCommand.CommandText = "UPDATE DUPLICATES";
							odbcCommand.Transaction = odbcTransAction;
							odbcCommand.ExecuteNonQuery();
							odbcCommand.CommandText = "INSERT INTO Import_Customer_Cards " + 
													 " (CoLastName, RecordID, CardID, InvoiceDelivery " +
													 " ) VALUES ( '" +
													 EscapeSql(dt.Rows[0][3]) + "' ,'" + dt.Rows[0][0].ToString() + "' ,'" +
													 dt1.Rows[0][0].ToString() + "', 'A')";
							odbcCommand.ExecuteNonQuery();
							odbcTransAction.Commit();
						} catch (OdbcException odbcException) {
							odbcTransAction.Rollback();
							MessageBox.Show(GetADONETError(odbcException));
							return 1;
						}
						catch (Exception Ex) {
							MessageBox.Show(Ex.Message);
							return 1;
						}
					} else {
						return 2;
					}
				}
			} else {
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Imports the sales grid. It first offers to empty tblCustomer, tblJOB, tblTreatment and
		/// tblJobService, with No as the default button. Then, for each row that has a street or a
		/// suburb, it creates a tblCustomer site and a job through VALNOTECImportProcessJob. Rows
		/// with both street and suburb blank are logged to a minute-stamped reject file and
		/// skipped, and the grid itself is not changed.
		/// </summary>
		private int VALNOTECImportProcessSalesMemoDataInGridToVALNOTEC() {
			using (LordaRen.clsLordaRen eb = new LordaRen.clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true)) {
				string sql = string.Empty;
				string date = string.Empty;

				int iSuburbID = 0;
				int iCustomerUniqueID = 0;

				DialogResult dr = MessageBox.Show("Clean down tblCustomer, tblJOB, tblTreatment and tblJobService? ",
					 "pre-processing for VALNOTEC",
					 MessageBoxButtons.YesNo,
					 MessageBoxIcon.Question,
					 MessageBoxDefaultButton.Button2,
					 0);
				if (dr == DialogResult.Yes) {
					_lblStatusBarText.Text = "Cleaning down tblCustomer";
					Application.DoEvents();
					eb.VALNOTECDataUpdate("DELETE FROM tblCustomer");
					eb.VALNOTECDataUpdate("DELETE FROM tblJOB");
					eb.VALNOTECDataUpdate("DELETE FROM tblTreatment");
					eb.VALNOTECDataUpdate("DELETE FROM tblJobService");
				}

				for (int iRow = 1; iRow < _grdData.Rows.Count; iRow++) {

					if (_grdData[iRow, 7].ToString().Length <= 0 && _grdData[iRow, 8].ToString().Length <= 0) { 
						//Reject
						clsMisc.ValidatePath("C:\\PELRORIX\\TelreZo");
						clsMisc.WriteStringToFile("C:\\PELRORIX\\TelreZo\\ExportToEBStblCustomerRejects" + 
							DateTime.Now.ToString("yyyyMMddHHmm") + ".txt",
							"ProcessDataInGridToVALNOTEC: Rejected MYOB ID (Not Enough Data) - " + _grdData[iRow, 0].ToString() + "\r\n", true, true);
						continue;
					}

					_lblStatusBarText.Text = "adding tblCustomer addresses " + iRow + " of " + (_grdData.Rows.Count - 1);
					_grdData.ShowCell(iRow, 1);
					Application.DoEvents();

					// The suburb is matched by name only, falling back to the suburb named
					// UNKNOWN, which is created the first time it is needed.
					DataTable dt = eb.VALNOTECDataSelect("SELECT fldlngBranchUniqueID FROM tblSuburbs WHERE fldtxtSuburb = '" + EscapeSql(_grdData[iRow, 8].ToString().Trim()) + "'");
					if (dt.Rows.Count > 0) {
						iSuburbID = (int)dt.Rows[0][0];
					} else {
						DataTable dt1 = eb.VALNOTECDataSelect("SELECT fldlngBranchUniqueID FROM tblSuburbs WHERE fldtxtSuburb = 'UNKNOWN'");
						if (dt1.Rows.Count > 0) {
							iSuburbID = (int)dt1.Rows[0][0];
						} else {
							sql = "INSERT INTO tblSuburbs (fldtxtSuburb, fldintPostCode, fldtxtState, fldtxtCountry) VALUES " +
								"('UNKNOWN', " + 
								"0000, " +
								"'Unknown', " +
								"'AUSTRALIA') ";
							eb.VALNOTECDataInsert(sql);
							iSuburbID = eb.VALNOTECUpdateBranchUniqueIDUsingMAXRecord("tblSuburbs");
						}
					}

					// A sale date that does not parse is stored as a fixed early date; a valid one
					// is converted to month-first form.
					if (!clsMisc.IsDate(_grdData[iRow, 2].ToString())) {
						date = "01/01/1980";
					} else {
						date = clsMisc.ConvertDateAsStringAUToDateAsStringUSA(_grdData[iRow, 2].ToString());
					}

					// The site stores the CardRecordID from column 0 in fldlngMYOBSalesTableID and
					// the sale date as its last statement date.
					sql = "INSERT INTO tblCustomer (fldtxtLotNumber, fldtxtUnitNumber, fldtxtStreetNumber,fldtxtStreetName, fldlngSuburb, fldlngMYOBSalesTableID, flddateLastStatementDate ) VALUES ('" +
						EscapeSql(_grdData[iRow, 4]) + "', '" + EscapeSql(_grdData[iRow, 5]) + "', '" + EscapeSql(_grdData[iRow, 6]) + "', '" +
						EscapeSql(_grdData[iRow, 7]) + "', " + iSuburbID.ToString() + ", " + StringConversionExtensions.ToLong(_grdData[iRow, 0]) + ", '" + 
						date + "') ";

					eb.VALNOTECDataInsert(sql);
					iCustomerUniqueID = eb.VALNOTECUpdateBranchUniqueIDUsingMAXRecord("tblCustomer");
					// The job receives these columns: 2 the sale date (unconverted), 10 the
					// employee names, 13 the item numbers as treatment codes and 14 the item names
					// as their description. It also receives 1 the memo, 0 the CardRecordID, 11
					// the invoice number, 12 the total cleaned to a decimal, and 16 plus 17 as the
					// sales person.
					VALNOTECImportProcessJob(iCustomerUniqueID, 
						_grdData[iRow, 2].ToString(), 
						_grdData[iRow, 10] == null ? "" : _grdData[iRow, 10].ToString(), 
						_grdData[iRow, 13] == null ? "" : _grdData[iRow, 13].ToString(),
						_grdData[iRow, 14] == null ? "" : _grdData[iRow, 14].ToString(),
						_grdData[iRow, 1] == null ? "" : _grdData[iRow, 1].ToString(),
						_grdData[iRow, 0].ToString(),
						_grdData[iRow, 11].ToString(), 
						clsMisc.CleanPrice(_grdData[iRow, 12].ToString()),
						(_grdData[iRow, 16].ToString() + " " + _grdData[iRow, 17].ToString()).Trim(),
						_lblStatusBarText);
				}
			}
			return 0;
		}

		/// <summary>
		/// Splits each customer's StreetLine1, or StreetLine2 when StreetLine1 gives nothing, into
		/// lot, unit, street number, street name and PO box at offsets 16 to 20. The grid is then
		/// saved to the fixed CSV that the customer import can reload. Lines without digits go to a
		/// reject file that is emptied at the start. All five columns are rewritten whenever a line
		/// with digits is parsed.
		/// </summary>
		private int MYOBExportProcessCustomersAddressesIntoGrid(int iOffset) {
			int iIndex = 0;
			int iRejectCount = 0;

			string s1 = String.Empty;
			string sAddress = String.Empty;
			string sVALNOTEC3StreetName = String.Empty; 
			string sVALNOTEC3POBox = String.Empty;
			string sVALNOTEC3Lot = String.Empty;
			string sVALNOTEC3Unit = String.Empty;

			//An Assumption made here is that the MYOB Customers Address will be formatted thus:
			//UNIT/NUMBER STREETNAME STREETTYPE SUBURB
			_lblStatusBarText.Text = "Processing Customers addresses ...";
			clsMisc.ValidatePath("C:\\PELRORIX\\TelreZo");
			clsMisc.WriteStringToFile("C:\\PELRORIX\\TelreZo\\MYOBCustomersDataAddressRejects.txt", "", true,false);
			for (int iRow = 1; iRow < _grdData.Rows.Count; iRow++) {
				s1 = String.Empty;
				sAddress = String.Empty;
				sVALNOTEC3StreetName = String.Empty;
				sVALNOTEC3POBox = String.Empty;
				sVALNOTEC3Lot = String.Empty;
				sVALNOTEC3Unit = String.Empty;

				iIndex = 0;
				_lblStatusBarText.Text = "Processing Customers Addresses " + iRow.ToString() + " of " + (_grdData.Rows.Count - 1).ToString();
				_grdData.ShowCell(iRow, iOffset + 8);
				Application.DoEvents();
				for (int iCol = 8; iCol < 10; iCol++) {
					s1 = _grdData[iRow, iOffset + iCol].ToString();
					s1 = s1.ToUpper().Trim();
					if (!(s1.Length > 0)) {
						++iRejectCount;
					} else {
						// Brackets and apostrophes are dropped before matching. A line containing
						// any PO box marker, including a bare BOX or RMB anywhere in it, is kept
						// whole as the PO box value. That value is written out only when the line
						// also passes the number test below.
						s1 = s1.Replace("(", "");
						s1 = s1.Replace(")", "");
						s1 = s1.Replace("{", "");
						s1 = s1.Replace("}", "");
						s1 = s1.Replace("[", "");
						s1 = s1.Replace("]", "");
						s1 = s1.Replace("'", "");
						if (s1.IndexOf("PO BOX") >= 0 ||
							s1.IndexOf("P O BOX") >= 0 ||
							s1.IndexOf("P.O. BOX") >= 0 ||
							s1.IndexOf("PO.BOX") >= 0 ||
							s1.IndexOf("PO. BOX") >= 0 ||
							s1.IndexOf("PBOX") >= 0 ||
							s1.IndexOf("P/O. BOX") >= 0 ||
							s1.IndexOf("P.O.BOX") >= 0 ||
							s1.IndexOf("GPO BOX") >= 0 ||
							s1.IndexOf("G.P.O. BOX") >= 0 ||
							s1.IndexOf("P.O BOX") >= 0 ||
							s1.IndexOf("G.P.O BOX") >= 0 ||
							s1.IndexOf("P.O.") >= 0 ||
							s1.IndexOf("BOX") >= 0 ||
							s1.IndexOf("RMB") >= 0) {
							sVALNOTEC3POBox = s1;
						}
						// Lines accepted by clsMisc.TestForNumExcept are split at the index that
						// clsMisc.FindFirstSpacePositionInStringWithNoNumbersAfter returns,
						// starting from the first street type found. Left of that index is the
						// number part, and the text after it, minus one character, is the street
						// name.
						if (clsMisc.TestForNumExcept(s1, "")) {
							//Find the first string of spaces
							iIndex = FindPositionInString(_slStreetTypes, s1);
							iIndex = clsMisc.FindFirstSpacePositionInStringWithNoNumbersAfter(s1, iIndex);
							if (iIndex > 0) {
								sAddress = StringExtensions.Left(s1, iIndex);
								sAddress = sAddress.Replace("'", "");
								sVALNOTEC3StreetName = StringExtensions.Right(s1, s1.Length - iIndex - 1);
								// A slash, or failing that a hyphen, after the first character
								// separates unit from number: 3/12 gives unit 3 and number 12.
								// Both branches of the keyword test below do the same, and a
								// separator at index 0 is ignored.
								iIndex = sAddress.IndexOf("/");
								if (iIndex < 0) { iIndex = sAddress.IndexOf("-"); }
								if (iIndex > 0) {
									if (sAddress.IndexOf("UNIT") >= 0 ||
										sAddress.IndexOf("VILLA") >= 0 ||
										sAddress.IndexOf("LEVEL") >= 0 ||
										sAddress.IndexOf("SHOP") >= 0 ||
										sAddress.IndexOf("SITE") >= 0) {
										sVALNOTEC3Unit = StringExtensions.Left(sAddress, iIndex);
									} else {
										sVALNOTEC3Unit = StringExtensions.Left(sAddress, iIndex);
									}
									sAddress = StringExtensions.Right(sAddress, sAddress.Length -iIndex - 1);
								} else {
									// With no separator, a number part that contains UNIT, VILLA,
									// LEVEL, SHOP or SITE is taken entirely as the unit. Otherwise
									// a LOT inside it produces a lot value of LOT followed by the
									// trimmed text after it.
									if (sAddress.IndexOf("UNIT") >= 0 ||
										sAddress.IndexOf("VILLA") >= 0 ||
										sAddress.IndexOf("LEVEL") >= 0 ||
										sAddress.IndexOf("SHOP") >= 0 ||
										sAddress.IndexOf("SITE") >= 0) {
										sVALNOTEC3Unit = sAddress;
									} else {  //Let's see if MYOB has relegated it to the header string
										iIndex = sAddress.IndexOf("LOT");
										if (iIndex >= 0) {
											sVALNOTEC3Lot = "LOT " + StringExtensions.Mid(sAddress, iIndex + 3, sAddress.Length - (iIndex + 3)).Trim();
										}
									}
								}

								//Check that sHouseNumbers are numbers
								if (sVALNOTEC3Unit.Length > 0) {if (!(sVALNOTEC3Unit.IndexOf("UNIT") <0)) {sVALNOTEC3Unit = clsMisc.CleanToNumExcept(sVALNOTEC3Unit, "");}}
								// A unit containing UNIT is reduced by clsMisc.CleanToNumExcept. A
								// number part containing NO is rewritten to start with NO and a
								// space when clsMisc.Val of the character taken by Mid is
								// positive.
								if (sAddress.Length > 0) {if (!(sAddress.IndexOf("NO") <0)) {if (clsMisc.Val(StringExtensions.Mid(sAddress, 3, 1)) > 0) {
										sAddress = "NO " + StringExtensions.Right(sAddress, sAddress.Length - 2);
									}
								}}
							}

							if (sVALNOTEC3Lot.Length > 0) _grdData[iRow, iOffset + 16] = sVALNOTEC3Lot; else _grdData[iRow, iOffset + 16] = string.Empty;
							if (sVALNOTEC3Unit.Length > 0) _grdData[iRow, iOffset + 17] = sVALNOTEC3Unit; else _grdData[iRow, iOffset + 17] = string.Empty;
							if (sAddress.Length > 0) _grdData[iRow, iOffset + 18] = sAddress; else _grdData[iRow, iOffset + 18] = string.Empty;
							if (sVALNOTEC3StreetName.Length > 0) _grdData[iRow, iOffset + 19] = sVALNOTEC3StreetName; else _grdData[iRow, iOffset + 19] = string.Empty;
							if (sVALNOTEC3POBox.Length > 0) _grdData[iRow, iOffset + 20] = sVALNOTEC3POBox; else _grdData[iRow, iOffset + 20] = string.Empty;
						} else {
							clsMisc.ValidatePath("C:\\PELRORIX\\TelreZo");
							clsMisc.WriteStringToFile("C:\\PELRORIX\\TelreZo\\MYOBCustomersDataAddressRejects.txt", s1 + "\r\n", true, true);
						}
					}
					// Parsing stops after the first street line that leaves any of the five
					// columns filled, so StreetLine2 is examined only when StreetLine1 leaves them
					// all empty.
					if (_grdData[iRow, iOffset + 16].ToString().Trim().Length > 0 ||
						_grdData[iRow, iOffset + 17].ToString().Trim().Length > 0 ||
						_grdData[iRow, iOffset + 18].ToString().Trim().Length > 0 ||
						_grdData[iRow, iOffset + 19].ToString().Trim().Length > 0 ||
						_grdData[iRow, iOffset + 20].ToString().Trim().Length > 0){

						break;
					}
				}
			}
			clsMisc.ValidatePath("C:\\PELRORIX\\TelreZo");
			_grdData.SaveGrid("C:\\PELRORIX\\TelreZo\\MYOBCustomersDataAfterGridProcessing.csv",
               C1.Win.C1FlexGrid.FileFormatEnum.TextComma,
               C1.Win.C1FlexGrid.FileFlags.IncludeFixedCells);
			return 0;
		}

		/// <summary>
		/// Parses each sale memo in column 1, read as a site address followed by other text, into
		/// lot, unit, number, street, suburb and two trailing text parts in columns 4 to 10. Only
		/// non-empty results are written, so columns otherwise keep their earlier contents. Empty
		/// memos are skipped. Memos without digits, and memos containing a PO box marker, go to a
		/// reject file, but the marked ones are still parsed. The grid is saved to a minute-stamped
		/// CSV at the end.
		/// </summary>
		private int MYOBExportProcessMemoAddressesOnGrid() {
			int iIndex = 0;
			int iRejectCount = 0;

			string s1 = String.Empty;
			string sAddress = String.Empty;
			string sVALNOTEC3StreetName = String.Empty;
			string sVALNOTEC3Lot = String.Empty;
			string sVALNOTEC3Unit = String.Empty;

			//Load the suburbs file
			_lblStatusBarText.Text = "Loading suburbs ...";
			CSVStuff cSuburbs = new CSVStuff();
			// The suburb list comes from the file named by the Suburbs key of the VALNOTEC3
			// section. It is loaded and sorted once per call, before the many Find lookups in the
			// row loop.
			cSuburbs.LoadCSVFile(clsMisc.Instance.IniReadValue("VALNOTEC3", "Suburbs"));
			cSuburbs.Sort(1);
		
			//An Assumption made here is that the MYOB Sales will be formatted thus:
			//SITE ADDRESS: ; TECH ; JOBS
			_lblStatusBarText.Text = "Processing addresses ...";

			clsMisc.ValidatePath("C:\\PELRORIX\\TelreZo");
			clsMisc.WriteStringToFile("C:\\PELRORIX\\TelreZo\\SalesDataAddressRejectsWithGridProcess.txt", "", true, false);
			for (int iRow = 1; iRow < _grdData.Rows.Count; iRow++) {
				s1 = String.Empty;
				sAddress = String.Empty;
				sVALNOTEC3StreetName = String.Empty;
				sVALNOTEC3Lot = String.Empty;
				sVALNOTEC3Unit = String.Empty;

				iIndex = 0;
				_lblStatusBarText.Text = "Processing Sales Addresses " + iRow.ToString() + " 0f " + _grdData.Rows.Count.ToString();
				_grdData.ShowCell(iRow, 1);
				Application.DoEvents();
					s1 = _grdData[iRow, 1].ToString();
					s1 = s1.ToUpper().Trim();
					if (!(s1.Length > 0)) { ++iRejectCount; continue;}
					s1 = s1.Replace("(", "");
					s1 = s1.Replace(")", "");
					s1 = s1.Replace("{", "");
					s1 = s1.Replace("}", "");
					s1 = s1.Replace("[", "");
					s1 = s1.Replace("]", "");

					if (s1.IndexOf("PO BOX") >= 0 ||
						s1.IndexOf("P O BOX") >= 0 ||
						s1.IndexOf("P.O. BOX") >= 0 ||
						s1.IndexOf("PO.BOX") >= 0 ||
						s1.IndexOf("PO. BOX") >= 0 ||
						s1.IndexOf("PBOX") >= 0 ||
						s1.IndexOf("P/O. BOX") >= 0 ||
						s1.IndexOf("P.O.BOX") >= 0 ||
						s1.IndexOf("GPO BOX") >= 0 ||
						s1.IndexOf("G.P.O. BOX") >= 0 ||
						s1.IndexOf("P.O BOX") >= 0 ||
						s1.IndexOf("G.P.O BOX") >= 0 ||
						s1.IndexOf("P.O.") >= 0 ||
						s1.IndexOf("BOX") >= 0 ||
						s1.IndexOf("RMB") >= 0) { 
						clsMisc.ValidatePath("C:\\PELRORIX\\TelreZo");
						clsMisc.WriteStringToFile("C:\\PELRORIX\\TelreZo\\SalesDataAddressRejectsWithGridProcess.txt", s1 + "\r\n", true, true);
					}
						if (clsMisc.TestForNumExcept(s1, "")) {
						//Find the first string of spaces
						iIndex = FindPositionInString(_slStreetTypes, s1);
						iIndex = clsMisc.FindFirstSpacePositionInStringWithNoNumbersAfter(s1, iIndex);

						if (iIndex > 0) {
							sAddress = StringExtensions.Left(s1, iIndex);
							sAddress = sAddress.Replace("'", "");
							// Unlike the customer parser, this street part keeps the character at
							// the split index; the later Trim before the word split drops it.
							sVALNOTEC3StreetName = StringExtensions.Right(s1, s1.Length - iIndex);
							iIndex = sAddress.IndexOf("/");
							if (iIndex < 0) { iIndex = sAddress.IndexOf("-"); }
							if (iIndex > 0) {
								if (sAddress.IndexOf("UNIT") >= 0 ||
									sAddress.IndexOf("VILLA") >= 0 ||
									sAddress.IndexOf("LEVEL") >= 0 ||
									sAddress.IndexOf("SHOP") >= 0 ||
									sAddress.IndexOf("SITE") >= 0) {
										sVALNOTEC3Unit = StringExtensions.Left(sAddress, iIndex);
								} else {
									sVALNOTEC3Unit = StringExtensions.Left(sAddress, iIndex);
								}
								sAddress = StringExtensions.Right(sAddress, sAddress.Length - iIndex - 1);
							} else {
								if (sAddress.IndexOf("UNIT") >= 0 ||
									sAddress.IndexOf("VILLA") >= 0 ||
									sAddress.IndexOf("LEVEL") >= 0 ||
									sAddress.IndexOf("SHOP") >= 0 ||
									sAddress.IndexOf("SITE") >= 0) {
									sVALNOTEC3Unit = sAddress;
								} else {  //Let's see if MYOB has relegated it to the header string
									iIndex = sAddress.IndexOf("LOT");
									if (iIndex >= 0) {
										sVALNOTEC3Lot = "LOT " + StringExtensions.Mid(sAddress, iIndex + 3, sAddress.Length - (iIndex + 3)).Trim();
									}
								}
							}

							//Check that sHouseNumbers are numbers
							if (sVALNOTEC3Unit.Length > 0) {if (!(sVALNOTEC3Unit.IndexOf("UNIT") <0)) {sVALNOTEC3Unit = clsMisc.CleanToNumExcept(sVALNOTEC3Unit, "");}}
							if (sAddress.Length > 0) {if (!(sAddress.IndexOf("NO") <0)) {if (clsMisc.Val(StringExtensions.Mid(sAddress, 3, 1)) > 0) {
								sAddress = "NO " + StringExtensions.Right(sAddress, sAddress.Length - 2);
								}
							}}

							if (sVALNOTEC3Lot.Length > 0) _grdData[iRow, 4] = sVALNOTEC3Lot;
							if (sVALNOTEC3Unit.Length > 0) _grdData[iRow, 5] = sVALNOTEC3Unit;
							if (sAddress.Length > 0) _grdData[iRow, 6] = sAddress;
							if (sVALNOTEC3StreetName.Length > 0) {
								// Commas, dots, slashes and apostrophes become spaces and runs of
								// spaces are collapsed, so the split gives one word per entry.
								sVALNOTEC3StreetName = sVALNOTEC3StreetName.Replace(",", " ");
								sVALNOTEC3StreetName = sVALNOTEC3StreetName.Replace(".", " ");
								sVALNOTEC3StreetName = sVALNOTEC3StreetName.Replace("/", " ");
								sVALNOTEC3StreetName = sVALNOTEC3StreetName.Replace("'", " ");
								while (sVALNOTEC3StreetName.IndexOf("  ") >= 0) {sVALNOTEC3StreetName = sVALNOTEC3StreetName.Replace("  ", " ");}
								string[] arrStreetName = System.Text.RegularExpressions.Regex.Split(sVALNOTEC3StreetName.Trim(), " ");

								// iIndex ends on the last word of the street name. If a street
								// type occurs anywhere in the text, the first word from the second
								// onward that contains one ends the street, so ELM ST ALPHA BETA
								// ends at ST, index 1. Otherwise the street ends just before the
								// first word from the second onward that is a suburb. With no such
								// word, iIndex reaches the word count and every word belongs to
								// the street.
								iIndex = 1;
								if (!(FindPositionInString(_slStreetTypes, sVALNOTEC3StreetName) < 0)) {
									while (arrStreetName.Length > 1 && iIndex < arrStreetName.Length) {
										if (!(FindPositionInString(_slStreetTypes, arrStreetName[iIndex]) < 0)) {
										break;
										}
										iIndex++;
									}
								} else {
									while (arrStreetName.Length > 1 && iIndex < arrStreetName.Length) {
										if (!(cSuburbs.Find(arrStreetName[iIndex], 1, 1) < 0)) {
											iIndex--;
											break;
										}
										iIndex++;
									}
								}
								string sTemp = string.Empty;
								for (int i = 0; i <= iIndex && i < arrStreetName.Length; i++) {
									if (sTemp.Length > 0) {
										sTemp = sTemp + " " + arrStreetName[i];
									} else {
										sTemp = sTemp + arrStreetName[i];
									}
								}
								_grdData[iRow, 7] = sTemp;
								// The next word is taken as the suburb only if the suburb list has
								// it. The three-word and then two-word extensions are tried only
								// after that single word matched, the longest match wins, and
								// iIndex moves past it. If the word is not a suburb, iIndex stays
								// on it and it begins the next part.
								if (iIndex < arrStreetName.Length - 1) {
									iIndex++;
									if (!(cSuburbs.Find(arrStreetName[iIndex], 1, 1) < 0)) {
										if (((iIndex + 1) < arrStreetName.Length) && cSuburbs.Find(arrStreetName[iIndex] + " " + arrStreetName[iIndex + 1], 1, 1) >= 0) {
											if ((iIndex + 2) < arrStreetName.Length &&cSuburbs.Find(arrStreetName[iIndex] + " " + arrStreetName[iIndex + 1] + " " + arrStreetName[iIndex + 2], 1, 1) >=0) {
												_grdData[iRow, 8] = arrStreetName[iIndex] + " " + arrStreetName[iIndex + 1] + " " + arrStreetName[iIndex + 2];
												iIndex += 3;
											} else {
												_grdData[iRow, 8] = arrStreetName[iIndex] + " " + arrStreetName[iIndex + 1];
												iIndex += 2;
											}
										} else {
											_grdData[iRow, 8] = arrStreetName[iIndex];
											iIndex++;
										}
									}
								}
								// Words before the first one found in the employee list are
								// collected into column 9, with & and AND turned into commas.
								// Everything from that employee name onward goes to column 10,
								// which the sales import later passes on as the employee names.
								if (iIndex < arrStreetName.Length) {
									string sTempTech = string.Empty;
									while (iIndex < arrStreetName.Length) {
										if (!(_slEmployees.IndexOf(arrStreetName[iIndex]) < 0)) {
											break;
										} else if (arrStreetName[iIndex] == "&" || arrStreetName[iIndex] == "AND") {
											sTempTech = sTempTech + ",";
										} else {
											if (sTempTech.Length > 0) {
												sTempTech = sTempTech + " " + arrStreetName[iIndex];
											} else {
												sTempTech = sTempTech + arrStreetName[iIndex];
											}
										}
										
										iIndex++;
									}
									_grdData[iRow, 9] = sTempTech;
									if (iIndex < arrStreetName.Length) {
										//Whatever is left over goes into the extras column
										string sOtherExtra = string.Empty;
										while (iIndex < arrStreetName.Length) {
											if (sOtherExtra.Length > 0) {
												sOtherExtra = sOtherExtra + " " + arrStreetName[iIndex];
											} else {
												sOtherExtra = sOtherExtra + arrStreetName[iIndex];
											}
											iIndex++;
										}
										_grdData[iRow, 10] = sOtherExtra;
									}
								}
							}
						}
					} else {
						clsMisc.ValidatePath("C:\\PELRORIX\\TelreZo");
						clsMisc.WriteStringToFile("C:\\PELRORIX\\TelreZo\\SalesDataAddressRejectsWithGridProcess.txt", s1 + "\r\n", true, true);
					}
			}

			clsMisc.ValidatePath("C:\\PELRORIX\\TelreZo");
			_grdData.SaveGrid("C:\\PELRORIX\\TelreZo\\SalesDataAfterGridProcessWithCodesBeforeSelmenex" + 
				DateTime.Now.ToString("yyyyMMddHHmm") + ".csv",
					C1.Win.C1FlexGrid.FileFormatEnum.TextComma,
					C1.Win.C1FlexGrid.FileFlags.IncludeFixedCells);
			return 0;
		}

		/// <summary>
		/// Returns the position in sAddress of the first list entry, in list order, that occurs
		/// anywhere in it, or -1 if none does. Because entries are plain substrings, 5 EASTWARD RD
		/// returns 4, the ST inside EASTWARD, before RD is ever tried.
		/// </summary>
		private int FindPositionInString(List<string> saStreetTypes, string sAddress) {
			 foreach (string sStreetType in saStreetTypes)	{     
				 if (sAddress.IndexOf(sStreetType) >= 0) { 
					 return (sAddress.IndexOf(sStreetType));
				 }
			 }
			 return -1;
		}

		/// <summary>
		/// Doubles each apostrophe for use inside a single-quoted SQL literal and turns null into
		/// an empty string, so IT'S becomes IT''S.
		/// </summary>
		private static string EscapeSql(object oValue) {
			return oValue == null ? string.Empty : oValue.ToString().Replace("'", "''");
		}

		private int FindStreetPositionInAddress(String address) {
			String upperCaseAddress = address.ToUpper();
			List<String> streetTypes = new List<String>{" ST", " STREET", " RD", " ROAD", " CR",
				" CRESENT", " AV", " AVENUE", " CRT", " COURT", " PL", " PLACE", " DR",
				" DRIVE", " DRV", " TERRACE", " PDE", " PARADE", " ESP", " ESPLANADE",
				" PARK", " LANE", " GROVE", " CIRCUIT", " ROW", " RISE", " CRESCENT", " POINT",
				" WAY", " CLOSE"};
			int maxPos = -1;
			List<string> collection = streetTypes.FindAll(streetType => upperCaseAddress.Contains(streetType));

			foreach (string str in collection)
			{
				int iPos = upperCaseAddress.IndexOf(str);

				if (iPos > maxPos)
					maxPos = iPos;
			}
			return maxPos;
		}

		/// <summary>
		/// Builds a readable message from a driver exception, using the native error number of the
		/// first error whose message ends with Transaction rollback. Numbers 10000 to 19999 are
		/// looked up in ImportErrors with 10000 subtracted, 1 to 9999 in ImportWarnings, and 20000
		/// and up in InternalODBCErrors. The description is appended to a prefix, so 10023 gives
		/// Error: 10023 followed by the description for ImportErrorID 23. Otherwise the first
		/// error's message is returned, or an empty string when there are no errors.
		/// </summary>
		private string GetADONETError(OdbcException ex) {
			string sSQL;
			Int64 iErrorNo = 0;
			String sErrorString = "";

			if (ex.Errors.Count == 0)
				return sErrorString;
			else {
				foreach (Object Item in ex.Errors) {
					OdbcError error = (OdbcError)Item;
					sErrorString = error.Message;
					if (sErrorString.EndsWith("Transaction rollback")) {
						iErrorNo = error.NativeError;
						break;
					}
				}

				if (iErrorNo >= 10000 && iErrorNo < 20000) {
					sErrorString = "Error: " + iErrorNo.ToString() + " ";
					iErrorNo -= 10000;
					sSQL = "Select Description from ImportErrors where ImportErrorID = " + iErrorNo.ToString();
				}
				else if (iErrorNo >= 1 && iErrorNo < 10000) {
					sSQL = "Select Description from ImportWarnings where ImportWarningID = " + iErrorNo.ToString();
					sErrorString = "Warning: " + iErrorNo.ToString() + " ";
				}
				else if (iErrorNo >= 20000) {
					sSQL = "Select Description from InternalODBCErrors where NativeErrorNumber = " + iErrorNo.ToString();
					sErrorString = iErrorNo.ToString() + " ";
				}
				else {
					foreach (Object Item in ex.Errors) {
						OdbcError error = (OdbcError)Item;
						sErrorString = error.Message;
						break;
					}
					return sErrorString;
				}

				OdbcDataAdapter odbcDA = new OdbcDataAdapter(sSQL, _OdbcConn);
				DataSet dataSet = new DataSet();
				// All three lookups fill a table named ImportWarnings, which is the table read
				// back below. The lookup runs on _OdbcConn, so the connection must still be open.
				odbcDA.Fill(dataSet, "ImportWarnings");
				
				foreach(DataRow R in dataSet.Tables["ImportWarnings"].Rows)
					sErrorString += R["Description"];

			return sErrorString;
			}
		}

		static void Main4(string[] args) {
			foreach(int i in GetInt())
				Console.WriteLine("Got " + i);
		}

		public static IEnumerable<int> GetInt() {
			for(int i = 0 ; i < 5 ; i++) {
				yield return i;
			}
		}

		private static void LambdaExample(List<string> list) {
			List<string> newList = list.FindAll(i => (i.Length) % 2 == 0);
			foreach (string sItem in newList) {
				Console.WriteLine(sItem);
			}
		}

		private class SomeClass {

			public static void LambdasWithNoParameter() {
				LambdasNoParams myLambda = () => Console.WriteLine("hello");
				myLambda();
			}

			private delegate void LambdasNoParams();
		}

		public class GenericFunc {

			public static void Main1() {
				Func<string, int, string[]> extract = ExtractWords;
				String text = "The Scarlet Letter";
				foreach (String word in extract(text, 5)) {
					System.Console.WriteLine(word);
				}
			}

			static string[] ExtractWords(string phrase, int limit) {
				char[] separators = new char[] { ' ' }; 
				if (limit > 0)
					return phrase.Split(separators, limit);
				return phrase.Split(separators);
			}

			public static void Main2() {
				Func<string, int, string[]> extract = (phrase, limit) => { 
					char[] separators = new char[] { ' ' };
					return limit > 0 ? phrase.Split(separators, limit) : phrase.Split(separators);};
				String text = "The Scarlet Letter";
				foreach (String word in extract(text, 5)) {
					System.Console.WriteLine(word);
				}
			}

			public static void Main3() {
				char[] separators = new char[] { ' ' };
				Func<string, int, string[]> extract = (phrase, limit) => limit > 0 ? phrase.Split(separators, limit) : phrase.Split(separators);
				String text = "The Scarlet Letter";
				foreach (String word in extract(text, 5)) {
					System.Console.WriteLine(word);
				}
			}
		}
	}
}
