/*
 * Pairs one support row's title TextView with its divider View.
 */
using Android.Views;
using Android.Widget;

namespace IxtaLia.Activities
{
    public class SupportUIElements
    {
        public TextView titleGeneral;

        public View horizontalDividerViewGeneral;
    }
}
