// Stand-in for the Java classes net.sourceforge.zbar.Symbol, SymbolSet and SymbolIterator of the ZBar
// library: what a scan found, read by the binding (ZBar) through the stand-in's JNI.
using System.Collections.Generic;
using Android.Runtime;

namespace Net.Sourceforge.Zbar
{
    public class Symbol
    {
        // ZBar's symbology numbers, as Java's Symbol constants and the binding's SymbolType have them.
        public const int None = 0;
        public const int Ean8 = 8;
        public const int Upce = 9;
        public const int Isbn10 = 10;
        public const int Upca = 12;
        public const int Ean13 = 13;
        public const int Isbn13 = 14;
        public const int I25 = 25;
        public const int Databar = 34;
        public const int Code39 = 39;
        public const int Qrcode = 64;
        public const int Code128 = 128;

        readonly int type;
        readonly string data;

        internal Symbol(int type, string data)
        {
            this.type = type;
            this.data = data;
        }

        [Register("getType", "()I", "")]
        public int GetSymbolType()
        {
            return type;
        }

        [Register("getData", "()Ljava/lang/String;", "")]
        public string GetData()
        {
            return data;
        }
    }

    public class SymbolSet
    {
        readonly List<Symbol> symbols = new List<Symbol>();

        internal int Count => symbols.Count;

        internal void Add(Symbol symbol)
        {
            symbols.Add(symbol);
        }

        [Register("iterator", "()Lnet/sourceforge/zbar/SymbolIterator;", "")]
        public SymbolIterator Iterator()
        {
            return new SymbolIterator(symbols);
        }
    }

    public class SymbolIterator
    {
        readonly List<Symbol> symbols;
        int next;

        internal SymbolIterator(List<Symbol> symbols)
        {
            this.symbols = symbols;
        }

        [Register("hasNext", "()Z", "")]
        public bool HasNext()
        {
            return next < symbols.Count;
        }

        [Register("next", "()Lnet/sourceforge/zbar/Symbol;", "")]
        public Symbol Next()
        {
            // Past the end this throws ArgumentOutOfRangeException, where ZBar's SymbolIterator
            // throws NoSuchElementException.
            return symbols[next++];
        }
    }
}
