using System.Collections.Generic;

namespace BackOfficeSDK
{
	/// <summary>
	/// Extra keys sent with a fetch. The fetch adds its own keys to this map, so use a new instance
	/// for each fetch.
	/// </summary>
	public class ConfigFilters
	{
		public Dictionary<string, object> map = new Dictionary<string, object>();
	}
}
