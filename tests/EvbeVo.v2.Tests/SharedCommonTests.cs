/*
 * Tests three shared pieces of the client: an async lock that runs queued work one call at a time
 * and frees itself after a throw, a reader for an old config JSON whose MergeConfig and
 * ConnectorConfig values are JSON text nested inside strings with Dutch keys, and entity setters
 * that raise PropertyChanged only when a value really changes.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Shared.Common.Helpers;
using EvbeVo.v2.Shared.Common.Models;
using Xunit;

namespace EvbeVo.v2.Tests
{
    public class SharedCommonTests
    {
        [Fact]
        public async Task ExclusiveLockRunsOneAtATimeAndReleasesOnException()
        {
            // The three calls are started together, so if the lock let them overlap, a second call
            // would enter during the first one's 20 ms delay and push most to 2.
            var collisionLock = new ExclusiveLock();
            int inside = 0, most = 0;
            Func<Task> werk = async () =>
            {
                most = Math.Max(most, ++inside);
                await Task.Delay(20);
                inside--;
            };
            await Task.WhenAll(collisionLock.ExecuteLocked(werk), collisionLock.ExecuteLocked(werk), collisionLock.ExecuteLocked(werk));
            Assert.Equal(1, most);

            // This call runs right after the throwing call with only a 10 ms timeout, so the lock
            // must be free again at once for 7 to come back.
            await Assert.ThrowsAsync<InvalidOperationException>(() => collisionLock.ExecuteLocked(() => throw new InvalidOperationException()));
            Assert.Equal(7, await collisionLock.ExecuteLocked(() => Task.FromResult(7), timeout: TimeSpan.FromMilliseconds(10)));
        }

        [Fact]
        public void OldConfigStringReadsNestedMergeAndConnectorConfig()
        {
            // Two parses unwrap this text: the outer value is read as JSON, and then its Value
            // string is read again, so the four backslashes in the C# string become two and then
            // one, giving ^K\d+$.
            var merge = "{\"Value\":\"{\\\"BarcodeRegex\\\":\\\"^K\\\\\\\\d+$\\\",\\\"Blockades\\\":{\\\"AfspraakStatus\\\":{\\\"" + Guid.Empty + "\\\":true}}}\"}";
            // Item1 and Item2 are read as ScheduleId (a short) and ConnectorXml.
            var command = "{\"Item1\":3,\"Item2\":\"<x/>\"}";
            var connector = "{\"ServiceOrderNaarPdf\":" + command + ",\"LooplijstNaarPdf\":" + command + ",\"PrintLabelServicebon\":" + command + ",\"ServiceOrderAanmaken\":" + command + "}";
            var json = new Newtonsoft.Json.Linq.JObject { ["MergeConfig"] = merge, ["ConnectorConfig"] = connector }.ToString();

            var config = OldConfigStringDeserializer.Deserialize(json);

            Assert.Equal(@"^K\d+$", config.MergeConfig.Value.BarcodeRegex);
            // The Dutch key AfspraakStatus under Blockades is read into AppointmentStateLocks,
            // keyed by Guid.
            Assert.True(config.MergeConfig.Value.Blockades.AppointmentStateLocks[Guid.Empty]);
            Assert.Equal((short)3, config.ConnectorConfig.CreateServiceOrder.ScheduleId);
            Assert.Equal("<x/>", config.ConnectorConfig.ServiceOrderToPdf.ConnectorXml);

            // A connector config without the create-service-order command: that command stays null.
            connector = "{\"ServiceOrderNaarPdf\":" + command + ",\"LooplijstNaarPdf\":" + command + ",\"PrintLabelServicebon\":" + command + "}";
            config = OldConfigStringDeserializer.Deserialize(new Newtonsoft.Json.Linq.JObject { ["MergeConfig"] = merge, ["ConnectorConfig"] = connector }.ToString());
            Assert.Null(config.ConnectorConfig.CreateServiceOrder);
            Assert.Equal((short)3, config.ConnectorConfig.PrintLabelServicebon.ScheduleId);
        }
    
        [Fact]
        public void EntitySettersRaisePropertyChangedOnRealChangesOnly()
        {
            var gemeld = new List<string>();
            var order = new ServiceOrder();
            var type = new KeuringsType();
            order.PropertyChanged += (s, e) => gemeld.Add(e.PropertyName);
            type.PropertyChanged += (s, e) => gemeld.Add(e.PropertyName);

            order.Nummer = "SO-1";
            order.Nummer = "SO-1";
            type.Omschrijving = "Keuring";

            // Three names come from three assignments; the repeated "SO-1" adds none, so setting
            // the type's Omschrijving gives ThirdLanguageDescription and then Omschrijving, in
            // that order.
            Assert.Equal(new[] { "Nummer", "ThirdLanguageDescription", "Omschrijving" }, gemeld);
        }
    }
}
