// Stand-in for the Android head's fast-cell cache (IFastCellCache): the Android list renderers keep
// recycled native cells, which a list flushes when it closes. The text screen draws every row afresh
// at each print and recycles none, so there is nothing held to flush.
using EvbeVo.v2.Client.Controls.FastCell;

namespace AndroidHost.Dependencies
{
    public class HostFastCellCache : IFastCellCache
    {
        public void FlushAllCaches()
        {
        }
    }
}
