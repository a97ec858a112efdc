/*
 * Thirteen support categories numbered 0 to 12 with no gaps.
 */
namespace IxtaLia.Activities
{
	public enum EnumSupportSpinnerCategory
	{
		/// <summary>
		/// Zero is also the value any unset field of this enum holds.
		/// </summary>
		Seleccione = 0,
		PedidoOnlineConsulta = 1,
		ConsultaDePreciosYStock = 2,
		PedidoDeTiendaConsulta = 3,
		OpinionesRuegos = 4,
		ConsultaSobrePrensaPublicidad = 5,
		CancelaciónDelPedidoCambioDeDirección = 6,
		Consultassobretuspedidosenlinea = 7,
		Solicitapreciooconsultasobreexistencias = 8,
		Preguntassobrecomprasentienda = 9,
		Retroalimentación = 10,
		PeriodicoPublicaciones = 11,
		CancelarordenCambiodedirección = 12
	}
}
