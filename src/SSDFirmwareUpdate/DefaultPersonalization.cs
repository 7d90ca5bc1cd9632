/*
 * Supplies fixed English texts through IPersonalization: a window title, an explanatory paragraph,
 * a license question, a banner and a note about drives locked by TCG security. Each method returns
 * a constant string, so every call gives the same text, and MainForm reads each of them once when
 * it is built.
 */
namespace SSDFirmwareUpdate
{
    /// <summary>
    /// The program's own branding.
    /// </summary>
    class DefaultPersonalization : IPersonalization
    {
        public string GetMainTitle()
        {
            return "SSD Firmware Update";
        }

        public string GetMainText()
        {
            // The paragraph is joined from three literals; each literal but the last ends in a
            // space so the sentences stay apart.
            return "This program updates the firmware of the solid state drives of the models that it knows. "
                + "The matched drives get the firmware from a boot image: the computer restarts into that image, which updates them. "
                + "After the restart back into Windows, the program removes the files and boot settings that it placed.";
        }

        public string GetSLATitle()
        {
            return "Do you accept the license agreement and start the update?";
        }

        public string GetBanner()
        {
            return "Firmware update for solid state drives";
        }

        public string GetTCGLockedText()
        {
            return "Note: a drive locked by TCG security (a drive password) must be unlocked before the update.";
        }
    }
}
