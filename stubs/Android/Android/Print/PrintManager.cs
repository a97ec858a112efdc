// Stand-in for android.print.PrintManager: the phone's print service, as the app asks for it (it
// prints nothing on the stand-in: no caller prints).
namespace Android.Print
{
    public sealed class PrintManager : Java.Lang.Object
    {
        internal static readonly PrintManager Instance = new PrintManager();

        PrintManager()
        {
        }
    }
}
