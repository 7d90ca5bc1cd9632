using System;
using System.IO;
using Xunit;

namespace SSDFirmwareUpdate.Tests
{
    public class CheckTests
    {
        // Each drive is "Model/FirmwareRevision"; "current" stands for the configured firmware.
        [Theory]
        [InlineData(Constants.NO_DRIVES_FOUND, "Other Disk/OLD1")]
        [InlineData(Constants.SUCCESS, "TESTDAT0000AM/current", "Other Disk/OLD1")]
        [InlineData(Constants.FAILURE, "TESTDAT0000AM/OLD1", "TESTDAT1111AM/OLD1")]
        [InlineData(Constants.FAILURE, "TESTDAT0000AM/")]
        [InlineData(Constants.AT_LEAST_ONE_REQUIRES_UPDATE, "TESTDAT0000AM/current", "TESTDAT1111AM/OLD1")]
        public void CheckStatusTellsWhetherTheMatchedDrivesNeedTheUpdate(int expected, params string[] drives)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string list = "";
            foreach (string drive in drives)
            {
                // Replacing "current" with the configured revision keeps the cases valid whatever
                // Firmware is set to; parts[0] is the model and parts[1] the revision.
                string[] parts = drive.Replace("current", Properties.Settings.Default.Firmware).Split('/');
                list += "\r\nDeviceID=\\\\.\\PHYSICALDRIVE0\r\nFirmwareRevision=" + parts[1] + "\r\nInterfaceType=IDE\r\nModel=" + parts[0] + "\r\n\r\n";
            }
            File.WriteAllText(Path.Combine(folder, "Win32_DiskDrive.txt"), list);
            Environment.SetEnvironmentVariable("WMI_DATA", folder);

            Assert.Equal(expected, Check.CheckStatus());

            Directory.Delete(folder, true);
        }
    }
}
