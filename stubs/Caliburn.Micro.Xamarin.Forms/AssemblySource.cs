// Stand-in for Caliburn.Micro.AssemblySource (platform part, not in Core): the assemblies the
// application start names (SelectAssemblies); the locators look for views and view models there.
using System.Reflection;

namespace Caliburn.Micro
{
    public static class AssemblySource
    {
        public static readonly IObservableCollection<Assembly> Instance = new BindableCollection<Assembly>();
    }
}
