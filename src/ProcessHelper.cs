/*
 * Starts and stops external processes for the installer and logs failures through the shared
 * LogFile. The process name passed to the constructor is used only by FindAndKillProcess, which
 * scans every running process and kills the ones whose first module name matches. LaunchProcess
 * runs a program hidden through the shell and can block until it exits. GetCurrentProcessDir gives
 * this executable's folder for use as a working directory.
 */
using System;
using System.Diagnostics;

namespace InstallerUtility
{
    class ProcessHelper
    {
        LogFile logFile;
        private string processName = "";
        
        // Constructor
        public ProcessHelper(string process, LogFile logFile)
        {
            this.logFile = logFile;
            processName = process;
        }

        public void Write()
        {
            logFile.WriteToFile("GetCurrentProcessDir", "test test");
        }

        // using MainModule.
        public string GetCurrentProcessDir()
        {
            string path = "";
            try
            {
                Process currProcess = Process.GetCurrentProcess();
                ProcessModule pm = currProcess.MainModule;
                string processFile = pm.FileName;
                // Example: "D:\app\InstallUtil.exe" has its last backslash at index 6, so the
                // method returns "D:\app\" with the trailing backslash kept.
                int index = processFile.LastIndexOf(@"\");
                path = processFile.Substring(0, (index + 1));
            }
            catch (Exception ex)
            {
                // After a failure the method logs it and returns the empty path.
                logFile.WriteToFile("GetCurrentProcessDir", ex.Message);
            }
            return path;
        }

        public bool LaunchProcess(string process, string workingDir, string arguments, bool isWait)
        {
            Process proc = new Process();

            proc.StartInfo.WorkingDirectory = workingDir;
            proc.StartInfo.UseShellExecute = true;      // otherwise, no .ext
            proc.StartInfo.FileName = process;
            proc.StartInfo.Arguments = arguments;       // arguments
            proc.StartInfo.CreateNoWindow = true;       // create no window
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            try
            {
                proc.Start();

                if (isWait)
                {
                    // Wait for the application to exit before acting. 
                    while (!proc.HasExited)
                    {
                        // HasExited is checked again, so the loop ends only after the process has
                        // exited.
                        proc.WaitForExit();
                    }
                }
            }
            catch (Exception ex)
            {
                logFile.WriteToFile("LaunchProcess", ex.Message);
                return false;
            }
            finally
            {
                // The finally block disposes the Process object on every path, including after a
                // failed start.
                proc.Dispose();
            }
            return true;
        }

        // Method costs too much time, try to avoid the using!
        public int FindAndKillProcess()
        {
            int isFindProcess = 0;
            int count = 0;

            Process[] pc = Process.GetProcesses();
            foreach (Process p in pc)
            {
                // Id 0 is the System Idle process, which has no module list to read.
                if (p.Id == 0)
                {
                    continue;
                }

                ProcessModuleCollection pmc = null;
                try
                {
                    pmc = p.Modules;
                    // Module 0 is taken as the executable. Only the running name is lower-cased,
                    // so the stored name must already be lower case, as kbd.exe is.
                    string processName = pmc[0].ModuleName;
                    if (processName.ToLower().CompareTo(this.processName) == 0)
                    {
                        p.Kill();
                        // Kill returns before the process ends; wait so its files are released.
                        p.WaitForExit();

                        count++;
                        isFindProcess = 1;
                    }
                }
                catch(Exception ex)
                {
                    // A process whose modules cannot be read throws here; it is logged and the
                    // scan moves on to the next one.
                    logFile.WriteToFile("FindAndKillProcess", ex.Message);
                    pmc = null;
                }
            }

            // Returns 1 if at least one matching process was killed, otherwise 0.
            return isFindProcess;
        }

    } // class
} // namespace
