// Stand-in for java.security.SignatureException: a signature (or MAC) could not be made.
namespace Java.Security
{
    public class SignatureException : Java.Lang.Exception
    {
        public SignatureException(string message) : base(message)
        {
        }
    }
}
