// Stands in for Windows' shell opening of a document, Process.Start(fileName), compiled into TelreZo.exe
// (it hides System.Diagnostics.Process there: warning CS0436). Mono 6.8 on Linux no longer hands a document
// to the desktop's opener, so this hands the file to xdg-open.
namespace System.Diagnostics
{
    internal static class Process
    {
        public static void Start(string fileName)
        {
            typeof(ProcessStartInfo).Assembly.GetType("System.Diagnostics.Process")
                .GetMethod("Start", new[] { typeof(ProcessStartInfo) })
                .Invoke(null, new object[] { new ProcessStartInfo("xdg-open", "\"" + fileName + "\"") { UseShellExecute = false } });
        }
    }
}
