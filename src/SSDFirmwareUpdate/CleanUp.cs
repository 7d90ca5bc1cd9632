using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;

namespace SSDFirmwareUpdate
{
    class CleanUp
    {
        /// <summary>
        /// Runs after booting back into Windows: undoes the boot entry, restores the boot timeout,
        /// and removes the files and registry values placed before the reboot.
        /// </summary>
        public static int DoCleanUp()
        {
            // Fallback timeout used when the registry holds no saved value; a stored value
            // replaces it.
            int bootTimeout = 30;
            String guid = null;

            // Get the boot timeout and delete the GUID if we are part of the dual boot setup
            RegistryKey key = Registry.LocalMachine.OpenSubKey(Constants.NornetraBaseKey, true);
            if (key != null)
            {
                RegistryKey subKey = key.OpenSubKey(Constants.realSSDKey, true);
                if (subKey != null)
                {
                    bootTimeout = (int)subKey.GetValue("Timeout", bootTimeout);
                    guid = (String)subKey.GetValue("GUID");
                    subKey.DeleteValue("Timeout", false);
                    subKey.DeleteValue("GUID", false);
                    subKey.Close();
                }
            }

            // Delete the BCD entry
            ProcessStartInfo start = new ProcessStartInfo();
            start.FileName = "bcdedit";
            // If no GUID was stored, guid stays null and bcdedit receives "/delete " with no
            // identifier.
            start.Arguments = "/delete " + guid;
            start.CreateNoWindow = true;
            start.UseShellExecute = false;
            Process bcdedit = new Process();
            bcdedit.StartInfo = start;
            // Neither bcdedit call is awaited or checked, so both may still be running when the
            // files are deleted below.
            bcdedit.Start();

            // Reset the boot timeout
            bcdedit = new Process();
            // The same ProcessStartInfo is reused; only the arguments change between the two runs.
            start.Arguments = "/timeout " + bootTimeout;
            bcdedit.StartInfo = start;
            bcdedit.Start();

            //Delete the files we created in the C:\ directory
            if (System.IO.File.Exists("\\grldr.mbr"))
            {
                System.IO.File.Delete("\\grldr.mbr");
            }

            if (System.IO.File.Exists("\\grldr"))
            {
                System.IO.File.Delete("\\grldr");
            }

            if (System.IO.File.Exists("\\menu.lst"))
            {
                System.IO.File.Delete("\\menu.lst");
            }

            if (System.IO.File.Exists("\\realssd.iso"))
            {
                System.IO.File.Delete("\\realssd.iso");
            }

            // Remove things we created in the registry
            if (key != null)
            {
                key.Close();
                // reopen this with write access
                key = Registry.LocalMachine.OpenSubKey(Constants.NornetraBaseKey, true);

                // This marker shows that the setup created the base key itself, so only in that
                // case is the base key removed as well.
                String value = (String)key.GetValue(Constants.NornetraBaseKeyCreatedBy);

                try
                {
                    key.DeleteSubKey(Constants.realSSDKey);
                }
                catch (ArgumentException)
                {
                    // we do not care, the subkey really does not exists as we think it does.
                }
                key.Close();

                if (value != null && value.Equals("TRUE"))
                {
                    // If the parent key is missing, parent is null and the delete call throws
                    // instead of being caught below.
                    RegistryKey parent = Registry.LocalMachine.OpenSubKey(Constants.subKeyBase, true);

                    try
                    {
                        parent.DeleteSubKey(Constants.subKeyNornetra);
                    }
                    catch (ArgumentException)
                    {
                        // we do not care, the subkey really does not exists as we think it does.
                    }
                    parent.Close();
                }
            }
            return Constants.SUCCESS;
        }
    }
}
