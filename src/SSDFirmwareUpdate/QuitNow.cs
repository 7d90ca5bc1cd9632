/*
 * Declares an event-handler delegate with the standard sender and EventArgs signature.
 */
using System;

namespace SSDFirmwareUpdate
{
	public delegate void QuitNowHandler(object sender, System.EventArgs e);
}
