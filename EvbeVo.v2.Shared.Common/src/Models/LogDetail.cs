/*
 * Holds a counter and optional data. The two-argument constructor chains to the one-argument one;
 * otherwise Data is left null.
 */
namespace EvbeVo.v2.Shared.Common.Models
{
    public class LogDetail
    {
        public LogDetail(int counter)
        {
            Counter = counter;
        }

        public LogDetail(int counter, object data) : this(counter)
        {
            Data = data;
        }

        public int Counter { get; set; }
        public object Data { get; set; }
    }
}
