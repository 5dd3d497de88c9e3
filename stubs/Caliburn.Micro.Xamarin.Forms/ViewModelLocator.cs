// Stand-in for Caliburn.Micro.ViewModelLocator (platform part, namespace Caliburn.Micro as the
// app's App.xaml.cs names it): finds the view-model type of a view by naming convention.
using System;
using Caliburn.Micro.Xamarin.Forms;

namespace Caliburn.Micro
{
    public static class ViewModelLocator
    {
        static TypeMappingConfiguration sConfig = new TypeMappingConfiguration();

        public static void ConfigureTypeMappings(TypeMappingConfiguration config)
        {
            sConfig = config;
        }

        /// <summary>
        /// The view-model type of a view type: <root>.Views.<sub>.FooView -> <root>.ViewModels.<sub>.FooViewModel,
        /// or, when asked, the interface IFooViewModel.
        /// </summary>
        public static Type LocateTypeForViewType(Type viewType, bool searchForInterface)
        {
            var name = viewType.FullName;
            var vmPart = "." + sConfig.DefaultSubNamespaceForViewModels + ".";
            var viewPart = "." + sConfig.DefaultSubNamespaceForViews + ".";
            var index = name.LastIndexOf(viewPart, StringComparison.Ordinal);
            if (index >= 0)
                name = name.Substring(0, index) + vmPart + name.Substring(index + viewPart.Length);
            if (name.EndsWith("View", StringComparison.Ordinal))
                name += "Model";

            var type = ViewLocator.FindType(name, viewType.Assembly, t => !t.IsInterface);
            if (type != null || !searchForInterface)
                return type;

            var dot = name.LastIndexOf('.');
            return ViewLocator.FindType(name.Substring(0, dot + 1) + "I" + name.Substring(dot + 1), viewType.Assembly, t => t.IsInterface);
        }
    }
}
