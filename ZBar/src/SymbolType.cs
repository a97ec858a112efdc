using System;

namespace ZBar
{
	// The symbologies, as net.sourceforge.zbar.Symbol's int constants number them. ImageScanner.SetConfig
	// passes them to Java as ints and Symbol.Type casts the Java int back without a check.
	public enum SymbolType {
		// Settings given for None apply to every symbology.
		None = 0,
		Ean8 = 8,
		Upce = 9,
		// The ISBNs are EAN-13 codes that start with 978 or 979. They are found as such only once enabled.
		Isbn10 = 10,
		Upca = 12,
		Ean13 = 13,
		Isbn13 = 14,
		I25 = 25,
		Databar = 34,
		Code39 = 39,
		Qrcode = 64,
		Code128 = 128
	}
}
