using System.Collections.Generic;

namespace BackOfficeSDK
{
	/// <summary>
	/// Extra keys sent with a fetch. The fetch adds its own keys to a copy of this map.
	/// </summary>
	public class ConfigFilters
	{
		public Dictionary<string, object> map = new Dictionary<string, object>();
	}
}
