/*
 * A node of the profiling tree holds a name, accumulated clock ticks and a child list that stays
 * null until the first child is added. AllChildren counts every descendant recursively, so two
 * children where one has three of its own gives 5.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace EvbeVo.v2.Client.BusinessLogic.Profiling
{
    [DebuggerDisplay("{Name} in {Ticks}")]
    public class PerfMeasurement
    {
        public string Name { get; set; }
        public long Ticks { get; set; }
        public List<PerfMeasurement> Children;

        public int AllChildren
        {
            get
            {
                if (Children==null || Children.Count==0) {
                    return 0;
                }
                int count = 0;
                foreach (var kid in Children) {
                    count += 1 + kid.AllChildren;
                }
                return count;
            }
        }
    }
}
