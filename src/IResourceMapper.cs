namespace BackOfficeSDK
{
    internal interface IResourceMapper
    {
        string GetResourcePath(string key);
    }
}
