/*
 * Removes directory trees for the installer and records the outcomes in the LogFile passed to the
 * constructor. DeleteEntireDirectory walks the tree itself and clears read-only flags on files
 * before deleting them, while DeleteDir hands the whole tree to Directory.Delete with recursion.
 * Both return false when the directory is missing or when an exception is caught and logged, and
 * true otherwise.
 */
using System;
using System.Windows;
using System.IO;

namespace InstallerUtility
{
    class HelperFuncs
    {
        LogFile logFile;

        // constuctor
        public HelperFuncs(LogFile logFile)
        {
            this.logFile = logFile;
        }

        // Deletes a directory and all contents.
        public bool DeleteEntireDirectory(string directory)
        {
            // Check if the directory exists.
            DirectoryInfo dir = new DirectoryInfo(directory);
            // A missing directory returns false and writes nothing to the log.
            if (!dir.Exists)
            {
                return false;
            }

            try
            {
                FileSystemInfo[] infos = dir.GetFileSystemInfos();
                FileAttributes attr = 0;

                for (int i = 0; i < infos.Length; i++)
                {
                    // Attributes are read again by full path, and the Directory bit decides
                    // between recursing and deleting a file.
                    attr = File.GetAttributes(infos[i].FullName);
                    // The recursive call's result is not checked here; if a subfolder is left
                    // behind, the non-recursive Directory.Delete below throws on the non-empty
                    // folder, and this level then logs and returns false.
                    if ((attr & FileAttributes.Directory) != 0)
                    {
                        // a directory
                        DeleteEntireDirectory(infos[i].FullName);
                    }
                    else
                    {
                        // a file
                        // remove the readonly attribute
                        if ((attr & FileAttributes.ReadOnly) != 0)
                        {
                            // Read-only files are reset to Normal first, because File.Delete
                            // throws on a read-only file.
                            File.SetAttributes(infos[i].FullName, FileAttributes.Normal);
                        }

                        // fianlly, delete the file
                        File.Delete(infos[i].FullName);
                    }
                }

                // now all the contents have been deleted, delete the directory itself.
                Directory.Delete(directory);

                logFile.WriteToFile("DeleteEntireDirectory", directory + " is deleted.");
            }
            catch (Exception ex)
            {
                logFile.WriteToFile("DeleteEntireDirectory", ex.ToString() + " " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike DeleteEntireDirectory, this leaves read-only files as they are and logs nothing
        /// on success.
        /// </summary>
        public bool DeleteDir(string directory)
        {
            if (Directory.Exists(directory))
            {
                // delete the directory and its contents.
                try
                {
                    Directory.Delete(directory, true); // recursive
                }
                catch(Exception ex)
                {
                    logFile.WriteToFile("DeleteDir", ex.Message);
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
    } // class
} // namespace
