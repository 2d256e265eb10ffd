/*
 * Immutable account record whose private constructor is reached only through three factories. A
 * cached account keeps the caller's registration flag; a registered account is registered and not
 * cached; a guest account is neither.
 */
namespace BackOfficeSDK
{
	public class Account
	{
		public readonly long id;
		public readonly string token;
		public readonly bool isRegistered;
		public readonly bool isCached;

		private Account(long id, string token, bool isRegistered, bool isCached)
		{
			this.id = id;
			this.token = token;
			this.isRegistered = isRegistered;
			this.isCached = isCached;
		}

		public static Account CreateCachedAccount(long id, string token, bool isRegistered)
		{
			return new Account(id, token, isRegistered, true);
		}

		public static Account CreateRegisteredAccount(long id, string token)
		{
			return new Account(id, token, true, false);
		}

		public static Account CreateGuestAccount(long id, string token)
		{
			return new Account(id, token, false, false);
		}
	}
}
