// Stand-in for android.net.http.SslError: what a WebViewClient hears of a page whose certificate
// failed. The stand-in's WebView fetches only pages of this machine, so none fails: no caller makes one.
namespace Android.Net.Http
{
    public class SslError : Java.Lang.Object
    {
        SslError()
        {
        }
    }
}
