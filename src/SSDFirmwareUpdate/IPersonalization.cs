/*
 * Interface whose five methods each return a display string: titles, text and banner.
 */
namespace SSDFirmwareUpdate
{
	public interface IPersonalization
	{
		string GetMainTitle();
		string GetMainText();
		string GetSLATitle();
		string GetBanner();
		string GetTCGLockedText();
	}
}
