using System.Windows.Forms;
using Misc;

namespace TelreZo
{
    /// <summary>
    /// Class is used as a form of Command Pattern
    /// In this application it is used to start a user specified process.
    /// </summary>
    public class ProcessDirective
    {
        private IWin32Window _fCallingForm = null;
        private string _sProcess = string.Empty;
        private object[] _olist = null;

        /// <summary>
        /// The calling form and arguments are held as given and passed on unchanged when the
        /// process runs, so the directive can be queued and run later.
        /// </summary>
        public ProcessDirective(IWin32Window fCallingForm, string sProcess, params object[] olist)
        {
            _fCallingForm = fCallingForm;
            _sProcess = sProcess;
            _olist = olist;
        }

        /// <summary>
        /// The receiver decides what the process name means; this class only carries the request to
        /// it.
        /// </summary>
        public void RunProcess(clsProcesses p)
        {
            p.RunProcess(_fCallingForm, _sProcess, _olist);
        }
    }
}
