namespace BackOfficeSDK
{
	/// <summary>
	/// A failed request has isError set; internalClientError is filled only when the server
	/// answered with its own error body, otherwise the failure is a network one.
	/// </summary>
	internal class ServerResponse<T>
	{
		public bool isError;
		public T data;
		public ErrorData internalClientError;
	}
}
