using System;

namespace ZBar
{
	// The scanner's settings, as net.sourceforge.zbar.Config's int constants number them.
	public enum Config {
		// Switches a symbology on with 1 and off with 0.
		Enable = 0
	}
}
