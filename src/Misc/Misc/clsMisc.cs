/*
 * Collects WinForms helpers: a modal text-input dialog, conversions between dates, longs and date
 * strings, VB-style string slicing and number parsing, price and character-class cleaning, file
 * and directory helpers, and INI access through kernel32. Every string-to-number extension passes
 * through clsMisc.Val, so they all share its rule of reading only a leading run of digits and
 * whitespace. clsMisc keeps one shared instance (Instance) holding the INI path, a programmer flag
 * and a debug form. The parameterless INI overloads and DebugWindowShow read the path last given
 * to DefaultIniFile(path, config), and DebugWindowShow decides whether each later DebugWindowText
 * call waits on a confirmation box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using System.IO;
using System.Runtime.InteropServices;
using System.Data;
using System.Data.Sql;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Linq.Expressions;

using C1.Win.C1FlexGrid;
using C1.Win.C1Ribbon;
using C1.C1Zip;

namespace Misc.Misc
{
    public static class Dialogs
    {
        /// <summary>
        /// Display a Dialog for TextBox data input
        /// </summary>
        public static DialogResult InputBox(string title, string promptText, ref string value)
        {
            // A new form and new controls are built on every call and disposed once ShowDialog
            // returns, so no dialog state carries over between calls.
            Form form = new Form();
            Label label = new Label();
            TextBox textBox = new TextBox();
            Button buttonOk = new Button();
            Button buttonCancel = new Button();

            form.Text = title;
            label.Text = promptText;
            textBox.Text = value;
            buttonOk.Text = "OK";
            buttonCancel.Text = "Cancel";
            // Setting DialogResult on a button makes a click close the modal form and become the
            // value ShowDialog returns, with no click handlers needed.
            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;

            label.SetBounds(9, 20, 372, 13);
            textBox.SetBounds(12, 36, 372, 20);
            buttonOk.SetBounds(228, 72, 75, 23);
            buttonCancel.SetBounds(309, 72, 75, 23);

            label.AutoSize = true;
            // Adding a right anchor to the default top-left anchor lets the text box stretch or
            // shrink with the form's width.
            textBox.Anchor = textBox.Anchor | AnchorStyles.Right;
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            form.ClientSize = new Size(396, 107);
            form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
            // The width is set after the controls are added, so the auto-sized label can widen the
            // dialog: a label ending at 250 gives max(300, 260) = 300. The right-anchored buttons
            // and text box move in from the earlier 396 width along with the right edge.
            form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            DialogResult dialogResult = form.ShowDialog();
            // The text is copied back even when Cancel or Escape closed the form, so callers must
            // check the returned DialogResult before trusting value.
            value = textBox.Text;
            form.Dispose();
            return dialogResult;
        }

    }

    /// <summary>
    ///Extending DateTime
    /// </summary>
    public static class DateTimeExtension
    {
        /// <summary>
        /// Applies days first, then months, then years, each on the result of the step before.
        /// Whole months go through AddMonths. A leftover of exactly +0.5 month adds 14 days before
        /// the 15th, and otherwise jumps to the 1st of the next month. Any other month or year
        /// fraction only shows a message box and is not applied. For example, dMonths = -1.5 moves
        /// back one month, and because its remainder is -0.5 rather than 0.5 it also shows the
        /// message.
        /// </summary>
        public static DateTime AddEx(this DateTime dtDate, double dYears, double dMonths, double dDays)
        {
            if (dDays != 0)
            {
                dtDate = dtDate.AddDays(dDays);
            }

            if (dMonths != 0)
            {
                double remainder = 0;
                if (dMonths >= 1 || dMonths <= -1)
                {
                    // Truncate rounds toward zero, so 2.7 adds 2 months and -1.5 subtracts 1. The
                    // guard skips the call when the whole part is zero.
                    dtDate = dtDate.AddMonths((int)Math.Truncate(dMonths));
                }
                remainder = dMonths - Math.Truncate(dMonths);
                // Only a positive half month reaches this branch. A negative remainder such as
                // -0.5 falls through to the message below.
                if (remainder == 0.5)
                {
                    if (dtDate.Day < 15)
                    {
                        dtDate = dtDate.AddDays(14);
                    }
                    else
                    {
                        // Moving on a month and then subtracting (Day - 1) days lands on the 1st
                        // of that month: the 20th becomes the 20th of the next month, and 19 days
                        // back gives its 1st.
                        dtDate = dtDate.AddMonths(1);
                        dtDate = dtDate.AddDays(-1 * dtDate.Day + 1);
                    }
                }
                else if (remainder != 0.0)
                {
                    MessageBox.Show("Only .5 of a month is implemented");
                }
            }

            // Only whole years are applied; a fractional part of dYears only brings up a message.
            if (dYears != 0)
            {
                double remainder = 0;
                if (dYears >= 1 || dYears <= -1)
                {
                    dtDate = dtDate.AddYears((int)Math.Truncate(dYears));
                }
                remainder = dYears - Math.Truncate(dYears);
                if (remainder != 0.0)
                {
                    MessageBox.Show("Fractions of years is implemented");
                }
            }

            return dtDate;
        }

        /// <summary>
        /// Reads the long's decimal digits as yyyyMMdd: the first four characters are the year,
        /// characters 4 to 5 the month and the last two the day. Any value whose text is not
        /// exactly 8 characters is replaced by a fixed fallback string. An 8-character value with
        /// an impossible month or day makes the DateTime constructor throw.
        /// </summary>
        public static DateTime ConvertLongToDate(this long lDate)
        {
            string str = lDate.ToString();
            if (str.Length != 8)
            {
                str = "19800101";
            }
            return new DateTime(Convert.ToInt32(str.Substring(0, 4)), Convert.ToInt32(str.Substring(4, 2)), Convert.ToInt32(str.Substring(str.Length - 2, 2)));
        }

        /// <summary>
        /// Uses the same digit positions and fallback as ConvertLongToDate, but only rearranges the
        /// text into MM/dd/yyyy without checking that it forms a real date.
        /// </summary>
        public static string ConvertLongToDateStringUSA(this long lDate)
        {
            string str = lDate.ToString();
            if (str.Length != 8)
            {
                str = "19800101";
            }
            return str.Substring(4, 2) + "/" + str.Substring(str.Length - 2, 2) + "/" + str.Substring(0, 4);
        }

        public static long ConvertDateToLong(this DateTime dtDate)
        {
            // Formats as yyyyMMdd and reads that back as a number, so the digits round-trip
            // through ConvertLongToDate. Eight digits stay below Int32.MaxValue.
            return Convert.ToInt32(string.Format("{0:yyyyMMdd}", dtDate));
        }
    }

    /// <summary>
    ///Extending String
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// A string shorter than length is returned whole rather than throwing.
        /// </summary>
        public static string Left(this string value, int length)
        {
            if (value.Length < length)
                return value;
            return value.Substring(0, length);
        }

        /// <summary>
        /// When length is larger than the string, the whole string is returned.
        /// </summary>
        public static string Right(this string value, int length)
        {
            if (value.Length - length < 0)
                return value;
            return value.Substring(value.Length - length, length);
        }

        /// <summary>
        /// Start is zero-based, unlike VB's Mid. Any request that runs past the end returns an
        /// empty string instead of being clipped: "abcdef".Mid(4, 3) gives "", because 4 + 3 &gt;
        /// 6.
        /// </summary>
        public static string Mid(this string value, int Start, int length)
        {
            if (Start < 0 || length < 0 || Start + length > value.Length)
                return "";
            return value.Substring(Start, length);
        }

    }

    /// <summary>
    ///Extending all kinds of string Converts
    /// </summary>
    public static class StringConversionExtensions
    {
        /// <summary>
        /// Val keeps only the leading numeric text, so "12.5abc" gives 12.5m, while "-3" and "abc"
        /// both give 0. If TryParse fails, result is left at 0.
        /// </summary>
        public static decimal ToDecimal(this string value)
        {
            decimal result = 0.0m;
            decimal.TryParse(clsMisc.Val(value.ToString()).ToString(), out result);
            return result;
        }

        /// <summary>
        /// Uses the object's ToString text, then follows the same Val path as the string overload.
        /// </summary>
        public static decimal ToDecimal(this object value)
        {
            decimal result = 0.0m;
            decimal.TryParse(clsMisc.Val(value.ToString()).ToString(), out result);
            return result;
        }

        public static double ToDouble(this string value)
        {
            return clsMisc.Val(value);
        }

        /// <summary>
        /// Null gives 0.0 here instead of reaching ToString.
        /// </summary>
        public static double ToDouble(this object value)
        {
            if (value != null)
                return clsMisc.Val(value.ToString());
            else
                return 0.0;
        }

        public static double ToDouble(this char value)
        {
            return clsMisc.Val(value.ToString());
        }

        /// <summary>
        /// Val returns a double, and its text must parse as a whole long. "12.5" therefore yields
        /// 0, not 12, and "42" yields 42.
        /// </summary>
        public static long ToLong(this string value)
        {
            long result = 0;
            long.TryParse(clsMisc.Val(value).ToString(), out result);
            return result;
        }

        /// <summary>
        /// Goes through Val(object), which applies Val to the value's ToString text.
        /// </summary>
        public static long ToLong(this object value)
        {
            long result = 0;
            long.TryParse(clsMisc.Val(value).ToString(), out result);
            return result;
        }

        /// <summary>
        /// Follows the same rule as ToLong: fractional text fails int.TryParse, so the result is 0.
        /// </summary>
        public static int ToInt(this string value)
        {
            int result = 0;
            int.TryParse(clsMisc.Val(value).ToString(), out result);
            return result;
        }

        /// <summary>
        /// Follows the same rule as the string overload, applied to the object's ToString text.
        /// </summary>
        public static int ToInt(this object value)
        {
            int result = 0;
            int.TryParse(clsMisc.Val(value.ToString()).ToString(), out result);
            return result;
        }

    }

    /// <summary>
    ///As per Singleton Pattern(not multi-threadded) 
    /// </summary>
    public sealed class clsMisc
    {
        /// <summary>
        /// Created once, when the class is first used, and handed out by Instance. The constructor
        /// is public, so new clsMisc() makes a separate object with its own INI path and debug
        /// form.
        /// </summary>
        private static readonly clsMisc _instance = new clsMisc();

        public static clsMisc Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Set by DebugWindowShow. While it is true, every DebugWindowText call blocks on an OK box
        /// after updating the form.
        /// </summary>
        private bool m_bDebugRequestConfirmation = false;
        /// <summary>
        /// Only DefaultIniFile can set this, and no code sets it back to false.
        /// </summary>
        private bool m_bProgrammer = false;
        /// <summary>
        /// Created together with the instance but shown only when DebugWindowShow finds a non-zero
        /// DebugShowForm setting.
        /// </summary>
        private frmDebug m_fDebug = new frmDebug();
        private string m_sDefaultIniFile = "";
        private string m_sVALNOTEC3ConfigFile = "";

        public bool Programmer
        {
            get
            {
                return m_bProgrammer;
            }
        }

        public clsMisc()
        {
            m_sDefaultIniFile = "";
            m_sVALNOTEC3ConfigFile = "";
        }

        /// <summary>
        /// The match ignores case but needs IndexOf &gt; 0, so "PROGRAMMER" at the very start of
        /// the path does not set the flag. The same text anywhere later in the path does.
        /// </summary>
        public void DefaultIniFile(string sDefaultIniFile, string sVALNOTEC3ConfigFile)
        {
            m_sDefaultIniFile = sDefaultIniFile;
            if (sDefaultIniFile.ToUpper().IndexOf("PROGRAMMER") > 0)
            {
                m_bProgrammer = true;
            }
            m_sVALNOTEC3ConfigFile = sVALNOTEC3ConfigFile;
        }

        public string DefaultIniFile()
        {
            return m_sDefaultIniFile;
        }

        public string VALNOTEC3ConfigFile()
        {
            return m_sVALNOTEC3ConfigFile;
        }

        public void DebugWindowShow()
        {

            // Both keys are read from the default INI file. Val turns empty or non-numeric values
            // into 0, which means off. A missing key still raises IniReadValue's error box first.
            int iProgrammerShow = Convert.ToInt32(clsMisc.Val(IniReadValue("Application", "DebugRequestConfirm", m_sDefaultIniFile)));
            m_bDebugRequestConfirmation = (iProgrammerShow == 0 ? false : true);
            iProgrammerShow = Convert.ToInt32(clsMisc.Val(IniReadValue("Application", "DebugShowForm", m_sDefaultIniFile)));
            if (iProgrammerShow != 0)
                m_fDebug.Show();
        }
        /// <summary>
        /// Replaces the whole debug text. DoEvents lets the form repaint while the caller keeps the
        /// UI thread busy.
        /// </summary>
        public void DebugWindowText(string sText)
        {
            m_fDebug.DebugText = sText;

            Application.DoEvents();

            if (m_bDebugRequestConfirmation)
                MessageBox.Show("Press OK to continue");
        }
        /// <summary>
        /// Replaces the whole text, then appends a CR/LF when bAddCrLf is true.
        /// </summary>
        public void DebugWindowText(string sText, bool bAddCrLf)
        {
            m_fDebug.DebugText = sText;

            if (bAddCrLf)
                m_fDebug.DebugText += "\r\n";

            Application.DoEvents();

            if (m_bDebugRequestConfirmation)
                MessageBox.Show("Press OK to continue");
        }
        /// <summary>
        /// sText is appended only when bTextAppend is true. When it is false, sText is ignored and
        /// at most a CR/LF is added.
        /// </summary>
        public void DebugWindowText(string sText, bool bTextAppend, bool bAddCrLf)
        {
            if (bTextAppend)
                m_fDebug.DebugText += sText;

            if (bAddCrLf)
                m_fDebug.DebugText += "\r\n";

            Application.DoEvents();

            if (m_bDebugRequestConfirmation)
                MessageBox.Show("Press OK to continue");
        }

        /// <summary>
        /// Rearranges compact yyyyMMdd text into dd/MM/yyyy: an 8-character value abcdefgh becomes
        /// gh/ef/abcd. Input that already contains a slash is returned unchanged. Input too short
        /// for the substrings makes Substring throw, which is caught, and the input is returned as
        /// it was.
        /// </summary>
        public static string ConvertDateAsStringInLongFormatToDateAsString(string sDate)
        {
            if (sDate.IndexOf("/") < 0)
            {
                try
                {
                    // The day comes from the last two characters and the year from the first four,
                    // so extra characters in the middle are dropped.
                    sDate = sDate.Substring(sDate.Length - 2, 2) + "/" + sDate.Substring(4, 2) + "/" +
                        sDate.Substring(0, 4);
                }
                catch
                {
                    // do nothing!
                    // return actual date format in 10 chars as string as is...
                }
            }
            return sDate;
        }

        /// <summary>
        /// Uses the same parsing and fallback as the method above but produces MM/dd/yyyy, so
        /// abcdefgh becomes ef/gh/abcd.
        /// </summary>
        public static string ConvertDateAsStringInLongFormatToDateAsStringUSA(string sDate)
        {
            if (sDate.IndexOf("/") < 0)
            {
                try
                {
                    sDate = sDate.Substring(4, 2) + "/" + sDate.Substring(sDate.Length - 2, 2) + "/" +
                        sDate.Substring(0, 4);
                }
                catch
                {
                    // do nothing!
                    // return actual date format in 10 chars as string as is...
                }
            }
            return sDate;
        }

        /// <summary>
        /// Works only when a slash appears after the first character. The text is parsed with the
        /// current culture and written as dd/MM/yyyy, then the first two fields are swapped to give
        /// month/day/year. Unparseable text becomes a fixed fallback string instead of being
        /// returned unchanged.
        /// </summary>
        public static string ConvertDateAsStringAUToDateAsStringUSA(string sDate)
        {
            if (sDate.IndexOf("/") > 0)
            {
                try
                {
                    if (IsDate(sDate))
                    {
                        DateTime dt;
                        DateTime.TryParse(sDate, out dt);
                        sDate = dt.ToString("dd/MM/yyyy"); // converted to local format just in case assumption was false
                        // Characters 3 to 4 are the month, 0 to 1 the day, and the last four the
                        // year of the normalised string.
                        sDate = sDate.Substring(3, 2) + "/" + sDate.Substring(0, 2) + "/" +
                            sDate.Substring(sDate.Length - 4, 4);
                    }
                    else
                    {
                        sDate = "01/01/1980";
                    }
                }
                catch
                {
                    // do nothing!
                    // return actual date format in 10 chars as string as is...
                }
            }
            return sDate;
        }

        /// <summary>
        /// Re-emits a parseable slash date as zero-padded dd/MM/yyyy, so a day or month written
        /// with one digit gains a leading zero. Text that does not parse is returned unchanged.
        /// </summary>
        public static string ConvertDateAsStringAUToCorrect10Chars(string sDate)
        {
            if (sDate.IndexOf("/") > 0)
            {
                try
                {
                    if (IsDate(sDate))
                    {
                        DateTime dt;
                        DateTime.TryParse(sDate, out dt);
                        sDate = dt.ToString("dd/MM/yyyy"); // converted to local format just in case assumption was false
                    }
                }
                catch
                {
                    // do nothing!
                    // return actual date format in 10 chars as string as is...
                }
            }
            return sDate;
        }

        /// <summary>
        /// A DateTime value is accepted as it is, and a string counts when DateTime.TryParse
        /// accepts it under the current culture. Null and every other type, numbers included,
        /// return false.
        /// </summary>
        public static bool IsDate(object dateExpression)
        {
            DateTime conversionDate;
            if (dateExpression != null)
            {
                if (dateExpression is DateTime)
                    return true;
                if (dateExpression is string)
                    try
                    {
                        return DateTime.TryParse((string)dateExpression, out conversionDate);
                    }
                    catch { }
            }
            return false;
        }

        /// <summary>
        /// A missing file yields an empty string, with a message only when bWarnIfFailToRead is
        /// set. Errors while reading a file that does exist are not caught.
        /// </summary>
        public static string ReadFileToString(string sFilename, bool bWarnIfFailToRead)
        {
            string sRetFileText = string.Empty;

            FileInfo fi = new FileInfo(sFilename);
            if (fi.Exists)
            {
                using (StreamReader sr = new StreamReader(fi.FullName))
                {
                    sRetFileText = sr.ReadToEnd();
                }
            }
            else
            {
                if (bWarnIfFailToRead)
                    MessageBox.Show("Failed to read critical file - " + sFilename);
            }

            return sRetFileText;
        }

        /// <summary>
        /// When bAppend is false and the file exists, it is deleted before writing: silently if
        /// bQuiet, otherwise only after the user answers Yes. Answering No returns false and leaves
        /// the file as it was. AppendAllText then creates the file or appends to it. I/O exceptions
        /// propagate.
        /// </summary>
        public static bool WriteStringToFile(string sFilename, string sText, bool bQuiet, bool bAppend)
        {
            if (System.IO.File.Exists(sFilename))
            {
                if (!bAppend)
                {
                    if (!bQuiet)
                    {
                        if (MessageBox.Show("Overwrite File - " + sFilename, "Warning!", MessageBoxButtons.YesNo) != DialogResult.Yes)
                        {
                            return false;
                        }
                        System.IO.File.Delete(sFilename);
                    }
                    else
                    {
                        System.IO.File.Delete(sFilename);
                    }
                }
            }

            System.IO.File.AppendAllText(sFilename, sText);
            return true;
        }

        #region INI_STUFF

        /// <summary>
        /// Win32 profile API: writes the key into the named INI file, creating the section or file
        /// if needed.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key,
            string val, string filePath);

        /// <summary>
        /// Win32 profile API: copies the value into retVal, up to size characters, and returns how
        /// many characters were copied.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key,
            string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Writes to the path last given to DefaultIniFile.
        /// </summary>
        public void IniWriteValue(string sSection, string sKey, string sValue)
        {
            WritePrivateProfileString(sSection, sKey, sValue, m_sDefaultIniFile);
        }

        public void IniWriteValue(string sSection, string sKey, string sValue, string sIniFile)
        {
            WritePrivateProfileString(sSection, sKey, sValue, sIniFile);
        }

        /// <summary>
        /// Values longer than the 255-character buffer are cut short. A return of 0 covers a
        /// missing file, a missing key and an empty value alike. All three show the error box and
        /// return an empty string.
        /// </summary>
        public string IniReadValue(string sSection, string sKey)
        {
            StringBuilder temp = new StringBuilder(255);
            int i = GetPrivateProfileString(sSection, sKey, "", temp, 255, m_sDefaultIniFile);
                
            if (i == 0)
            {
                MessageBox.Show("ERROR reading config file (may not exist): Filename = '" + m_sDefaultIniFile + "' : Section = '" + sSection + "' : Key = '" + sKey + "' : Error code = " + i.ToString());
            }
            return temp.ToString();
        }

        /// <summary>
        /// Behaves like the overload above but reads the file given in sIniFile, not the default
        /// path.
        /// </summary>
        public string IniReadValue(string sSection, string sKey, string sIniFile)
        {
            StringBuilder temp = new StringBuilder(255);
            int i = GetPrivateProfileString(sSection, sKey, "", temp, 255, sIniFile);
            if (i == 0)
            {
                MessageBox.Show("ERROR reading config file (may not exist): Filename = '" + sIniFile + "' : Section = '" + sSection + "' : Key = '" + sKey + "' : Error code = " + i.ToString());
            }
            return temp.ToString();
        }
        #endregion


        /// <summary>
        /// Reads a number from the start of the text only, as VB's Val does: leading digits and
        /// spaces, then an optional single decimal point and more digits. "3.5kg" gives 3.5, and
        /// "abc" or "-5" give 0 because a sign or letter at the start prevents any match.
        /// </summary>
        public static double Val(string value)
        {
            string realNumber = string.Empty;

            // The ^ anchor allows at most one match, so the loop appends at most one piece of
            // text.
            MatchCollection mc2 = Regex.Matches(value, @"^[\d\s]+(\.?[\d\s]+|[\d\s]*)");
            foreach (Match t in mc2)
                realNumber += t.ToString();

            if (realNumber.Trim() == "") realNumber = "0";

            return Convert.ToDouble(realNumber);
        }

        /// <summary>
        /// Applies Val to the object's ToString text.
        /// </summary>
        public static double Val(object value)
        {
            return Val(value.ToString());
        }

        /// <summary>
        /// A digit gives its value, so '7' returns 7, and non-digits return 0.
        /// </summary>
        public static int Val(char value)
        {
            // Char.IsDigit also accepts non-ASCII decimal digits, and GetNumericValue returns
            // their digit value.
            if (Char.IsDigit(value))
            {
                return (int)Char.GetNumericValue(value);
            }
            else
                return 0;
        }
        /// <summary>
        /// With CR not negated, a DB suffix is the one that makes the value negative.
        /// </summary>
        public static decimal CleanPrice(string sPrice)
        {
            return CleanPrice(sPrice, false);

        }
        /// <summary>
        /// Trims the text, removes "$", turns "(n)" into "-n" and strips a trailing CR or DB in any
        /// case. bChangeCRToNegative false negates DB. True negates CR and leaves DB positive. Text
        /// that decimal.TryParse still rejects gives 0. For example, "(1,234.50)" becomes
        /// "-1,234.50", which parses to -1234.50, and "5db" with the default flag gives -5.
        /// </summary>
        public static decimal CleanPrice(string sPrice, bool bChangeCRToNegative)
        {
            decimal dValue = new decimal();
            string sText = string.Empty;
            sText = sPrice.Trim();
            if (sText.Length <= 0)
            {
                return new decimal(0);
            }
            sText = sText.Replace("$", "");
            sText = sText.Replace("$", "");

            //Check if Value should be negative by (n)
            if ((sText.Substring(0, 1) == "("))
            {
                if ((sText.Substring(sText.Length - 1, 1) == ")"))
                {
                    // value has (n)
                    sText = sText.Substring(1, (sText.Length - 2));
                    sText = "-" + sText.Trim();
                }
            }
            // Length > 2 keeps a number in front of the suffix, so a bare "CR" is not stripped and
            // parses to 0.
            if (sText.Length > 2)
            {
                if (sText.Substring(sText.Length - 2, 2).ToUpper() == "CR")
                {
                    sText = sText.Substring(0, (sText.Length - 2));
                    if (bChangeCRToNegative)
                        sText = "-" + sText;
                }
            }
            if (sText.Length > 2)
            {
                if (sText.Substring(sText.Length - 2, 2).ToUpper() == "DB")
                {
                    sText = sText.Substring(0, (sText.Length - 2));
                    if (!bChangeCRToNegative)
                        sText = "-" + sText;
                }
            }

            if (decimal.TryParse(sText, out dValue))
            {
                dValue = Convert.ToDecimal(sText);
            }
            else
            {
                dValue = new decimal(0);
            }

            return dValue;
        }

        public static string CleanToAlphaNum_Only(string sText)
        {
            return CleanToAlphaNum_Only(sText, false);
        }
        /// <summary>
        /// Keeps only ASCII letters, digits and underscore, so "ab-1_é" becomes "ab1_". Uppercasing
        /// happens before the test, so with bForceUppercase the kept letters come out in upper
        /// case.
        /// </summary>
        public static string CleanToAlphaNum_Only(string sText, bool bForceUppercase)
        {
            int i = 0, a = 0;
            string sChar = string.Empty;
            string sCleanText = string.Empty;

            while (i < sText.Length)
            {
                sChar = sText.Substring(i, 1);
                if (bForceUppercase)
                {
                    sChar = sChar.ToUpper();
                }
                // Encoding.ASCII turns any non-ASCII character into '?' (63), which is outside
                // every kept range, so such characters are dropped.
                a = System.Text.Encoding.ASCII.GetBytes(sChar)[0];

                if (
                     (a >= 48 && a <= 57) // Number 0..9.  
                  || (a >= 65 && a <= 90) // Big letters A..Z. 
                  || (a >= 97 && a <= 122) // Small letters a..z. 
                  || (a == 95) //allow underscores
                 )
                {
                    sCleanText = sCleanText + sChar;
                }
                i++;
            }
            return sCleanText;
        }

        public static string CleanToAlphaNumSpace_Only(string sText)
        {
            return CleanToAlphaNumSpace_Only(sText, false);
        }
        /// <summary>
        /// Follows the same rules as CleanToAlphaNum_Only but also keeps ordinary spaces (32). Tabs
        /// and other whitespace are still removed.
        /// </summary>
        public static string CleanToAlphaNumSpace_Only(string sText, bool bForceUppercase)
        {
            int i = 0, a = 0;
            string sChar = string.Empty;
            string sCleanText = string.Empty;

            while (i < sText.Length)
            {
                sChar = sText.Substring(i, 1);
                if (bForceUppercase)
                {
                    sChar = sChar.ToUpper();
                }
                a = System.Text.Encoding.ASCII.GetBytes(sChar)[0];

                if (
                     (a >= 48 && a <= 57) // Number 0..9.  
                  || (a >= 65 && a <= 90) // Big letters A..Z. 
                  || (a >= 97 && a <= 122) // Small letters a..z.
                  || (a == 95) //allow underscores
                  || (a == 32) //allow spaces
                 )
                {
                    sCleanText = sCleanText + sChar;
                }
                i++;
            }
            return sCleanText;
        }
        public static string CleanToNumExcept(string sText, string sException)
        {
            return CleanToNumExcept(sText, sException, false);
        }
        /// <summary>
        /// Keeps digits plus any character listed in sException. With bForceUppercase, both sides
        /// are uppercased, so exception matching ignores case. For example, ("12-34 ab", "-") gives
        /// "12-34".
        /// </summary>
        public static string CleanToNumExcept(string sText, string sException, bool bForceUppercase)
        {
            bool bExceptionMatchFound = false;
            int i = 0, j = 0, a = 0, e = 0;
            string sChar = string.Empty;
            string eChar = string.Empty;
            string sCleanText = string.Empty;

            while (i < sText.Length)
            {
                sChar = sText.Substring(i, 1);
                if (bForceUppercase)
                {
                    sChar = sChar.ToUpper();
                }
                a = System.Text.Encoding.ASCII.GetBytes(sChar)[0];

                bExceptionMatchFound = false;
                j = 0;
                // The search stops at the first exception match, and the digit test runs only when
                // there was no match, so each input character is appended at most once.
                while ((j <= (sException.Length - 1)) && (!bExceptionMatchFound))
                {
                    eChar = sException.Substring(j, 1);
                    if (bForceUppercase)
                    {
                        eChar = eChar.ToUpper();
                    }
                    e = System.Text.Encoding.ASCII.GetBytes(eChar)[0];

                    if (a == e)
                    {
                        sCleanText = sCleanText + sChar;
                        bExceptionMatchFound = true;
                    }

                    j++;
                }

                if (!bExceptionMatchFound)
                {
                    if (
                         (a >= 48 && a <= 57) // Number 0..9.  
                      )
                    {
                        sCleanText = sCleanText + sChar;
                    }
                }
                i++;
            }
            return sCleanText;
        }

        public static string CleanToAlphaNumExcept(string sText, string sException)
        {
            return CleanToAlphaNumExcept(sText, sException, false);
        }
        /// <summary>
        /// Like CleanToNumExcept, but letters and underscore are kept too: ("a.b c", ".") gives
        /// "a.bc".
        /// </summary>
        public static string CleanToAlphaNumExcept(string sText, string sException, bool bForceUppercase)
        {
            bool bExceptionMatchFound = false;
            int i = 0, j = 0, a = 0, e = 0;
            string sChar = string.Empty;
            string eChar = string.Empty;
            string sCleanText = string.Empty;


            while (i < sText.Length)
            {
                sChar = sText.Substring(i, 1);
                if (bForceUppercase)
                {
                    sChar = sChar.ToUpper();
                }
                a = System.Text.Encoding.ASCII.GetBytes(sChar)[0];

                bExceptionMatchFound = false;
                j = 0;
                while ((j <= (sException.Length - 1)) && (!bExceptionMatchFound))
                {
                    eChar = sException.Substring(j, 1);
                    if (bForceUppercase)
                    {
                        eChar = eChar.ToUpper();
                    }
                    e = System.Text.Encoding.ASCII.GetBytes(eChar)[0];

                    if (a == e)
                    {
                        sCleanText = sCleanText + sChar;
                        bExceptionMatchFound = true;
                    }

                    j++;
                }

                if (!bExceptionMatchFound)
                {
                    if (
                         (a >= 48 && a <= 57) // Number 0..9.  
                      || (a >= 65 && a <= 90) // Big letters A..Z. 
                      || (a >= 97 && a <= 122) // Small letters a..z. 
                      || (a == 95) //allow underscores
                     )
                    {
                        sCleanText = sCleanText + sChar;
                    }
                }
                i++;
            }
            return sCleanText;
        }

        public static bool TestForNumExcept(string sText, string sException)
        {
            return TestForNumExcept(sText, sException, false);
        }
        /// <summary>
        /// Returns true as soon as any character is a control code below 31, a digit, or listed in
        /// sException, and false if none is found. For example, ("abc", "-") is false, while
        /// ("ab-c", "-") and ("ab3", "") are true.
        /// </summary>
        public static bool TestForNumExcept(string sText, string sException, bool bForceUppercase)
        {
            bool bMatchFound = false;
            int i = 0, j = 0, a = 0, e = 0;
            string sChar = string.Empty;
            string eChar = string.Empty;
            if (bForceUppercase)
            {
                sText = sText.ToUpper();
            }

            while ((i <= (sText.Length - 1)) && (!bMatchFound))
            {
                a = System.Text.Encoding.ASCII.GetBytes(sText)[i];

                // Control characters below 31 end the scan with true at once. Character 31 itself
                // is not included.
                if (a < 31)
                {
                    return true;
                }

                bMatchFound = false;
                j = 0;
                while ((j <= (sException.Length - 1)) && (!bMatchFound))
                {
                    eChar = sException.Substring(j, 1);
                    if (bForceUppercase)
                    {
                        eChar = eChar.ToUpper();
                    }
                    e = System.Text.Encoding.ASCII.GetBytes(eChar)[0];

                    if (a == e)
                    {
                        sChar = sChar + sText;
                        bMatchFound = true;
                        break; //Numbers not allowed after exception
                    }

                    j++;
                }

                if (!bMatchFound)
                {
                    if (
                         (a >= 48 && a <= 57) // Number 0..9.  
                      )
                    {
                        bMatchFound = true;
                    }
                }
                i++;
            }
            return bMatchFound;
        }
        public static bool TestForAlphaNumExcept(string sChar, string sException)
        {
            return TestForAlphaNumExcept(sChar, sException, false);
        }
        /// <summary>
        /// Tests only the first character of sChar. The result is true if that character is a
        /// control code below 31, is listed in sException, or is an ASCII letter, digit or
        /// underscore. ("-x", "-") gives true and ("#", "-") gives false.
        /// </summary>
        public static bool TestForAlphaNumExcept(string sChar, string sException, bool bForceUppercase)
        {
            bool bMatchFound = false;
            int i = 0, j = 0, a = 0;
            string eChar = string.Empty;
            string nChar = string.Empty;

            if (bForceUppercase)
            {
                sChar = sChar.ToUpper();
            }

            a = System.Text.Encoding.ASCII.GetBytes(sChar)[0];
            if (a < 31)
            {
                return true;
            }

            bMatchFound = false;
            while ((i <= (sException.Length - 1)) && (!bMatchFound))
            {
                eChar = sException.Substring(i, 1);
                if (bForceUppercase)
                {
                    eChar = eChar.ToUpper();
                }
                j = System.Text.Encoding.ASCII.GetBytes(eChar)[0];
                if (a == j)
                {
                    nChar = nChar + sChar;
                    bMatchFound = true;
                    break; //Numbers not allowed after exception
                }
                i++;
            }
            if (!bMatchFound)
            {
                if (
                    (a >= 48 && a <= 57) // Number 0..9.  
                  || (a >= 65 && a <= 90) // Big letters A..Z. 
                  || (a >= 97 && a <= 122) // Small letters a..z. 
                  || (a == 95) //allow underscores
                    )
                {
                    bMatchFound = true;
                }
            }
            return bMatchFound;
        }

        /// <summary>
        /// Scans up to iDontGoPast characters, or the whole string when that is negative. It
        /// returns the last space that closes a stretch containing a digit, or -1 if there is none.
        /// In "Unit 5 Main St" the space after "5" (index 6) is returned, because a digit came
        /// after the previous space. Later spaces do not count, since no digit comes between them.
        /// </summary>
        public static int FindFirstSpacePositionInStringWithNoNumbersAfter(string sText, int iDontGoPast)
        {
            int intVal = 0;
            int iPosLastSpace = -1;
            int iPosLastNum = -1;
            int iPosSecondLastSpace = -1;

            if (iDontGoPast < 0)
                iDontGoPast = sText.Length;

            for (int i = 0; ((i < sText.Length) && (i < iDontGoPast)); i++)
            {
                intVal = System.Text.Encoding.ASCII.GetBytes(sText)[i];
                if (((intVal >= 48) && (intVal <= 57))) // Number 0..9.  
                {
                    iPosLastNum = i;
                }

                if ((intVal == 32)) // ' '
                {
                    if (iPosLastSpace < iPosLastNum)
                        iPosSecondLastSpace = i;

                    iPosLastSpace = i;
                }
            }

            return iPosSecondLastSpace;
        }

        /// <summary>
        /// Returns the index of the first ASCII digit 0 to 9, or -1 when the string has none.
        /// </summary>
        public static int FindFirstDigitPositionInString(string sText)
        {
            int intVal = 0;

            for (int i = 0; i < sText.Length; i++)
            {
                intVal = System.Text.Encoding.ASCII.GetBytes(sText)[i];
                if (((intVal >= 48) && (intVal <= 57))) // Number 0..9.  
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Results are concatenated in pattern order. A file matched by two patterns appears twice.
        /// </summary>
        public static string[] GetFiles(string[] patterns)
        {
            var allFiles = new List<string>();
            foreach (var pattern in patterns)
                allFiles.AddRange(GetFiles(pattern));
            var uniqueFiles = new string[allFiles.Count];
            allFiles.CopyTo(uniqueFiles, 0);
            return uniqueFiles;
        }
        /// <summary>
        /// Splits patternlist on invalid path characters, so a character such as '|' separates
        /// patterns. Each piece searches only its own directory, not subfolders, or the current
        /// directory when it has none. For example, "logs\*.txt|*.csv" finds .txt files in logs and
        /// .csv files in the working directory. A directory that does not exist throws.
        /// </summary>
        public static string[] GetFiles(string patternlist)
        {
            var allFiles = new List<string>();
            foreach (var pattern in patternlist.Split(System.IO.Path.GetInvalidPathChars()))
            {
                var dir = Path.GetDirectoryName(pattern);
                if (string.IsNullOrEmpty(dir))
                    dir = Directory.GetCurrentDirectory();
                allFiles.AddRange(Directory.GetFiles(Path.GetFullPath(dir), Path.GetFileName(pattern)));
            }
            var uniqueFiles = new string[allFiles.Count];
            allFiles.CopyTo(uniqueFiles, 0);
            return uniqueFiles;
        }

        /// <summary>
        /// MakeDirectory, MakePath and ValidateDirectory all forward to ValidatePath and give the
        /// same result.
        /// </summary>
        public static int MakeDirectory(string sPath)
        {
            return ValidatePath(sPath);
        }
        public static int MakePath(string sPath)
        {
            return ValidatePath(sPath);
        }
        public static int ValidateDirectory(string sPath)
        {
            return ValidatePath(sPath);
        }
        /// <summary>
        /// Creates the directory, including any missing parents, when it is absent. Returns 0 on
        /// success or if it already exists, and 1 if any exception occurs.
        /// </summary>
        public static int ValidatePath(string sPath)
        {
            try
            {
                if (!System.IO.Directory.Exists(sPath))
                {
                    System.IO.Directory.CreateDirectory(sPath);
                }
                return 0;
            }
            catch (Exception)
            {
            }
            return 1;
        }

        public static string LeftSTRSetWidth(string sInput, int iNewLength)
        {
            return LeftSTRSetWidth(sInput, iNewLength, true);
        }
        /// <summary>
        /// Text longer than iNewLength is truncated. Shorter text is padded with spaces only when
        /// bTruncateOnly is false. For example, ("abc", 5, false) gives "abc  ", ("abc", 5) gives
        /// "abc", and ("abcdef", 4) gives "abcd".
        /// </summary>
        public static string LeftSTRSetWidth(string sInput, int iNewLength, bool bTruncateOnly)
        {
            if (((iNewLength - sInput.Length) > 0) && (!bTruncateOnly))
            {
                return sInput.PadRight(iNewLength);
            }
            else if ((iNewLength - sInput.Length) > 0)
            {
                return sInput;
            }
            return sInput.Substring(0, iNewLength);
        }
        /// <summary>
        /// Matches by exact character value, so the count is case-sensitive.
        /// </summary>
        public static int CountChar(string sStringToSearch, char cCharToFind)
        {
            int iNoOfOccurrences = 0;
            char[] cStringToSearch = sStringToSearch.ToCharArray();
            foreach (char c in cStringToSearch)
            {
                if (c == cCharToFind)
                {
                    iNoOfOccurrences += 1;
                }
            }
            return iNoOfOccurrences;
        }
    }

}
