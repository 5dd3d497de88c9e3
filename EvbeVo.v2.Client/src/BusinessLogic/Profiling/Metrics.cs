/*
 * Builds a tree of timing measurements and logs it. Push attaches a new node under the innermost
 * open node, or as a new root when none is open, and Pull closes the innermost one. When the last
 * open node closes, the finished root is corrected for nested timing overhead and written to the
 * device trace log. Push and Pull calls must pair up like brackets, since an extra Pull pops an
 * empty Stack and throws.
 */
using System.Collections.Generic;
using System.Text;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using Caliburn.Micro;

namespace EvbeVo.v2.Client.BusinessLogic.Profiling
{
    public static class Metrics
    {
        public static List<PerfMeasurement> RootData { get; private set; }

        static readonly IDevice device;
        /// <summary>
        /// The cost of two clock reads, charged once for every descendant when parents are offset.
        /// </summary>
        static readonly long twoAvg;

        static Metrics()
        {
            RootData = new List<PerfMeasurement>(100000);
            stack = new Stack<PerfMeasurement>();
            device = IoC.Get<IDevice>();
            twoAvg = device.AvgNanoTime * 2;
        }

        /// <summary>
        /// Holds the open measurements with the innermost on top; it is empty between root
        /// measurements.
        /// </summary>
        static Stack<PerfMeasurement> stack;

        public static PerfMeasurement Push(string name)
        {
            PerfMeasurement m;
            if (stack.Count == 0)
            {
                m = new PerfMeasurement() { Name = name };
                RootData.Add(m);
            }
            else
            {
                var parent = stack.Peek();
                m = new PerfMeasurement() { Name = name };
                parent.Children ??= new List<PerfMeasurement>();
                parent.Children.Add(m);
            }
            stack.Push(m);
            return m;
        }

        public static void Pull()
        {
            stack.Pop();
            if (stack.Count == 0)
            {
                // 2 measurements are encaptured in each
                var m = RootData[RootData.Count - 1];
                OffsetParents(m);
                Print(m);
            }
        }

        // decrease total times by their embedded measure offset
        private static void OffsetParents(PerfMeasurement m)
        {
            // Example: a root with two children, one of which has a child of its own, has
            // AllChildren 3, so 3 × twoAvg is removed; each child is then corrected for its own
            // descendants.
            m.Ticks -= m.AllChildren * twoAvg;
            if (m.Children != null)
                foreach (var c in m.Children)
                {
                    OffsetParents(c);
                }
        }

        public static void Print(PerfMeasurement metric)
        {
            var sb = new StringBuilder();
            Print(metric, sb, 0);
            device.LogTrace("metrics", sb.ToString());
        }

        public static void Print(PerfMeasurement metric, StringBuilder sb, int depth)
        {
            // Indents four spaces per nesting level, and Ticks are printed with group separators,
            // so 1234567 becomes 1,234,567.
            var indent = new string(' ',depth*4);
            sb.AppendLine($"{indent}{metric.Name} took {metric.Ticks:#,##0}");
            if (metric.Children != null && metric.Children.Count > 0)
            {
                foreach (var c in metric.Children)
                {
                    Print(c, sb, depth+1);
                }
            }
        }

    }


}
