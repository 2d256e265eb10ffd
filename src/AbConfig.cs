namespace BackOfficeSDK
{
	/// <summary>
	/// One A/B group as served: its id, group and overriding values.
	/// </summary>
	public class AbConfig
	{
		public readonly AbData data;

		internal AbConfig(AbData data)
		{
			this.data = data;
		}

		public int GetGroupId()
		{
			return data.groupId;
		}

		/// <summary>
		/// A missing key or a value of the wrong type gives false and default(T).
		/// </summary>
		public bool TryParseData<T>(string key, out T result)
		{
			if (data.values != null && data.values.ContainsKey(key))
			{
				try
				{
					var token = data.values[key];
					result = token.ToObject<T>();
					return true;
				}
				catch
				{
				}
			}
			result = default(T);
			return false;
		}
	}
}
