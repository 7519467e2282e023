/*
 * Startup entry point that can check a SQL Server connection given on the command line before
 * opening FrmMain. One argument is the server, two add a login with an empty password, and three
 * add an encoded password that is decrypted first. If the connection test fails, the error is
 * shown in a message box and the program exits without opening any window.
 */
using System;
using System.Windows.Forms;

namespace CompressionAnalyzer
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string[] appArgs = args;
            string sSQl;
            string sLogin;
            string sPassword;
            string sError;

            // With no arguments, or with more than three, no connection test runs and the form
            // opens directly.
            if (appArgs != null)
            {
                if (appArgs.Length == 1)
                {
                    sSQl = appArgs[0];
                    if (!Helper.TestConnection(sSQl, string.Empty, string.Empty, out sError))
                    {
                        MessageBox.Show(sError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                }
                else if (appArgs.Length == 2)
                {
                    sSQl = appArgs[0];
                    sLogin = appArgs[1];
                    // Two arguments mean a login with an empty password.
                    sPassword = "";

                    if (!Helper.TestConnection(sSQl, sLogin, sPassword, out sError))
                    {
                        MessageBox.Show(sError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                }
                else if (appArgs.Length == 3)
                {
                    sSQl = appArgs[0];
                    sLogin = appArgs[1];
                    // The third argument arrives encoded and must be turned back into the plain
                    // password before it can be tested.
                    sPassword = DecodePassword(appArgs[2]);

                    if (!Helper.TestConnection(sSQl, sLogin, sPassword, out sError))
                    {
                        MessageBox.Show(sError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }

                }
            }

            // WinForms requires these two settings before the first window is created, so they
            // must stay ahead of Application.Run.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmMain());
        }

        /// <summary>
        /// Delegates to DesStringCipher.Decrypt, which returns the plain password.
        /// </summary>
        private static string DecodePassword(string s)
        {
            return DesStringCipher.Decrypt(s);
        }
    }
}
