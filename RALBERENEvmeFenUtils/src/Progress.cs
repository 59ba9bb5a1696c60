namespace RALBEREN.EvmeFen.Utils
{
    /// <summary>
    /// Progress notification in percent.
    /// </summary>
    public delegate void Progress(int percent);
}
