/*
 * Reports whether the current Windows identity holds the built-in Administrators role; under UAC
 * this is true only when the process runs elevated.
 */
using System.Windows;
using System.Security.Principal;


namespace InstallerUtility
{
    class UserAccountHelper
    {
        public bool IsAdministratorAccount()
        {
            WindowsIdentity winId = WindowsIdentity.GetCurrent();
            WindowsPrincipal winP = new WindowsPrincipal(winId);
            if (winP.IsInRole(WindowsBuiltInRole.Administrator))
            { 
                return true; 
            }
            return false;
        }
    }
}
