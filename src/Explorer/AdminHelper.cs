/*
 * Decides once, when the type is initialised, whether the current process is in the Administrators
 * role. On Windows versions with a major number below 6 it reports false without checking.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Security.Principal;

namespace Explorer
{
    public static class AdminHelper
    {
        static bool _isAdmin = getIsAdmin();
        private static bool getIsAdmin()
        {
            if (Environment.OSVersion.Version.Major >= 6)
            {
                WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            return false;
        }
        public static bool IsAdmin { get { return _isAdmin; } }
    }
}
