/*
 * Runs the built executable under mono from start to finish and inspects what it leaves behind.
 * Each test instance gets a new root folder holding a fake system drive (the working directory),
 * the WMI drive list, a Mono registry and a bcdedit store file, and Dispose deletes all of it. Run
 * puts stubs/bin first on PATH, so the commands the program starts are looked up there first. The
 * tests check that /silent places the four boot files, the registry values and the one-time boot
 * entry, that up-to-date drives leave everything untouched, and that /cleanup reverses the
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace SSDFirmwareUpdate.Tests
{
    /// <summary>
    /// Starts the built program as a user would, in a scratch folder that stands for the system
    /// drive, with the stand-ins of stubs/ and a registry and boot store of its own.
    /// </summary>
    public class JobTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SSDFirmwareUpdate.exe");
        private readonly string[] files = { "\\grldr.mbr", "\\grldr", "\\menu.lst", "\\realssd.iso" };

        private string Drive => Path.Combine(root, "drive");

        private string Store => Path.Combine(root, "bcd");

        public JobTests()
        {
            Directory.CreateDirectory(Drive);
            // Every test starts with one matched drive on revision OLD1, which needs the update; a
            // test can call WriteDrive again before Run to change this.
            WriteDrive("OLD1");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private void WriteDrive(string firmware)
        {
            File.WriteAllText(Path.Combine(root, "Win32_DiskDrive.txt"), "Model=TESTDAT0000AM\nFirmwareRevision=" + firmware + "\n");
        }

        private string Run(string argument, int expectedExitCode)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + argument);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.WorkingDirectory = Drive;
            string stubs = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one parent folder at a time from the test output folder until it finds a
            // folder that contains stubs/bin; TrimEnd('/') drops a trailing slash so
            // GetDirectoryName returns the parent and not the same folder.
            while (!Directory.Exists(Path.Combine(stubs, "stubs", "bin")))
            {
                stubs = Path.GetDirectoryName(stubs.TrimEnd('/'));
            }
            // ':' is the Unix PATH separator, so this relies on mono running on a Unix-like
            // system.
            start.EnvironmentVariables["PATH"] = Path.Combine(stubs, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH");
            // Moving Mono's registry under root lets Folder and Values read what the program wrote
            // and keeps the runs apart.
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(root, "registry");
            start.EnvironmentVariables["WMI_DATA"] = root;
            start.EnvironmentVariables["BCDEDIT_STORE"] = Store;
            using (Process program = Process.Start(start))
            {
                string output = program.StandardOutput.ReadToEnd();
                program.WaitForExit();
                // The program's output serves as the failure message, so a wrong exit code shows
                // what the program printed.
                Assert.True(expectedExitCode == program.ExitCode, output);
                return output;
            }
        }

        // Mono's registry keeps each key as a folder, its values in values.xml.
        private string Folder(string key)
        {
            // Lower-cases the key and turns backslashes into slashes; for example
            // SOFTWARE\Nornetra becomes registry/LocalMachine/software/nornetra under root.
            return Path.Combine(root, "registry", "LocalMachine", key.ToLowerInvariant().Replace('\\', '/'));
        }

        private Dictionary<string, string> Values(string key)
        {
            string file = Path.Combine(Folder(key), "values.xml");
            // Null means the key has no values.xml, which the tests read as never written;
            // otherwise each value element's name attribute maps to its text.
            return !File.Exists(file) ? null : XElement.Load(file).Elements("value").ToDictionary(v => (string)v.Attribute("name"), v => v.Value);
        }

        [Fact]
        public void SilentPreparesTheUpdateAndRestarts()
        {
            string output = Run("/silent", Constants.SUCCESS);

            // The restart is checked only through standard output, where its command line must
            // appear.
            Assert.Contains("shutdown /r /f /t 0", output);
            Assert.Equal(Properties.Resources.grldr_mbr, File.ReadAllBytes(Path.Combine(Drive, files[0])));
            Assert.Equal(Properties.Resources.grldr, File.ReadAllBytes(Path.Combine(Drive, files[1])));
            Assert.Equal(Properties.Resources.menu_lst, File.ReadAllText(Path.Combine(Drive, files[2])));
            Assert.Equal(Properties.Resources.iso, File.ReadAllBytes(Path.Combine(Drive, files[3])));
            Dictionary<string, string> saved = Values(Constants.NornetraBaseKey + "\\" + Constants.realSSDKey);
            // The saved GUID names the boot entry, so the store assertions below look for lines
            // that start with it.
            string guid = saved["GUID"];
            // 30 is the timeout that cleanup later writes back to {bootmgr}; until then the store
            // holds 3.
            Assert.Equal("30", saved["Timeout"]);
            // RunOnce starts the same executable with /cleanup at the next logon.
            Assert.Equal(exe + " /cleanup", Values(Constants.RunOnceBaseKey)[Constants.RunOnceValue]);
            string store = File.ReadAllText(Store);
            Assert.Contains(guid + " description " + Constants.bcdDescription + "\n", store);
            Assert.Contains(guid + " device partition=C:\n", store);
            Assert.Contains(guid + " path ", store);
            Assert.Contains("{bootmgr} timeout 3\n", store);
            Assert.Contains("{bootmgr} bootsequence " + guid + "\n", store);
        }

        [Fact]
        public void SilentChangesNothingWhenTheDrivesAreUpToDate()
        {
            WriteDrive(Properties.Settings.Default.Firmware);

            string output = Run("/silent", Constants.SUCCESS);

            Assert.DoesNotContain("shutdown", output);
            Assert.Empty(Directory.GetFiles(Drive));
            Assert.Null(Values(Constants.NornetraBaseKey));
            // The store may be absent or may lack any braced identifier; either way no boot entry
            // or {bootmgr} setting was written.
            Assert.False(File.Exists(Store) && File.ReadAllText(Store).Contains("{"));
        }

        // The base key is removed only when the update created it.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CleanUpUndoesTheUpdate(bool baseKeyExisted)
        {
            // When true, the test creates the Nornetra key beforehand with an unrelated value, so
            // cleanup must keep it; when false, the update creates the key, so cleanup must delete
            // it.
            string baseKey = Folder(Constants.NornetraBaseKey);
            if (baseKeyExisted)
            {
                Directory.CreateDirectory(baseKey);
                File.WriteAllText(Path.Combine(baseKey, "values.xml"), "<values><value name=\"Other\" type=\"string\">kept</value></values>");
            }
            Run("/silent", Constants.SUCCESS);

            Run("/cleanup", Constants.SUCCESS);

            foreach (string file in files)
            {
                Assert.False(File.Exists(Path.Combine(Drive, file)), file);
            }
            Assert.False(Directory.Exists(Folder(Constants.NornetraBaseKey + "\\" + Constants.realSSDKey)));
            Assert.Equal(baseKeyExisted, Directory.Exists(baseKey));
            // The cleanup does not wait for its two runs of bcdedit.
            for (int i = 0; i < 100 && File.ReadAllText(Store) != "{bootmgr} timeout 30\n"; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal("{bootmgr} timeout 30\n", File.ReadAllText(Store));
        }
    }
}
