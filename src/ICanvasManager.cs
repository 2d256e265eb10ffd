namespace BackOfficeSDK
{
    internal interface ICanvasManager
    {
        IWindowManager GetCurrentWindowManager();
    }
}
