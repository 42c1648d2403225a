/*
 * Shows debug output in a window: setting DebugText stores the string and replaces the rich-text
 * box's whole contents, so callers append through +=.
 */
using System.Windows.Forms;

namespace Misc.Misc
{
    public partial class frmDebug : Form
    {
        public string DebugText
        {
            get
            {
                return m_sDebugText;
            }
            set
            {
                m_sDebugText = value;
                txtDebugOut.Text = m_sDebugText;
            }
        }

        private string m_sDebugText = string.Empty;

        public frmDebug()
        {
            InitializeComponent();
        }
    }
}
