/*
 * Prepares a one-time boot into a boot loader and then restarts the machine. DoPlaceFiles writes
 * four embedded resources as files in the root of the current drive. DoBootConfiguration uses
 * bcdedit to create a boot-sector entry pointing at grldr.mbr, saves the new entry's GUID and the
 * prior boot timeout in the registry, registers a RunOnce command that reruns this executable with
 * /cleanup, then shortens the timeout and makes the entry the next boot. DoCleanUp later reads the
 * saved GUID and Timeout values back to undo these changes, and DoReboot forces an immediate
 * restart.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;

namespace SSDFirmwareUpdate
{
    class Silent
    {
        // Place the files into the C:\ drive
        public static int DoPlaceFiles()
        {
            // One buffer is reused for each resource in turn.
            Byte[] resourceBytes = null;

            // grldr.mbr
            try
            {
                resourceBytes = Properties.Resources.grldr_mbr;
                // File.Create overwrites any existing file; the resource length is passed only as
                // the stream buffer size.
                using (FileStream oFileStream = File.Create("\\grldr.mbr", resourceBytes.Length))
                {
                    oFileStream.Write(resourceBytes, 0, resourceBytes.Length);
                }

                // grldr
                resourceBytes = Properties.Resources.grldr;
                using (FileStream oFileStream = File.Create("\\grldr", resourceBytes.Length))
                {
                    oFileStream.Write(resourceBytes, 0, resourceBytes.Length);
                }

                // menu.lst
                resourceBytes = Encoding.UTF8.GetBytes(Properties.Resources.menu_lst);
                // The menu resource is a string, so it is encoded to UTF-8 bytes first; GetBytes
                // adds no byte-order mark.
                using (FileStream oFileStream = File.Create("\\menu.lst", resourceBytes.Length))
                {
                    oFileStream.Write(resourceBytes, 0, resourceBytes.Length);
                }

                // realssd.iso
                resourceBytes = Properties.Resources.iso;
                using (FileStream oFileStream = File.Create("\\realssd.iso", resourceBytes.Length))
                {
                    oFileStream.Write(resourceBytes, 0, resourceBytes.Length);
                }
            }
            catch (Exception)
            {
                // Any exception in any of the four writes returns FAILURE, and files already
                // written are left in place.
                return Constants.FAILURE;
            }

            return Constants.SUCCESS;
        }

        // Configure the boot menu.
        public static int DoBootConfiguration(String executablePath)
        {
            // One ProcessStartInfo is reused for every bcdedit call, so each later step changes
            // only Arguments and keeps stdout redirected.
            Process bcdedit = null;
            ProcessStartInfo bcdpsi = null;

            String returnValue = null;
            String guid = null;
            int timeout = 0;

            bcdedit = new Process();
            bcdpsi = new ProcessStartInfo();

            bcdpsi.FileName = "bcdedit.exe";
            bcdpsi.RedirectStandardOutput = true;
            bcdpsi.UseShellExecute = false;
            bcdpsi.CreateNoWindow = true;
            bcdpsi.Arguments = "/create /d \"" + Constants.bcdDescription + "\" /application BOOTSECTOR";
            bcdedit.StartInfo = bcdpsi;
            bcdedit.Start();
            StreamReader sr = bcdedit.StandardOutput;
            // Only the first output line is read; the identifier is taken from it below.
            returnValue = sr.ReadLine();
            bcdedit.WaitForExit();

            if (bcdedit.ExitCode != Constants.BCD_SUCCESS)
            {
                bcdedit.Close();
                return Constants.FAILURE;
            }

            bcdedit.Close();

            int left = returnValue.IndexOf('{');
            int right = returnValue.IndexOf('}');

            // The substring keeps both braces: if '{' is at index 10 and '}' at 14, the length is
            // 14 - 10 + 1 = 5.
            guid = returnValue.Substring(left, right - left + 1);

            bcdedit = new Process();

            bcdpsi.Arguments = "/enum {bootmgr}";
            bcdedit.StartInfo = bcdpsi;
            bcdedit.Start();
            sr = bcdedit.StandardOutput;

            // Reads until a line starts with "timeout" or output ends; a null result means no such
            // line was found.
            do
            {
                returnValue = sr.ReadLine();
            }
            while (returnValue != null && !returnValue.StartsWith("timeout"));

            bcdedit.WaitForExit();

            // Fails if bcdedit failed or no timeout line was seen, before any registry change is
            // made.
            if (bcdedit.ExitCode != Constants.BCD_SUCCESS || returnValue == null)
            {
                bcdedit.Close();
                return Constants.FAILURE;
            }

            bcdedit.Close();

            // actually parse here to make sure we do not miss anything
            String[] returnValues = returnValue.Split(' ');
            // Splitting on single spaces leaves empty entries: "timeout    30" gives "timeout",
            // three empty strings, then "30", so the loop below stops at "30".
            int x = 1; // skip over first entry which is "timeout" at the beginning.

            // Find the start of the timeout value
            while(returnValues[x].Length == 0)
            {
                x++;
            }

            // store the value we found away for later.
            timeout = Convert.ToInt16(returnValues[x].Trim());

            // Store information in the registry so we can finish this process when booting back into Windows
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(Constants.NornetraBaseKey, true);

                // When the base key is created here it is marked "TRUE", and DoCleanUp deletes the
                // parent key only when that marker is present, so a key that already existed is
                // kept.
                if (key == null)
                {
                    key = Registry.LocalMachine.CreateSubKey(Constants.NornetraBaseKey);
                    key.SetValue(Constants.NornetraBaseKeyCreatedBy, "TRUE");
                }

                RegistryKey subKey = key.CreateSubKey(Constants.realSSDKey);
                subKey.SetValue("GUID", guid);
                // Stored as an int so DoCleanUp can read it back with an (int) cast.
                subKey.SetValue("Timeout", timeout);
                subKey.Close();
                key.Close();

                key = Registry.LocalMachine.OpenSubKey(Constants.RunOnceBaseKey, true);
                // Runs this executable with /cleanup at the next logon, so the changes are undone
                // after the boot.
                key.SetValue(Constants.RunOnceValue, executablePath + " /cleanup");
                key.Close();
            }
            catch (Exception)
            {
                // A registry failure returns here, after the boot entry has already been created.
                return Constants.FAILURE;
            }

            // Point the device to our C:\ drive
            bcdpsi.Arguments = "/set " + guid + " device partition=C:";
            bcdedit = new Process();
            bcdedit.StartInfo = bcdpsi;
            bcdedit.Start();
            bcdedit.WaitForExit();

            if (bcdedit.ExitCode != Constants.BCD_SUCCESS)
            {
                bcdedit.Close();
                return Constants.FAILURE;
            }

            bcdedit.Close();

            // Point it to grldr.mbr file we created on the C:\ drive
            bcdpsi.Arguments = "/set " + guid + " path \\grldr.mbr";
            bcdedit = new Process();
            bcdedit.StartInfo = bcdpsi;
            bcdedit.Start();
            bcdedit.WaitForExit();

            if (bcdedit.ExitCode != Constants.BCD_SUCCESS)
            {
                bcdedit.Close();
                return Constants.FAILURE;
            }

            bcdedit.Close();

            // Set the default timeout to 3 seconds.
            bcdpsi.Arguments = "/timeout 3";
            bcdedit = new Process();
            bcdedit.StartInfo = bcdpsi;
            bcdedit.Start();
            bcdedit.WaitForExit();

            if (bcdedit.ExitCode != Constants.BCD_SUCCESS)
            {
                bcdedit.Close();
                return Constants.FAILURE;
            }

            bcdedit.Close();

            // Move the boot order so our boot menu item is first.
            bcdpsi.Arguments = "/bootsequence " + guid;
            bcdedit = new Process();
            bcdedit.StartInfo = bcdpsi;
            bcdedit.Start();
            bcdedit.WaitForExit();

            if (bcdedit.ExitCode != Constants.BCD_SUCCESS)
            {
                bcdedit.Close();
                return Constants.FAILURE;
            }

            bcdedit.Close();
            return Constants.SUCCESS;

        }

        // Reboot the computer.
        public static void DoReboot()
        {
            ProcessStartInfo start = new ProcessStartInfo();

            start.FileName = "shutdown";
            // /r restarts, /f force-closes running applications, and /t 0 removes the delay.
            start.Arguments = "/r /f /t 0";
            start.CreateNoWindow = true;
            start.UseShellExecute = false;
            Process restart = new Process();
            restart.StartInfo = start;
            restart.Start();
            // Exits right after starting shutdown without waiting for it, with SUCCESS as the exit
            // code.
            Environment.Exit(Constants.SUCCESS);
        }
    }
}
