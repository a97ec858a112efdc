/*
 * Distinguishes updating only the border from updating both image and border.
 */
namespace IxtaLia.Activities.Checkout
{
	internal enum EnumPaymentMethodBackgroundState
	{
		UpdateBorder = 0,
		UpdateImageAndBorder = 1
	}
}
