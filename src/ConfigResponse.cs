namespace BackOfficeSDK
{
	/// <summary>
	/// newAbConfig is the group waiting for ApplyAb, or null when none is pending.
	/// </summary>
	public class ConfigResponse
	{
		public bool success;
		public AbConfig newAbConfig;
		public ConfigResponseFlags flags;
	}
}
