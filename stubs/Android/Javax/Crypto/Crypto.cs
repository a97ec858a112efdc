// Stand-in for javax.crypto.Mac and javax.crypto.spec.SecretKeySpec: a message authentication code
// (HMAC-SHA256) made by .NET's crypto.
using System.Security.Cryptography;
using Javax.Crypto.Spec;

namespace Javax.Crypto
{
    public sealed class Mac : Java.Lang.Object
    {
        HMAC hmac;

        Mac()
        {
        }

        // The app's algorithm: HmacSHA256.
        public static Mac GetInstance(string algorithm)
        {
            // Other names throw a plain Java.Lang.Exception here; the JDK also offers further
            // HMACs and throws NoSuchAlgorithmException for unknown names.
            if (!string.Equals(algorithm, "HmacSHA256", System.StringComparison.OrdinalIgnoreCase))
            {
                throw new Java.Lang.Exception(algorithm + " Mac not available");
            }
            return new Mac();
        }

        public void Init(SecretKeySpec key)
        {
            hmac = new HMACSHA256(key.Encoded);
        }

        public byte[] DoFinal(byte[] input)
        {
            if (hmac == null)
            {
                throw new Java.Lang.RuntimeException("MAC not initialized");
            }
            return hmac.ComputeHash(input);
        }
    }
}

namespace Javax.Crypto.Spec
{
    public class SecretKeySpec : Java.Lang.Object
    {
        /// <summary>
        /// A null algorithm is accepted here; Java's class throws IllegalArgumentException for it.
        /// </summary>
        public SecretKeySpec(byte[] key, string algorithm)
        {
            if (key == null || key.Length == 0)
            {
                throw new Java.Lang.IllegalArgumentException("Empty key");
            }
            Encoded = (byte[])key.Clone();
        }

        internal byte[] Encoded { get; }
    }
}
