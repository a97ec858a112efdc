using System;

namespace IxtaLia.Activities.Zbar
{
    /// <summary>
    /// The text of the barcode a scan read.
    /// </summary>
    public class ScanCompleteEventArgs : EventArgs
    {
        public string ScanResult { get; }

        public ScanCompleteEventArgs(string scanResult)
        {
            ScanResult = scanResult;
        }
    }
}
