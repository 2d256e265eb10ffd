namespace BackOfficeSDK
{
	/// <summary>
	/// Int constants rather than an enum, so they compare directly with ErrorData.code.
	/// </summary>
	internal static class ErrorCode
	{
		public const int TokenExpired = DorberoIdConstants.ERROR_INVALID_OR_EXPIRED_TOKEN;
	}
}
