using System.Linq;
using System.Reflection;
using EvbeVo.v2.Client.Localization;
using Xunit;

namespace EvbeVo.v2.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void EveryAppResourcesKeyHasText()
        {
            var leeg = typeof(AppResources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string))
                .Where(p => string.IsNullOrWhiteSpace((string)p.GetValue(null)))
                .Select(p => p.Name).ToList();
            Assert.Empty(leeg);
            Assert.Equal("Naam may not be empty", string.Format(AppResources.XMayNotBeEmpty, "Naam"));
        }
    }
}
