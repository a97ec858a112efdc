/*
 * Wallet types are 5 and 10, so their default zero names neither.
 */
namespace IxtaLia
{
	public enum EnumWalletPaymentTypes
	{
		Paypal = 5,
		Bitcoin = 10
	}

	public enum ThirdPartyPaymentStatus
	{
		Inactive = 0,
		Completed = 1,
		Pending = 2,
		Cancelled = 3,
		Refused = 4,
		Error = 5
	}
}
