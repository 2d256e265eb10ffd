namespace BackOfficeSDK
{
    public interface ILogger
    {
        void LogDebug(string message);
        void LogError(string message);
    }
}
