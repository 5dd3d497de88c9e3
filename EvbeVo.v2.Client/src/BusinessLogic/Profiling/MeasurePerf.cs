/*
 * Times a using block: the constructor opens a named Metrics node and reads the device clock, and
 * Dispose adds the elapsed time and closes the node, so instances must be disposed in nesting
 * order.
 */
using System;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using Caliburn.Micro;

namespace EvbeVo.v2.Client.BusinessLogic.Profiling
{

    public class MeasurePerf : IDisposable
    {
        static readonly IDevice device;

        static MeasurePerf()
        {
            device = IoC.Get<IDevice>();
        }

        public MeasurePerf(string name)
        {
            m = Metrics.Push(name);
            start = device.NanoTime();
        }

        public void Dispose()
        {
            // The device's average cost of a clock read is subtracted from each measured span.
            m.Ticks += device.NanoTime() - start - device.AvgNanoTime;
            Metrics.Pull();
        }

        readonly long start;
        readonly PerfMeasurement m;
    }
}
