/*
 * Receives exceptions from ReactiveUI pipelines. Each one breaks into an attached debugger, is
 * logged, and is rethrown on the main thread scheduler so that it surfaces there as unhandled.
 */
using System;
using System.Diagnostics;
using System.Reactive.Concurrency;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using Caliburn.Micro;
using ReactiveUI;

namespace EvbeVo.v2.Client.BusinessLogic.Implementations
{
    public class ReactiveDefaultExceptionHandler : IObserver<Exception>
    {
        public void OnNext(Exception value)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }

            IoC.Get<IAPKLogger>().WriteError(value);
            Scheduler.Schedule(RxApp.MainThreadScheduler, () => throw value);
        }
        

        public void OnError(Exception error)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }

            IoC.Get<IAPKLogger>().WriteError(error);
            Scheduler.Schedule(RxApp.MainThreadScheduler, () => throw error);
        }

        /// <summary>
        /// Completion carries no exception, so it only breaks into an attached debugger.
        /// </summary>
        public void OnCompleted()
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }
    }
}
