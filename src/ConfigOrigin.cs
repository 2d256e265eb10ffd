namespace BackOfficeSDK
{
	/// <summary>
	/// The example prints this next to the sync value as where the runtime config came from.
	/// </summary>
	public enum ConfigOrigin
	{
		Default,
		Cached,
		Remote
	}
}
