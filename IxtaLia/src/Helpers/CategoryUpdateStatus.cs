/*
 * Three ordered stages, from updateStarted at zero to CatsUpdated at two.
 */
namespace IxtaLia.Helpers
{
	public enum CategoryUpdateStatus
	{
		updateStarted = 0,
		SuperCatSubCatUpdated = 1,
		CatsUpdated = 2
	}
}
