using System;
using System.Windows.Forms;
using LordaRen;
using Misc.Misc;

namespace TelreZo
{
    /// <summary>
    /// Tools dialog: config settings, database check and the MYOB link maintenance, all worked on
    /// the VALNOTEC3 config file it is given.
    /// </summary>
    public partial class frmTools : Form
    {
        private string _sConfigFile = string.Empty;

        public frmTools(string sConfigFile)
        {
            InitializeComponent();
            _sConfigFile = sConfigFile;
        }

        private void btnEditSettings_Click(object sender, EventArgs e)
        {
            using (frmConfigSettings fSettings = new frmConfigSettings(_sConfigFile))
            {
                fSettings.ShowDialog(this);
            }
        }

        private void btnCheckDB_Click(object sender, EventArgs e)
        {
            // The catalog and data source come from the connection string in the config file.
            using (clsLordaRen cLordaRen = new clsLordaRen(_sConfigFile, true))
            {
                new clsUtils().CheckDB(cLordaRen.InitialCatalog, cLordaRen.DataSource, _sConfigFile, prbProgress, lblStatus);
            }
        }

        private void btnRemoveCustomerLinks_Click(object sender, EventArgs e)
        {
            lblStatus.Text = "Removing MYOB customer links...";
            Application.DoEvents();
            new clsMYOB(clsMisc.Instance.DefaultIniFile()).RemoveMYOBLinksFromtblCustomer();
            lblStatus.Text = "COMPLETED";
        }

        private void btnRemoveJobLinks_Click(object sender, EventArgs e)
        {
            new clsMYOB(clsMisc.Instance.DefaultIniFile()).RemoveMYOBLinksFromtblJobtblTransactions(prbProgress, lblStatus, dtpStartDate.Value.Date, dtpEndDate.Value.Date);
        }

        private void btnRelink_Click(object sender, EventArgs e)
        {
            new clsMYOB(clsMisc.Instance.DefaultIniFile()).RelinkVALNOTECWithMYOB(prbProgress, lblStatus);
        }
    }
}
