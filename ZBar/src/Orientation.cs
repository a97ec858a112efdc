using System;

namespace ZBar
{
	// Which way up a symbol was found, as net.sourceforge.zbar.Symbol's getOrientation gives it. Symbol's
	// Orientation casts the Java int to this type without a check; no code reads a named value of it.
	public enum Orientation {
	}
}
