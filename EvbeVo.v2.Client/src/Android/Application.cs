/*
 * Boots the Caliburn.Micro runtime for the Android process and serves its container to it.
 * OnCreate first registers this object for activity lifecycle callbacks and hooks three global
 * exception sources. It then calls Initialize, which runs Configure, so the container exists
 * before any GetInstance, BuildUp or GetAllInstances call reaches it. The lifecycle callbacks keep
 * CrossCurrentActivity pointing at the activity most recently created, started or resumed. Each
 * exception handler logs through the IAPKLogger resolved via IoC, and OnTerminate removes the
 * hooks and callbacks that OnCreate added.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Implementations;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.ViewModels.Home;
using EvbeVo.v2.Client.Views;
using EvbeVo.v2.Client.Views.Home;
using Android.Transitions;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using Microsoft.Extensions.Caching.Memory;
using Xamarin.Essentials;
using View = Android.Views.View;
using Caliburn.Micro;
using Acr.UserDialogs;
using Acr.UserDialogs.Builders;
using Android.Content;

namespace EvbeVo.v2.Client.Android
{
    [global::Android.App.Application]
    public class Application : CaliburnApplication, global::Android.App.Application.IActivityLifecycleCallbacks
        {
            /// <summary>
            /// Created in Configure; the three resolution overrides below dereference it, so they
            /// must not run before Configure has run.
            /// </summary>
            private TALNOFENSimpleContainer container;

            public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public override void OnCreate()
            {
                base.OnCreate();
                // Registering on the process-wide Application makes the lifecycle callbacks below
                // fire for every activity of the app.
                RegisterActivityLifecycleCallbacks(this);

                AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
                TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
                AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentOnUnhandledException;

                Initialize();
            }

            private void AndroidEnvironmentOnUnhandledException(object sender, RaiseThrowableEventArgs e)
            {
                // Marking the throwable handled stops the Xamarin runtime from turning it into a
                // crash, so every Java-side exception reaching this handler is swallowed and,
                // apart from the filtered case below, logged.
                e.Handled = true;
                Console.WriteLine(e);
                Console.WriteLine("AndroidEnvironmentOnUnhandledException");

                // Known issue: https://github.com/xamarin/Xamarin.Forms/issues/3937
                if (e?.Exception is ArgumentOutOfRangeException &&
                    e?.Exception.StackTrace.Contains("DynamicMethodNameCounter") == true)
                {
                    return;
                }

                // The logger is looked up at failure time through IoC, so it comes from the
                // container built in Configure.
                IoC.Get<IAPKLogger>().WriteError(e.Exception);
            }

            private void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
            {
                // SetObserved keeps the faulted task from being escalated by the runtime; after
                // that the exception is just printed and logged.
                e.SetObserved();
                Console.WriteLine(e);
                Console.WriteLine("TaskSchedulerOnUnobservedTaskException");

                IoC.Get<IAPKLogger>().WriteError(e.Exception);
            }

            private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
            {
                Console.WriteLine(e);
                Console.WriteLine("CurrentDomainOnUnhandledException");

                // This event cannot cancel termination, so the exception object is written and the
                // logger is flushed before the process ends; the cast yields null if the object is
                // not an Exception.
                IoC.Get<IAPKLogger>().WriteError(e.ExceptionObject as Exception);
                IoC.Get<IAPKLogger>().Flush();
            }

            public override void OnTerminate()
            {
                base.OnTerminate();
                AppDomain.CurrentDomain.UnhandledException -= CurrentDomainOnUnhandledException;
                TaskScheduler.UnobservedTaskException -= TaskSchedulerOnUnobservedTaskException;
                AndroidEnvironment.UnhandledExceptionRaiser -= AndroidEnvironmentOnUnhandledException;
                UnregisterActivityLifecycleCallbacks(this);
            }

            protected override void Configure()
            {
                container = new TALNOFENSimpleContainer();

                // Registering the container as an instance of itself lets classes it builds take
                // the container as a dependency; App is created once and shared.
                container.Instance(container);
                container.Singleton<App>();
            }

            protected override IEnumerable<Assembly> SelectAssemblies()
            {
                // Caliburn.Micro searches these assemblies, this one plus those holding
                // StateManager, HomeViewModel and HomeView, when matching views with view models.
                return
                    new[]
                    {
                        GetType().Assembly,
                        typeof(StateManager).Assembly,
                        typeof(HomeViewModel).Assembly,
                        typeof(HomeView).Assembly
                    };
            }

            protected override void BuildUp(object instance)
            {
                container.BuildUp(instance);
            }

            protected override IEnumerable<object> GetAllInstances(Type service)
            {
                return container.GetAllInstances(service);
            }

            protected override object GetInstance(Type service, string key)
            {
                return container.GetInstance(service, key);
            }

            #region Lifecycle
            public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
            {
                // Set on create, start and resume but never cleared on pause, stop or destroy, so
                // the plugin keeps the last activity that reached one of these three states.
                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
            }

            public void OnActivityDestroyed(Activity activity) { }

            public void OnActivityPaused(Activity activity) { }

            public void OnActivityResumed(Activity activity)
            {
                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
            }

            public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }

            public void OnActivityStarted(Activity activity)
            {
                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
            }

            public void OnActivityStopped(Activity activity) { }
            #endregion
        }
}
