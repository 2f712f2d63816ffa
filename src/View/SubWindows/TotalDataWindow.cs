namespace SyveDex.View.SubWindows
{
    /// <summary>
    /// Holder of the total-data sub-window's nested types; StyleWindow imports it with using static.
    /// </summary>
    public static class TotalDataWindow
    {
    }
}
