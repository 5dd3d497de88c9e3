/*
 * Global uncaught-exception handler that writes the Java throwable to the console and then to the
 * IAPKLogger resolved from the Caliburn.Micro container.
 */
using System;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using Android.Runtime;
using Caliburn.Micro;
using Java.Lang;

namespace EvbeVo.v2.Client.Android
{
    class TALNOFEN4UncaughtExceptionHandler : Java.Lang.Object, Thread.IUncaughtExceptionHandler
    {
        /// <summary>
        /// Hides the inherited Java.Lang.Object.Handle; it is set only by the two wrapping
        /// constructors.
        /// </summary>
        public new IntPtr Handle { get; private set; }

        public TALNOFEN4UncaughtExceptionHandler()
        {
        }

        public TALNOFEN4UncaughtExceptionHandler(IntPtr ptr, JniHandleOwnership jniHandleOwnership)
        {
            Handle = ptr;
        }

        public TALNOFEN4UncaughtExceptionHandler(Thread.IUncaughtExceptionHandler exceptionHandler)
        {
            Handle = exceptionHandler.Handle;
        }

        public void UncaughtException(Thread t, Throwable e)
        {
            System.Console.WriteLine(e);
            // Resolved at crash time, so this fails if no IAPKLogger is registered.
            IoC.Get<IAPKLogger>().WriteError(e, "UncaughtException");
        }
    }
}
