/*
 * Three basket kinds, where Both at two sits beside Lanrania and WeSell.
 */
namespace IxtaLia.Helpers.Models
{
	public enum EnumBasketType
	{
		Lanrania = 0,
		WeSell = 1,
		Both = 2
	}
}
