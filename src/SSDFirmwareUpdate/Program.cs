using Microsoft.Win32;
using System;
using System.Reflection;
using System.Windows.Forms;

namespace SSDFirmwareUpdate
{
    class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            // RunOnce starts this after the restart to undo the update's changes.
            if (args.Length > 0 && args[0] == "/cleanup")
            {
                return CleanUp.DoCleanUp();
            }

            if (!Check.IsAdmin())
            {
                Console.WriteLine("The firmware update must be run as an administrator.");
                return Constants.FAILURE;
            }

            // Windows always has the RunOnce key; a registry that starts empty does not.
            Registry.LocalMachine.CreateSubKey(Constants.RunOnceBaseKey).Close();

            if (args.Length > 0 && args[0] == "/silent")
            {
                return Update();
            }

            int status = Constants.SUCCESS;
            MainForm form = new MainForm(new DefaultPersonalization());
            form.AcceptedLicense += (sender, e) =>
            {
                // Update returns only when it does not restart the computer.
                status = Update();
                MessageBox.Show(status == Constants.FAILURE ? "The update could not be prepared."
                    : status == Constants.NO_DRIVES_FOUND ? "No drive that this update is for was found."
                    : "The drives already run the new firmware.", form.Text);
                form.Close();
            };
            form.QuitNow += (sender, e) => form.Close();
            Application.Run(form);
            return status;
        }

        /// <summary>
        /// The check, then placing the files, the boot configuration and the restart. Returns only
        /// when there is nothing to update or a step failed.
        /// </summary>
        public static int Update()
        {
            int status = Check.CheckStatus();
            if (status == Constants.SUCCESS || status == Constants.NO_DRIVES_FOUND)
            {
                return status;
            }

            if (Silent.DoPlaceFiles() == Constants.FAILURE)
            {
                return Constants.FAILURE;
            }

            if (Silent.DoBootConfiguration(Assembly.GetExecutingAssembly().Location) == Constants.FAILURE)
            {
                return Constants.FAILURE;
            }

            Silent.DoReboot();
            return Constants.SUCCESS;
        }
    }
}
