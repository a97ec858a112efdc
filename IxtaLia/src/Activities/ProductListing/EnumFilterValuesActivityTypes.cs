/*
 * Three activity types numbered from 1, so the default zero names none.
 */
namespace IxtaLia.Activities.ProductListing
{
	public enum EnumFilterValuesActivityTypes
	{
		StoreActivity = 1,
		CategoryActivity = 2,
		AttributeValueActivity = 3
	}
}
