/*
 * Loads one tblMailAddr row into a dialog, lets the user change it, and writes it back through a
 * LINQ to SQL data context opened on the clsLordaRen connection. The caller must set RunMode,
 * AddMode and curRecord before showing the form, because frmClient_Load reads them to choose
 * between creating a row and fetching one. The same data context tracks the row from Load until OK
 * or Delete, so SubmitChanges saves whatever the handlers copied into it. The clsLordaRen instance
 * opened in Load is closed when the form closes.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using LordaRen;
using Misc.Misc;

namespace TelreZo
{
    /// <summary>
    /// Adds, edits or deletes one client (a tblMailAddr row) through LINQ to SQL.
    /// </summary>
    public partial class frmClient : Form
    {
        /// <summary>
        /// New inserts a row, Edit updates the fetched row, and Delete shows the row read-only and
        /// only sets its deleted flag.
        /// </summary>
        public enum eRunMode
        {
            New,
            Edit,
            Delete,
        }

        /// <summary>
        /// Picks which name box OK requires and, for new rows, which of fldintCompany or
        /// fldintIndividual is set to 1; for Edit and Delete, Load overwrites it from the stored
        /// row.
        /// </summary>
        public enum eAddMode
        {
            Company,
            Individual,
        }

        private eRunMode _eRunMode = eRunMode.New;
        private eAddMode _eAddMode = eAddMode.Company;
        private int _iCurRecord = 0;
        private clsLordaRen _cLordaRen = null;
        private LINQ_SQLDataContext _dc = null;
        /// <summary>
        /// Created or fetched in Load, so the OK and Delete handlers rely on Load having run first.
        /// </summary>
        private tblMailAddr _tMailAddr = null;

        public eRunMode RunMode
        {
            get { return _eRunMode; }
            set { _eRunMode = value; }
        }

        public eAddMode AddMode
        {
            get { return _eAddMode; }
            set { _eAddMode = value; }
        }

        /// <summary>
        /// 0 for a new client, else the tblMailAddr.fldlngBranchUniqueID of the client.
        /// </summary>
        public int curRecord
        {
            get { return _iCurRecord; }
            set { _iCurRecord = value; }
        }

        public frmClient()
        {
            InitializeComponent();
        }

        private void frmClient_Load(object sender, EventArgs e)
        {
            _cLordaRen = new clsLordaRen(clsMisc.Instance.VALNOTEC3ConfigFile(), true);
            _dc = new LINQ_SQLDataContext(_cLordaRen.SqlConnection);

            cboSuburb.DisplayMember = "fldtxtSuburb";
            cboSuburb.ValueMember = "fldlngBranchUniqueID";
            cboSuburb.DataSource = _cLordaRen.VALNOTECDataSelect("SELECT fldlngBranchUniqueID, fldtxtSuburb FROM tblSuburbs ORDER BY fldtxtSuburb");
            // Clears the selection that binding would otherwise leave on the first suburb, so a
            // new client starts with no suburb and OK stores 0.
            cboSuburb.SelectedIndex = -1;

            if (_eRunMode == eRunMode.New)
            {
                _tMailAddr = new tblMailAddr();
            }
            else
            {
                // First throws when no row has this ID, so Edit and Delete need curRecord to match
                // an existing row.
                _tMailAddr = _dc.tblMailAddrs.First(t => t.fldlngBranchUniqueID == _iCurRecord);
                // Any nonzero flag counts as a company: 1 gives Company and 0 gives Individual.
                _eAddMode = _tMailAddr.fldintCompany != 0 ? eAddMode.Company : eAddMode.Individual;
                txtTitle.Text = _tMailAddr.fldtxtTitle;
                txtOtherName.Text = _tMailAddr.fldtxtOtherName;
                txtCustomerName.Text = _tMailAddr.fldtxtCustomerName;
                txtCompanyName.Text = _tMailAddr.fldtxtCompanyName;
                txtTradingName.Text = _tMailAddr.fldtxtTradingName;
                txtPhone.Text = _tMailAddr.fldtxtPhone;
                txtFax.Text = _tMailAddr.fldtxtFax;
                txtEmail.Text = _tMailAddr.fldtxtEmail;
                txtLotNumber.Text = _tMailAddr.fldtxtLotNumber;
                txtUnitNumber.Text = _tMailAddr.fldtxtUnitNumber;
                txtStreetNumber.Text = _tMailAddr.fldtxtStreetNumber;
                txtStreetName.Text = _tMailAddr.fldtxtStreetName;
                txtPOBox.Text = _tMailAddr.fldtxtPOBox;
                cboSuburb.SelectedValue = _tMailAddr.fldlngSuburb;
            }

            // For example, Edit with an individual row gives the caption "Edit Individual Client".
            Text = _eRunMode.ToString() + " " + _eAddMode.ToString() + " Client";

            // Delete mode shows the record read-only; only Delete and Cancel act.
            if (_eRunMode == eRunMode.Delete)
            {
                foreach (Control c in Controls)
                {
                    if (c is TextBox)
                        ((TextBox)c).ReadOnly = true;
                }
                cboSuburb.Enabled = false;
                btnOK.Visible = false;
                btnDelete.Visible = true;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // A company needs a company name and an individual needs a customer name, and
            // whitespace alone counts as empty; returning keeps the dialog open with nothing
            // saved.
            if ((_eAddMode == eAddMode.Company ? txtCompanyName : txtCustomerName).Text.Trim().Length == 0)
            {
                MessageBox.Show(_eAddMode == eAddMode.Company ? "Please enter the company name." : "Please enter the customer name.");
                return;
            }

            _tMailAddr.fldtxtTitle = txtTitle.Text.Trim();
            _tMailAddr.fldtxtOtherName = txtOtherName.Text.Trim();
            _tMailAddr.fldtxtCustomerName = txtCustomerName.Text.Trim();
            _tMailAddr.fldtxtCompanyName = txtCompanyName.Text.Trim();
            _tMailAddr.fldtxtTradingName = txtTradingName.Text.Trim();
            _tMailAddr.fldtxtPhone = txtPhone.Text.Trim();
            _tMailAddr.fldtxtFax = txtFax.Text.Trim();
            _tMailAddr.fldtxtEmail = txtEmail.Text.Trim();
            _tMailAddr.fldtxtLotNumber = txtLotNumber.Text.Trim();
            _tMailAddr.fldtxtUnitNumber = txtUnitNumber.Text.Trim();
            _tMailAddr.fldtxtStreetNumber = txtStreetNumber.Text.Trim();
            _tMailAddr.fldtxtStreetName = txtStreetName.Text.Trim();
            _tMailAddr.fldtxtPOBox = txtPOBox.Text.Trim();
            _tMailAddr.fldlngSuburb = cboSuburb.SelectedValue == null ? 0 : Convert.ToInt32(cboSuburb.SelectedValue);

            if (_eRunMode == eRunMode.New)
            {
                // The flags are set after SetDefaults, so these values are the ones stored.
                _cLordaRen.SetDefaults(_tMailAddr);
                _tMailAddr.fldintCompany = _eAddMode == eAddMode.Company ? 1 : 0;
                _tMailAddr.fldintIndividual = _eAddMode == eAddMode.Individual ? 1 : 0;
                _dc.tblMailAddrs.InsertOnSubmit(_tMailAddr);
                _dc.SubmitChanges();

                // The branch-wide ID needs the identity the insert was given.
                _tMailAddr.fldlngBranchUniqueID = _cLordaRen.BranchID * _cLordaRen.Multiplier + _tMailAddr.fldlngUniqueID;
            }
            // For a new row this second submit saves the branch-wide ID, e.g. branch 3, multiplier
            // 1000000 and identity 42 give 3000042; for Edit it is the only save.
            _dc.SubmitChanges();
            DialogResult = DialogResult.OK;
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // The row is flagged deleted only when the log request returns true; otherwise nothing
            // changes and the dialog stays open.
            if (_cLordaRen.ActionLogRequestEntry(clsLordaRen.eActionType.MailAddressID, _iCurRecord))
            {
                _tMailAddr.fldintDeleted = 1;
                _dc.SubmitChanges();
                DialogResult = DialogResult.OK;
            }
        }

        private void frmClient_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Null when Load never got as far as creating it.
            if (_cLordaRen != null)
                _cLordaRen.Close();
        }
    }
}
