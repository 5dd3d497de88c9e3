// Stand-in for the Android head's Application.cs (a CaliburnApplication): the container with App in
// it, Caliburn's IoC hooks and the assemblies its locators search, as CaliburnApplication.Initialize
// sets them up, and the handlers that log errors nobody caught.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Caliburn.Micro;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Implementations;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.ViewModels.Home;
using EvbeVo.v2.Client.Views;
using EvbeVo.v2.Client.Views.Home;

namespace AndroidHost
{
    public class HostApplication
    {
        private TALNOFENSimpleContainer container;

        public void OnCreate()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

            Initialize();
        }

        /// <summary>
        /// What CaliburnApplication.Initialize does: the assembly list, Configure, the IoC hooks.
        /// </summary>
        private void Initialize()
        {
            foreach (var assembly in SelectAssemblies().Distinct())
                if (!AssemblySource.Instance.Contains(assembly))
                    AssemblySource.Instance.Add(assembly);

            Configure();

            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;
        }

        /// <summary>
        /// An error that reached the main loop: on Android the runtime raises it to the app
        /// (AndroidEnvironment.UnhandledExceptionRaiser), which marks it handled and logs it.
        /// </summary>
        public void OnMainLoopException(Exception exception)
        {
            Console.Error.WriteLine(exception);
            IoC.Get<IAPKLogger>().WriteError(exception);
        }

        private void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            e.SetObserved();
            Console.Error.WriteLine(e.Exception);

            IoC.Get<IAPKLogger>().WriteError(e.Exception);
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Console.Error.WriteLine(e.ExceptionObject);

            IoC.Get<IAPKLogger>().WriteError(e.ExceptionObject as Exception);
            IoC.Get<IAPKLogger>().Flush();
        }

        protected void Configure()
        {
            container = new TALNOFENSimpleContainer();

            container.Instance(container);
            container.Singleton<App>();
        }

        protected IEnumerable<Assembly> SelectAssemblies()
        {
            return
                new[]
                {
                    GetType().Assembly,
                    typeof(StateManager).Assembly,
                    typeof(HomeViewModel).Assembly,
                    typeof(HomeView).Assembly
                };
        }

        protected void BuildUp(object instance)
        {
            container.BuildUp(instance);
        }

        protected IEnumerable<object> GetAllInstances(Type service)
        {
            return container.GetAllInstances(service);
        }

        protected object GetInstance(Type service, string key)
        {
            return container.GetInstance(service, key);
        }
    }
}
