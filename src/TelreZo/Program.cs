namespace TelreZo
{
    using System;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.IO;
    using System.Windows.Forms;
    using Misc.Misc;
    using LordaRen;
    using C1.C1Zip;

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // has to have an valnotec3.cfg to connect to
            String sFullConfigFile = @"C:\JDOE\valnotec3\VALNOTEC3.cfg";
            FileInfo fiConfigFile = new FileInfo(sFullConfigFile);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.DoEvents();

            // Any culture other than en-AU stops start-up here, before the config file is looked
            // at.
            if (CultureInfo.CurrentCulture.Name != "en-AU")
            {
                MessageBox.Show("The computer setting for this PC are set to " + CultureInfo.CurrentCulture.Name + " This MUST be set to Australia before the program can continue.");
            }
            else if (!fiConfigFile.Exists)
            {
                MessageBox.Show("Failed to find file - " + sFullConfigFile + " Program aborting!");
            }
            else
            {
                // VALNOTEC3.cfg names the TelreZo config file under the TelreZo section; if that file
                // exists it becomes the default ini file.
                FileInfo fiConfigFileTELREZO = new FileInfo(clsMisc.Instance.IniReadValue("TelreZo", "ConfigFile", sFullConfigFile));
                if (fiConfigFileTELREZO.Exists)
                {
                    clsMisc.Instance.DefaultIniFile(clsMisc.Instance.IniReadValue("TelreZo", "ConfigFile", sFullConfigFile), sFullConfigFile);
                }
                else
                {
                    FileInfo FI_ConfigFile = null;
                    string sCurrentCfg = Application.ExecutablePath;
                    // Cuts the executable path back to its folder, keeping the trailing backslash,
                    // so "C:\App\TelreZo.exe" gives "C:\App\".
                    int iPos = sCurrentCfg.IndexOf("\\TelreZo.EXE", StringComparison.OrdinalIgnoreCase);
                    sCurrentCfg = sCurrentCfg.Substring(0, iPos + 1);

                    // ReSharper disable TailRecursiveCall
                    if (sCurrentCfg.Right(1) == "\\")
                        FI_ConfigFile = new FileInfo(sCurrentCfg + "TelreZo.cfg");
                    else
                        FI_ConfigFile = new FileInfo(sCurrentCfg + "\\TelreZo.cfg");
                    // ReSharper restore TailRecursiveCall

                    if (!FI_ConfigFile.Exists)
                    {
                        MessageBox.Show("Failed to find file - " + sCurrentCfg + "\\TelreZo.cfg Program aborting!");
                        return;
                    }
                    else
                    {
                        clsMisc.Instance.DefaultIniFile(FI_ConfigFile.FullName, sFullConfigFile);
                        // Records the found config path in VALNOTEC3.cfg so the next start takes the
                        // first branch.
                        clsMisc.Instance.IniWriteValue("TelreZo", "ConfigFile", FI_ConfigFile.FullName, sFullConfigFile);
                    }
                    
                }

                // The test uses the path read before the fallback, so the backup runs only when
                // VALNOTEC3.cfg already named a file containing ProgrammerTelreZo.cfg.
                if (fiConfigFileTELREZO.FullName.ToUpper().IndexOf("ProgrammerTelreZo.cfg".ToUpper()) >= 0)
                {
                    // if this is the programmers copy, do the RoutingMaintenance
                    string s_Programmers_SourceFolder = @"C:\PROJECTS\TelreZo\(TelreZo)\";
                    string s_Programmers_DestinationFolder = @"C:\PROJECTBACKUPS\TelreZo\SOURCEBACKUP\";
                    Program.RoutineMaintenance(s_Programmers_SourceFolder, s_Programmers_DestinationFolder);
                }

                // check the key interface tables exist, else create
                using (clsLordaRen cLordaRen = new clsLordaRen(sFullConfigFile, true))
                {
                    // ReSharper disable RedundantBlockStatement
                    cLordaRen.Close();
                    // ReSharper restore RedundantBlockStatement
                }
                                  
                // start the process going
                Application.Run(new frmrbnMain());
            }
        }

        /// <summary>
        /// RoutineMaintenance(string sSourcePath, string sDestPath)
        /// this is run on launch. There is no need for the PUBLIC/end user copy of the software
        /// to have it. The programmers/ source code copy zips the solution files
        /// into a dated archive in sDestPath without human intervention.
        /// </summary>
        /// <param name="sSourcePath">Where the source is now</param>
        /// <param name="sDestPath">Where the target folder is</param>

        static void RoutineMaintenance(string sSourcePath, string sDestPath)
        {

            C1ZipFile Zip = new C1ZipFile();
            Version version = new Version(Application.ProductVersion);

            string sZipFilename = sDestPath + String.Format("{0:yyyyMMddHHmm}_", DateTime.Now)
                                  + String.Format("{0:00}_", version.Major)
                                  + String.Format("{0:00}_", version.Minor)
                                  + String.Format("{0:0000}_", version.Build)
                                  + String.Format("{0:0000}_", version.Revision)
                                  + "Source.zip";

            Zip.Create(sZipFilename);

            // TelreZo.*
            string[] s_files = Directory.GetFiles(sSourcePath, "TelreZo.*");
            foreach (string s_F in s_files)
            {
                Zip.Entries.Add(s_F);
            }

            // .cs
            s_files = Directory.GetFiles(sSourcePath, "*.cs");
            foreach (string s_F in s_files)
            {
                Zip.Entries.Add(s_F);
            }

            // .resx
            s_files = Directory.GetFiles(sSourcePath, "*.resx");
            foreach (string s_F in s_files)
            {
                Zip.Entries.Add(s_F);
            }

            // .txt
            s_files = Directory.GetFiles(sSourcePath, "*.txt");
            foreach (string s_F in s_files)
            {
                Zip.Entries.Add(s_F);
            }

            // .cd
            s_files = Directory.GetFiles(sSourcePath, "*.cd");
            foreach (string s_F in s_files)
            {
                Zip.Entries.Add(s_F);
            }

            // .config
            s_files = Directory.GetFiles(sSourcePath, "*.config");
            foreach (string s_F in s_files)
            {
                Zip.Entries.Add(s_F);
            }            

            Zip.Close();
        }
    }

}
