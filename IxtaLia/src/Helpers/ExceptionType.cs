/*
 * Four exception kinds numbered 0 to 3, with TimeoutException as default.
 */
namespace IxtaLia.Helpers
{
	public enum ExceptionType
	{
		TimeoutException = 0,
		WebException = 1,
		ApplicationException = 2,
		GeneralException = 3
	}
}
