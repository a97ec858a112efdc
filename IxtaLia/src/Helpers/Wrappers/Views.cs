/*
 * Holds a member's orders, with a flag for further pages and a tracking status. Separately, a
 * holder for the three views of one voucher row.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using RalriLin.EntitiesV1;

namespace IxtaLia.Helpers.Wrappers
{
    public class MemberOrderWrapper
    {
        /// <summary>
        /// LoadMoreRecords is a public field that starts true. More records are assumed to exist
        /// until something sets it to false.
        /// </summary>
        public bool LoadMoreRecords = true;
        public string TrackingStatus { get; set; }
         
        public List<MemberOrder> MemberOrders { get; set; }

        public MemberOrderWrapper()
        {
            // The list is created here, so MemberOrders is empty rather than null unless it is
            // replaced.
            MemberOrders = new List<MemberOrder>();
        }
    }

    /// <summary>
    /// Derives from Java.Lang.Object, which lets it be passed where Android APIs expect a Java
    /// object.
    /// </summary>
    public class AddedVouchersViewHolder : Java.Lang.Object
    {
        public ImageView DeleteVoucherImageView { get; set; }
        public TextView VoucherNo { get; set; }
        public TextView VoucherValue { get; set; }
    }
}
