/*
 * Loads an INI-style text file into a tree grid, lets the user change it through a right-click
 * menu, and writes the grid back to the same file. The constructor reads the file: each
 * "[section]" line becomes a level-0 node and each item or "'" comment line becomes a level-1
 * node, split by ShowItemAndData. ShowPopup carries out the menu actions, and Save rebuilds the
 * whole file from the grid rows in order. _bAlreadySaved is shared state. Edits, inserts, deletes
 * and file picks clear it, and saving from the menu sets it. FormClosing reads it to decide
 * whether to ask about saving.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Data.Linq;
using C1.Win.C1FlexGrid;
using Misc.Misc;

namespace TelreZo
{
    /// <summary>
    /// Configure settings
    /// </summary>
    public partial class frmConfigSettings : Form
    {
        private const string C_ClassName = "frmConfigSettings()";
        /// <summary>
        /// Path of the file read by the constructor and rewritten in full by Save.
        /// </summary>
        private string _sConfigFile = string.Empty;
        private ContextMenu _mnuPopup = new ContextMenu();
        /// <summary>
        /// False means closing the form will ask "Save any changes?". It starts false, so closing
        /// asks even if nothing was changed.
        /// </summary>
        private bool _bAlreadySaved = false;

        public frmConfigSettings(string sConfigFile)
        {
            InitializeComponent();

            grdSettings.ContextMenu = _mnuPopup;
            // Every item uses the same ShowPopup handler, which tells them apart by their text, so
            // renaming an item here needs a matching case label there.
            _mnuPopup.MenuItems.Add(new MenuItem("Insert", new EventHandler(ShowPopup)));
            _mnuPopup.MenuItems.Add(new MenuItem("Edit", new EventHandler(ShowPopup)));
            _mnuPopup.MenuItems.Add(new MenuItem("Delete", new EventHandler(ShowPopup)));
            _mnuPopup.MenuItems.Add(new MenuItem("Select File", new EventHandler(ShowPopup)));
            _mnuPopup.MenuItems.Add(new MenuItem("Save", new EventHandler(ShowPopup)));
            _mnuPopup.MenuItems.Add(new MenuItem("Save and Close", new EventHandler(ShowPopup)));
            _mnuPopup.MenuItems.Add(new MenuItem("Cancel and Close", new EventHandler(ShowPopup)));

            grdSettings.AllowResizing = AllowResizingEnum.Columns;

            // Row 0 is the fixed header and data rows are appended after it, so the row checks and
            // the save loop start at 1.
            grdSettings.Rows.Count = 1;
            grdSettings[0, 0] = "Section";
            grdSettings[0, 1] = "Item";
            grdSettings[0, 2] = "Data";
            grdSettings.Cols[0].Width = 120;
            grdSettings.Cols[1].Width = 150;
            grdSettings.Cols[0].TextAlignFixed = TextAlignEnum.LeftCenter;
            grdSettings.Cols[1].TextAlignFixed = TextAlignEnum.LeftCenter;
            grdSettings.Cols[2].TextAlignFixed = TextAlignEnum.LeftCenter;
            grdSettings.Cols[2].DataType = typeof(string);
            grdSettings.Tree.Column = 0;
            grdSettings.Tree.Style = TreeStyleFlags.SimpleLeaf;
            grdSettings.Tree.LineColor = Color.DarkBlue;

            _sConfigFile = sConfigFile;
            // The file is split into lines on CRLF only.
            string[] sItems = Regex.Split(clsMisc.ReadFileToString(_sConfigFile, true), "\r\n");
            for (int i = 0; i < sItems.Length; i++)
            {
                // A section header is stored trimmed in the Section column as a top-level node.
                if (sItems[i].Trim().Left(1) == "[")
                {
                    grdSettings.Rows.Count++;
                    grdSettings.Row = grdSettings.Rows.Count - 1;
                    grdSettings[grdSettings.Row, 0] = sItems[i].Trim();
                    grdSettings.Rows[grdSettings.Row].IsNode = true;
                    grdSettings.Rows[grdSettings.Row].Node.Level = 0;
                }
                else if (sItems[i].TrimStart().Left(1) == "'")
                {
                    // Comment lines are tested before the "=" check, so they are kept even with no
                    // "=". "'Port=80" is split into item "'Port" and data "80".
                    ShowItemAndData(sItems[i], Color.DarkSalmon);
                }
                else if (sItems[i].Trim().Length > 0)
                {
                    // An "=" is required after at least one character. Lines such as "=x" or plain
                    // text are not shown and therefore are not written back on save.
                    if (sItems[i].IndexOf('=') > 0)
                    {
                        ShowItemAndData(sItems[i], Color.Black);
                    }
                }
            }
            // Returns the cursor to the header row once loading is done.
            grdSettings.Row = 0;
        }

        /// <summary>
        /// Recolours the current row after an edit, salmon if its item now starts with "'" and
        /// black otherwise, and marks the grid as changed.
        /// </summary>
        private void grdSettings_AfterEdit(object sender, RowColEventArgs e)
        {
            if (Convert.ToString(grdSettings[grdSettings.Row, 1]).TrimStart().Left(1) == "'")
            {
                grdSettings.Rows[grdSettings.Row].StyleNew.ForeColor = Color.DarkSalmon;
            }
            else
            {
                grdSettings.Rows[grdSettings.Row].StyleNew.ForeColor = Color.Black;
            }
            _bAlreadySaved = false;
        }

        /// <summary>
        /// Try to show the popup menu on the appropriate row and column
        /// </summary>
        private void grdSettings_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                HitTestInfo htInfo = grdSettings.HitTest(e.X, e.Y);
                // Only data rows move the cursor. A click on the header or below the last row
                // leaves the current cell as it was, and the menu acts on that cell.
                if (htInfo.Row > 0 && htInfo.Row < grdSettings.Rows.Count)
                {
                    grdSettings.Row = htInfo.Row;
                    grdSettings.Col = htInfo.Column;
                }
            }
        }

        /// <summary>
        /// Show an item, parse for the equals sign to separate into item/data
        /// </summary>
        private void ShowItemAndData(string sText, Color cForeColor)
        {
            // Splits at the first "=". For "Port=8080=x", IndexOf gives 4 and the length is 11, so
            // the item is "Port" and the data is Right(6), "8080=x".
            grdSettings.Rows.Count++;
            grdSettings.Row = grdSettings.Rows.Count - 1;
            if (sText.IndexOf('=') < 0)
            {
                grdSettings[grdSettings.Row, 1] = sText;
            }
            else
            {
                grdSettings[grdSettings.Row, 1] = sText.Left(sText.IndexOf('='));
                grdSettings[grdSettings.Row, 2] = sText.Right(sText.Length - (sText.IndexOf('=') + 1));
            }

            // Items are always level 1 and so sit under the nearest section node above them.
            grdSettings.Rows[grdSettings.Row].IsNode = true;
            grdSettings.Rows[grdSettings.Row].Node.Level = 1;
            grdSettings.Rows[grdSettings.Row].StyleNew.ForeColor = cForeColor;
        }

        /// <summary>
        /// Handles actions on the popup
        /// </summary>
        private void ShowPopup(object sender, EventArgs e)
        {
            // "&" is removed and the text is upper-cased before matching, so mnemonic markers or
            // case in the item text do not affect the match.
            switch (((MenuItem)sender).Text.Replace("&", "").ToUpper())
            {
                case "INSERT":
                    // Inserts an empty, non-node row above the current row. Save skips it unless
                    // its Section or Item cell gets filled.
                    grdSettings.Rows.Insert(grdSettings.Row);
                    _bAlreadySaved = false;
                    break;

                case "EDIT":
                    grdSettings.StartEditing(grdSettings.Row, grdSettings.Col);
                    break;

                case "DELETE":
                    // Row 0 is the header: with no data row selected there is nothing to delete.
                    if (grdSettings.Row < 1)
                        break;
                    DialogResult dlgDelRow = MessageBox.Show("Delete this row?", "Config Editor", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, 0);
                    if (dlgDelRow == DialogResult.Yes)
                    {
                        grdSettings.Rows.Remove(grdSettings.Row);
                        _bAlreadySaved = false;
                    }
                    break;

                case "SELECT FILE":
                    //Select the file
                    OpenFileDialog dlgSelectFile = new OpenFileDialog();
                    dlgSelectFile.DefaultExt = "myo";
                    dlgSelectFile.Filter = "Select a File (*.myo)|*.myo|Comma Delimited Files(*.csv)|*.csv|Excel Import Files (*.xls)|*.xls|Text Files (*.txt)|*.txt|MYOB Files (*.myo)|*.myo|All Files (*.*)|*.*";
                    // The current data value is treated as a path so the dialog opens in its
                    // folder; an empty value or directory falls back to the C drive root.
                    string sPath = Convert.ToString(grdSettings[grdSettings.Row, 2]);
                    // The current Data value is used as a path so the dialog opens in that file's
                    // folder.
                    if (sPath.Length > 0) sPath = Path.GetDirectoryName(sPath);
                    if(sPath == string.Empty) sPath = "C:\\";
                    dlgSelectFile.InitialDirectory = sPath;
                    dlgSelectFile.Title = "Select a file to use";
                    // A file is accepted only if the dialog returns OK and the chosen file exists.
                    if(dlgSelectFile.ShowDialog() != DialogResult.OK)
                    {
                        //Cancelled, do nothing
                    }
                    else if (File.Exists(dlgSelectFile.FileName))
                    {
                        grdSettings[grdSettings.Row, 2] = dlgSelectFile.FileName;
                        _bAlreadySaved = false;
                    }

                    break;


                case "SAVE":
                    Save(true);
                    // Marks the form as saved so closing later does not prompt again, until a later
                    // edit clears the mark.
                    _bAlreadySaved = true;
                    break;

                case "SAVE AND CLOSE":
                    Save(true);
                    _bAlreadySaved = true;
                    // Setting DialogResult closes the form. Because the flag was just set,
                    // FormClosing does not prompt again.
                    DialogResult = DialogResult.Cancel;
                    break;

                case "CANCEL AND CLOSE":
                    // Closes the form without saving here, but FormClosing still asks whether to
                    // save when the flag is false.
                    DialogResult = DialogResult.Cancel;
                    break;
            }
        }

        /// <summary>
        /// Runs on every close, by either menu item or the window close. Answering No leaves the
        /// file as it was, and the close is never cancelled.
        /// </summary>
        private void frmConfigSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_bAlreadySaved == false)
                Save(false);
        }

        private void Save(bool bQuiet)
        {
            // Moves the cursor to the header row before the cells are read.
            grdSettings.Row = 0;

            // A quiet save skips the question and goes ahead as if Yes had been chosen.
            DialogResult dlgSave = DialogResult.Yes;
            if (bQuiet == false)
            {
                dlgSave = MessageBox.Show("Save any changes?", "Config Editor", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, 0);
            }
            if (dlgSave == DialogResult.Yes)
            {
                // Starts the rewrite with an empty string. Each grid row is then passed in order
                // with the other flag pair, one line per call.
                clsMisc.WriteStringToFile(_sConfigFile, "", true, false);
                // Rows are written in grid order, so inserted or deleted rows move or vanish in
                // the file the same way.
                for (int iRow = 1; iRow < grdSettings.Rows.Count; iRow++)
                {
                    if (grdSettings[iRow, 0] != null && grdSettings[iRow, 0].ToString().Length > 0 && grdSettings[iRow, 0].ToString().Trim().Left(1) == "[")
                    {
                        // A blank line goes before every section except one in the first data row.
                        // Sections in rows 1 and 4 give "[A]", its items, a blank line, then
                        // "[B]".
                        if (iRow == 1)
                        {
                            clsMisc.WriteStringToFile(_sConfigFile, grdSettings[iRow, 0].ToString() + "\r\n", false, true);
                        }
                        else
                        {
                            clsMisc.WriteStringToFile(_sConfigFile, "\r\n" + grdSettings[iRow, 0].ToString() + "\r\n", false, true);
                        }
                    }
                    else if (grdSettings[iRow, 1] != null && grdSettings[iRow, 1].ToString().Length > 0 && grdSettings[iRow, 1].ToString().Length > 0)
                    {
                        // A commented row is written back with its leading "'" in the item, so
                        // "'Port=80" round-trips as the same line, and a comment that had no "="
                        // gets none; an empty Data cell gives "Item=".
                        string sData = grdSettings[iRow, 2] == null && grdSettings[iRow, 1].ToString().TrimStart().Left(1) == "'" ? "" : "=" + Convert.ToString(grdSettings[iRow, 2]);
                        clsMisc.WriteStringToFile(_sConfigFile, grdSettings[iRow, 1].ToString() + sData + "\r\n", false, true);
                    }
                }
            }
        }
    }
}
