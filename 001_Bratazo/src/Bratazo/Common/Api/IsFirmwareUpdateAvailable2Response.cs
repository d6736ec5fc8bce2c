/*
 * Response with two firmware entries, one compatible and one non-compatible, either of which may
 * be null.
 */
using System;
using System.Collections.Generic;

namespace Bratazo.Common.Api
{
    public class IsFirmwareUpdateAvailable2Response
    {
		public Firmware CompatibleFirmware { get; set; }
		public Firmware NonCompatibleFirmware { get; set; }
    }

	public class Firmware
	{
		public String Version { get; set; }
		/// <summary>
		/// Starts as an empty list rather than null, so it can be enumerated unless it is set to
		/// null.
		/// </summary>
		public List<ReleaseNote> ReleaseNotes { get; set; } = new List<ReleaseNote>();
	}

	public class ReleaseNote
    {
	    public String Version { get; set; }
	    public String Category { get; set; }
	    public int CategoryId { get; set; }
	    public String Description { get; set; }
    }
}
