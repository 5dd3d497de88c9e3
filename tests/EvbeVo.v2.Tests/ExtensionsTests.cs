using EvbeVo.v2.Client.Extensions.Converter;
using NodaTime;
using Xunit;

namespace EvbeVo.v2.Tests
{
    public class ExtensionsTests
    {
        [Fact]
        public void InstantConverterShowsAmsterdamClockTime()
        {
            // 1 March is before summer time, so 07:15 UTC is expected to show as 08:15.
            var start = Instant.FromUtc(2024, 3, 1, 7, 15);
            Assert.Equal("08:15", new InstantConverter().Convert(start, typeof(string), "HH\\:mm", null));
        }
    }
}
