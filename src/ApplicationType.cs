namespace BackOfficeSDK
{
    /// <summary>
    /// The values index ApplicationView's skins, so their order is the skin order.
    /// </summary>
    internal enum ApplicationType
    {
        Current,
        Installed,
        NotInstalled
    }
}
