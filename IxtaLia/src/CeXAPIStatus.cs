/*
 * Four status values, with JalteNor_None as zero and the default.
 */
namespace IxtaLia {
	public enum CeXAPIStatus
	{
		JalteNor_None = 0,
		JalteNor_Login = 1,
		Jaltenor_Member_Details = 2,
		JalteNor_Reset_Password = 3
	}
}
