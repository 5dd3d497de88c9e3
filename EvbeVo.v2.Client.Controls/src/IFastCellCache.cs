namespace EvbeVo.v2.Client.Controls.FastCell
{
    /// <summary>
    /// The platform's cache of recycled list cells; flushed when a list's items are replaced.
    /// </summary>
    public interface IFastCellCache
    {
        void FlushAllCaches();
    }
}
