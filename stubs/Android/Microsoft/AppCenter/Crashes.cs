// Stand-in for Microsoft App Center's crash reporting (Microsoft.AppCenter.Crashes): an error the
// app reports is recorded on the stand-in phone (Phone.Reports), nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidStandIn;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            string text = "error " + exception.GetType().FullName + ": " + exception.Message;
            if (properties != null && properties.Count > 0)
            {
                text += " " + string.Join(" ", properties.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value));
            }
            Device.Report(text);
        }
    }
}
