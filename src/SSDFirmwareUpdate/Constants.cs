using System;

namespace SSDFirmwareUpdate
{
    class Constants
    {
        // The program's exit codes; SUCCESS is also the exit code of DoReboot.
        public const int SUCCESS = 0;
        public const int FAILURE = 1;
        public const int NO_DRIVES_FOUND = 2;
        public const int AT_LEAST_ONE_REQUIRES_UPDATE = 3;

        // bcdedit's exit code on success.
        public const int BCD_SUCCESS = 0;

        // Registry keys and values under HKEY_LOCAL_MACHINE.
        public const String subKeyBase = "SOFTWARE";
        public const String subKeyNornetra = "Nornetra";
        public const String NornetraBaseKey = subKeyBase + "\\" + subKeyNornetra;
        public const String realSSDKey = "FirmwareUpdate";
        public const String NornetraBaseKeyCreatedBy = "CreatedBySetup";
        public const String RunOnceBaseKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnce";
        public const String RunOnceValue = "SSDFirmwareUpdateCleanUp";

        // The description of the one-time boot entry.
        public const String bcdDescription = "Firmware Update";
    }
}
