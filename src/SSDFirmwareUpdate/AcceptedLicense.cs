/*
 * Declares an event-handler delegate taking a sender object and System.EventArgs.
 */
using System;

namespace SSDFirmwareUpdate
{
	public delegate void AcceptedLicenseHandler(object sender, System.EventArgs e);
}
