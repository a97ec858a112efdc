/*
 * Delegate type for handlers receiving a sender and ScanCompleteEventArgs.
 */
namespace IxtaLia.Activities.Zbar
{
	public delegate void ScanCompleteHandler (object sender, ScanCompleteEventArgs e);
}
