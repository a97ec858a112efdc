/*
 * Contract for storing and reading back a user name and key pair.
 */
namespace IxtaLia.Helpers.Security
{
	public interface IKeyStoreService
	{
		void SaveCredentials (string userName, string key);

		string GetKey ();

		string GetUserName ();

		bool LoginExists ();
	}
}
