/*
 * Tests two client helpers: InstantConverter showing a NodaTime Instant as Amsterdam clock time,
 * and Functions.CheckServerConnection treating a server that answers 401 as reachable.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Extensions.Converter;
using EvbeVo.v2.Client.Extensions.Helper;
using NodaTime;
using Xunit;

namespace EvbeVo.v2.Tests
{
    public class ExtensionsTests
    {
        [Fact]
        public void InstantConverterShowsAmsterdamClockTime()
        {
            // 07:15 UTC on 1 March falls before daylight saving, so Amsterdam is UTC+1 and shows
            // 08:15.
            var start = Instant.FromUtc(2024, 3, 1, 7, 15);
            Assert.Equal("08:15", new InstantConverter().Convert(start, typeof(string), "HH\\:mm", null));
        }

        [Fact]
        public async Task ServerThatAsksForALoginIsReachable()
        {
            // Port 0 makes the OS choose a free port, and the listener is stopped so that
            // HttpListener can bind to it.
            var poort = new TcpListener(IPAddress.Loopback, 0);
            poort.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)poort.LocalEndpoint).Port}/";
            poort.Stop();
            using var server = new HttpListener { Prefixes = { url } };
            server.Start();
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    var context = await server.GetContextAsync();
                    // Every request gets 401, and the check must still report the server as
                    // reachable.
                    context.Response.StatusCode = 401;
                    context.Response.Close();
                }
            });

            Assert.True(await Functions.CheckServerConnection(url));
        }
    }
}
