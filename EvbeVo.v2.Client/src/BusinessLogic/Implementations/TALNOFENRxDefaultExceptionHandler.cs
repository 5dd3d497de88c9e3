/*
 * Reports exceptions it observes. OnNext and OnError break into an attached debugger and then
 * write the exception through the IAPKLogger taken from the IoC container. OnCompleted only breaks
 * into the debugger.
 */
using System;
using System.Diagnostics;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using Caliburn.Micro;
using ReactiveUI;

namespace EvbeVo.v2.Client.BusinessLogic.Implementations
{
	public class TALNOFENRxDefaultExceptionHandler : IObserver<Exception>
    {

		public void OnNext(Exception error)
		{
			if(Debugger.IsAttached) Debugger.Break();
			IoC.Get<IAPKLogger>().WriteError(error);
		}

		public void OnError(Exception error)
		{
			if(Debugger.IsAttached) Debugger.Break();
			IoC.Get<IAPKLogger>().WriteError(error);
		}

		public void OnCompleted()
		{
			if (Debugger.IsAttached) Debugger.Break();
        }
	}
}
