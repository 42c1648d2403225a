using System;
using System.Collections.Generic;
using System.IO;

namespace Misc.Misc
{
    /// <summary>
    /// Holds the lines of a comma-separated file as rows of fields. Row 0 is the header row.
    /// </summary>
    public class CSVStuff
    {
        private List<string[]> _lRows = new List<string[]>();

        /// <summary>
        /// Reads the file's lines, split on commas. Returns the number of rows read, or -1 when the
        /// file does not exist.
        /// </summary>
        public int LoadCSVFile(string sFilename)
        {
            _lRows.Clear();
            if (!File.Exists(sFilename))
                return -1;

            foreach (string sLine in File.ReadAllLines(sFilename))
            {
                if (sLine.Trim().Length > 0)
                    _lRows.Add(sLine.Split(','));
            }
            return _lRows.Count;
        }

        /// <summary>
        /// Orders the rows after the header row by the field in iColumn, ignoring case.
        /// </summary>
        public void Sort(int iColumn)
        {
            if (_lRows.Count < 2)
                return;

            List<string[]> lData = _lRows.GetRange(1, _lRows.Count - 1);
            lData.Sort((a, b) => string.Compare(Field(a, iColumn), Field(b, iColumn), StringComparison.OrdinalIgnoreCase));
            _lRows.RemoveRange(1, _lRows.Count - 1);
            _lRows.AddRange(lData);
        }

        /// <summary>
        /// Gives the index of the first row from iFirstRow whose field iColumn equals sValue or
        /// begins with it as whole words (trimmed, ignoring case; "WEST" finds "WEST PERTH"), or -1
        /// when there is none.
        /// </summary>
        public int Find(string sValue, int iColumn, int iFirstRow)
        {
            for (int i = Math.Max(iFirstRow, 0); i < _lRows.Count; i++)
            {
                string sField = Field(_lRows[i], iColumn);
                if (string.Equals(sField, sValue.Trim(), StringComparison.OrdinalIgnoreCase) ||
                    sField.StartsWith(sValue.Trim() + " ", StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        private static string Field(string[] sRow, int iColumn)
        {
            return iColumn < sRow.Length ? sRow[iColumn].Trim() : string.Empty;
        }
    }
}
