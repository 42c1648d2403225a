/*
 * Shows a caption above a month calendar in a borderless dialog; the caller sets CaptionText and
 * MinDate, shows it modally, and after OK reads the selected range through StartDate and EndDate.
 */
using System;
using System.Windows.Forms;
namespace TelreZo
{
    public partial class frmDatePicker : Form
    {
        public string CaptionText
        {
            get { return lblCaption.Text; }
            set { lblCaption.Text = value; }
        }
        public DateTime MinDate
        {
            get { return cdrDate.MinDate; }
            set { cdrDate.MinDate = value; }
        }
        public DateTime StartDate
        {
            get { return cdrDate.SelectionStart; }
        }
        public DateTime EndDate
        {
            get { return cdrDate.SelectionEnd; }
        }

        public frmDatePicker()
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Closes the modal dialog and makes ShowDialog return OK.
            DialogResult = DialogResult.OK;
        }
    }
}
