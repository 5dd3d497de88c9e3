/*
 * HTTP handler that, when the LoggingMode preference is on, times each request and writes its URL,
 * network access state and elapsed time to the debug log.
 */
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using Caliburn.Micro;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace EvbeVo.v2.Client.Domain.Services.MobileService.Handlers{
    public class LoggingHandler : DelegatingHandler {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) {
            // The preference is read on every request, so switching it takes effect without
            // rebuilding the pipeline.
            if(Preferences.Get("LoggingMode", false)==false){
                return await base.SendAsync(request, cancellationToken);
            }
            var watch = new Stopwatch();
            try {
                watch.Start();
                return await base.SendAsync(request, cancellationToken);
            } finally {
                watch.Stop();
                var logger = IoC.Get<IAPKLogger>();
                logger.WriteDebug($"Operation Pull url {request.RequestUri}|Network access: {Connectivity.NetworkAccess}|Time: {watch.Elapsed.ToString()}");
            };
        }
    }
}
