/*
 * Entry point of an installer utility that removes an existing component and then, unless asked
 * only to uninstall, reinstalls it by running a batch file. Main creates one LogFile, which
 * ProcessHelper and HelperFuncs share, runs InstallAction, closes the log and returns
 * InstallAction's exit code. InstallAction checks the command line and requires an administrator
 * account. It then kills any running kbd.exe, unregisters components with regsvr32 and regedit,
 * deletes the install directory and runs the install batch from this executable's folder.
 * IsCmdParamValid must be read before installCode is used, because that getter is what sets it.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace InstallerUtility
{
    class InstallUtil
    {
        /// <summary>
        /// Values that Main returns as the process exit code.
        /// </summary>
        private enum ExitCode
        {
            SUCCESS = 0,
            FAILED = 259,
            SUCCESSWR = 3010,   // success with restart
            CANCELED = 1602,
        };

        private enum InstallCode
        {
            INSTALL = 0,
            UNINSTALL = 1,
        };

        #region Constants
        private const string KBD_DIR = @"C:\hp\kbd";	// contain dlls to be registered
        private const string KBD_INSTALL = "kbd.bat";
        private const string KBD_UNINSTALL = "unkbd.bat";
        private const string KBD_EXE = "kbd.exe";
        private const string WARNING = "Can't continue your task!  Please make sure you have administrator privilege!";
        private const string INSTALLPARAM = "";
        private const string UNINSTALLPARAM = "/u";
        private const string WINDOWS_REGSVR32 = @"C:\WINDOWS\SYSTEM32\REGSVR32.EXE";
        private const string UNREGSVR32_PARAM = "/S /U";
        private const string WINDOWS_REGEDIT  = @"C:\WINDOWS\REGEDIT.EXE";
        private const string UNREGEDIT_PARAM = "/S /D";
        #endregion

        // private members
        private string[] KBD_REGSVR32_FILES = { @"C:\IXVEVO\KBD\MSIKBDIF.DLL",    
                                               @"C:\IXVEVO\KBD\REDIRECT.OCX",    
                                               @"C:\IXVEVO\KBD\KEYROUTE.OCX"};
        private string[] KBD_REGEDIT_FILES = { @"C:\IXVEVO\KBD\UNKBD.REG"};
        
        private LogFile logFile;
        private ProcessHelper ph;
        private HelperFuncs hf;
        private UserAccountHelper uah;
        private string[] cmdParams;
        private int installCode;

        // Constructor
        public InstallUtil(string[] cmdLine, LogFile logFile)
        {
            this.logFile = logFile;
            this.cmdParams = cmdLine;

            ph = new ProcessHelper(KBD_EXE, logFile);
            hf = new HelperFuncs(logFile);
            uah = new UserAccountHelper();
        }

        /// <summary>
        /// Getter with a side effect: no arguments selects install, and a first argument equal to
        /// "/u" ignoring case selects uninstall. Anything else is logged and rejected, and
        /// arguments after the first are ignored.
        /// </summary>
        public bool IsCmdParamValid
        {
            get
            {
                if (cmdParams.Length == 0)
                {
                    installCode = (int)InstallCode.INSTALL;
                    return true;
                }
                else if (String.Compare(cmdParams[0], UNINSTALLPARAM, true) == 0)
                {
                    installCode = (int)InstallCode.UNINSTALL;
                    return true;
                }

                logFile.WriteToFile("IsCmdParamValid", "The command line parameter is wrong.");
                return false;
            }
        }

        /// <summary>
        /// Runs appName once per file and waits for each run to exit; the result of LaunchProcess
        /// is not checked, so a failed launch is only logged and the loop goes on.
        /// </summary>
        public void KbdFiles(string[] files, string appName, string args)
        {
            string cmdAppArgs;

            foreach (string file in files)
            {
                // Example: "/S /U" plus a file path gives "/S /U C:\IXVEVO\KBD\MSIKBDIF.DLL".
                cmdAppArgs = args + " " + file;        
                // INSTALLPARAM fills the working-directory slot of LaunchProcess here, not the
                // arguments slot.
                ph.LaunchProcess(appName, INSTALLPARAM, cmdAppArgs, true);
            }
        }

        public int InstallAction()
        {
            // This must run first, because it sets installCode, which the install step below
            // reads.
            if (!IsCmdParamValid) return (int)ExitCode.FAILED;

            //
            // 1. check the user account
            //
            if (!uah.IsAdministratorAccount())
            {
                // MessageBox.Show is modal, so the program waits here until the user dismisses the
                // warning.
                MessageBox.Show(WARNING);
                logFile.WriteToFile("InstallAction", "Can't perform action because it's not administrator account!");
                return (int)ExitCode.FAILED;
            }

            //
            // 2. stop the process
            //
            ph.FindAndKillProcess();

            //
            // uninstall 
            //
            KbdFiles(KBD_REGSVR32_FILES, WINDOWS_REGSVR32, UNREGSVR32_PARAM);
            // These uninstall steps run in both modes, so an install first removes any existing
            // copy.
            KbdFiles(KBD_REGEDIT_FILES, WINDOWS_REGEDIT, UNREGEDIT_PARAM);

            // remove target directory
            if (Directory.Exists(KBD_DIR))
            {
                // Only a failed delete aborts. A missing directory skips the call, which matters
                // because DeleteEntireDirectory returns false for a directory that does not exist.
                if (!hf.DeleteEntireDirectory(KBD_DIR)) return (int)ExitCode.FAILED;
            }

            //
            // install new files
            //
            if (installCode == (int)InstallCode.INSTALL)
            {
                // kbd.bat is launched with the folder of this executable as its working directory.
                string workingDir = ph.GetCurrentProcessDir();
                if (!ph.LaunchProcess(KBD_INSTALL, workingDir, INSTALLPARAM, true))
                {
                    return (int)ExitCode.FAILED;
                }
            }

            logFile.WriteToFile("InstallAction", "Your install/uninstall action is successful!");
            // Both modes report success with restart; SUCCESS and CANCELED are never returned.
            return (int)ExitCode.SUCCESSWR;
        }

        [STAThread]
        static int Main(string[] cmdLine)
        {
            int ret = (int)ExitCode.SUCCESSWR;

            LogFile logFile = new LogFile();
            InstallUtil iu = new InstallUtil(cmdLine, logFile);
            ret = iu.InstallAction();
            // Closing flushes the buffered lines written by every helper, since they all share
            // this LogFile.
            logFile.CloseFile();
            return ret;
        }
    } // class
} // namespace
