/*
 * Queries WMI for every disk drive, prints its model, firmware, device id and interface, and keeps
 * the drives whose model matches a fixed set of substrings and patterns. It then counts how many
 * kept drives report exactly the configured firmware revision and turns the two counts into a
 * status code. IsAdmin separately reports whether the current Windows identity is in the built-in
 * Administrators role.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Security.Principal;
using System.Text.RegularExpressions;

namespace SSDFirmwareUpdate
{
    /// <summary>
    /// Holds the four WMI properties copied per disk; any of them may be null.
    /// </summary>
    class DriveInfo
    {
        public String deviceId, interfaceType, firmwareRevision, model;
    }

    class Check
    {
        public static int CheckStatus()
        {
            // Only these four columns are fetched; the searcher is disposed after both loops
            // finish.
            ManagementObjectSearcher objQuery = new ManagementObjectSearcher("SELECT deviceID,model,firmwareRevision,interfaceType FROM Win32_DiskDrive");
            List<DriveInfo> drives = new List<DriveInfo>();

            System.Console.WriteLine("Default Firmware: " + Properties.Settings.Default.Firmware + "\n");

            foreach (ManagementObject o in objQuery.Get())
            {
                DriveInfo i = new DriveInfo();
                // Casting a missing WMI property to String yields null rather than throwing.
                i.deviceId = (String)o["DeviceID"];
                i.interfaceType = (String)o["InterfaceType"];
                i.firmwareRevision = (String)o["FirmwareRevision"];
                i.model = (String)o["Model"];

                System.Console.WriteLine("Model=" + i.model);
                System.Console.WriteLine("FirmwareRevision=" + i.firmwareRevision);
                System.Console.WriteLine("DeviceId=" + i.deviceId);
                System.Console.WriteLine("InterfaceType=" + i.interfaceType);

                // A disk without a model matches no pattern.
                if (i.model == null)
                {
                    System.Console.WriteLine("\n");
                    continue;
                }

                Match m = Regex.Match(i.model, @"^CT.{3}M500SSD[1|2]$");
                Match m2 = Regex.Match(i.model, @"^.*-CT.{3}M4.*$");
                Match m3 = Regex.Match(i.model, @"^.*DAT.{4}AM.*$");
                Match m4 = Regex.Match(i.model, @"^.*TFD.{7}A[M|V].*$");
                // A drive is kept if any one test passes, so a model containing "M500" anywhere is
                // kept even when the anchored pattern m fails.
                if (i.model.IndexOf("C400") >= 0 || i.model.IndexOf("M500") >= 0 || m.Success || m2.Success || m3.Success || m4.Success)
                {
                    System.Console.WriteLine("Found Model Match: " + i.model + "\n");
                    drives.Add(i);
                }
                else
                {
                    System.Console.WriteLine("\n");
                }
            }

            // Taken before the second loop; the list is cleared afterward, so the counts are the
            // only record kept.
            int deviceCount = drives.Count;

            int deviceUpdated = 0;
            foreach (DriveInfo i in drives)
            {
                // Exact, case-sensitive comparison with the configured firmware string; a matched
                // drive without a revision counts as not updated.
                if (Properties.Settings.Default.Firmware.Equals(i.firmwareRevision))
                {
                    deviceUpdated++;
                }
            }


            objQuery.Dispose();
            drives.Clear();

            // The zero check must come first: with no drives, deviceUpdated and deviceCount are
            // both 0 and the next test would return SUCCESS.
            if (deviceCount == 0)
            {
                return Constants.NO_DRIVES_FOUND;
            }

            if (deviceUpdated == deviceCount)
            {
                return Constants.SUCCESS;
            }

            // With 3 matched drives, 3 updated gives SUCCESS, 0 updated gives FAILURE, and 1 or 2
            // falls through to AT_LEAST_ONE_REQUIRES_UPDATE.
            if (deviceUpdated == 0)
            {
                return Constants.FAILURE;
            }

            return Constants.AT_LEAST_ONE_REQUIRES_UPDATE;

        }

        public static bool IsAdmin()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
