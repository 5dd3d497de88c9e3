// Stand-in for Caliburn.Micro.Xamarin.Forms.ViewLocator: finds the view of a view model by
// naming convention, <root>.ViewModels.<sub>.FooViewModel -> <root>.Views.<sub>.FooView.
// (ViewModelLocator, the way back, is in ViewModelLocator.cs.)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace Caliburn.Micro.Xamarin.Forms
{
    public static class ViewLocator
    {
        static TypeMappingConfiguration sConfig = new TypeMappingConfiguration();

        public static void ConfigureTypeMappings(TypeMappingConfiguration config)
        {
            sConfig = config;
        }

        /// <summary>
        /// The view type's full name for a view-model type's full name.
        /// </summary>
        public static string ViewTypeNameFor(Type modelType)
        {
            var name = modelType.FullName;
            var backtick = name.IndexOf('`');
            if (backtick >= 0)
                name = name.Substring(0, backtick);

            var vmPart = "." + sConfig.DefaultSubNamespaceForViewModels + ".";
            var viewPart = "." + sConfig.DefaultSubNamespaceForViews + ".";
            var index = name.LastIndexOf(vmPart, StringComparison.Ordinal);
            if (index >= 0)
                name = name.Substring(0, index) + viewPart + name.Substring(index + vmPart.Length);

            return name.EndsWith("ViewModel", StringComparison.Ordinal)
                ? name.Substring(0, name.Length - "Model".Length)
                : name;
        }

        public static Type LocateTypeForModelType(Type modelType, BindableObject displayLocation, object context)
        {
            return FindType(ViewTypeNameFor(modelType), modelType.Assembly, t => typeof(Element).IsAssignableFrom(t));
        }

        /// <summary>
        /// Creates the view for the view-model type; when there is none, a Label that says so.
        /// </summary>
        public static Element LocateForModelType(Type modelType, BindableObject displayLocation, object context)
        {
            var viewType = LocateTypeForModelType(modelType, displayLocation, context);

            return viewType == null
                ? new Label { Text = $"{ViewTypeNameFor(modelType)} not found." }
                : GetOrCreateViewType(viewType);
        }

        /// <summary>
        /// The container's instance of the view type when it holds one, else a new instance.
        /// </summary>
        public static Element GetOrCreateViewType(Type viewType)
        {
            if (viewType == null)
                return new Label { Text = "Cannot create a view without a type." };

            var view = IoC.GetAllInstances(viewType).FirstOrDefault() as Element;
            if (view != null)
                return view;

            if (viewType.IsInterface || viewType.IsAbstract || !typeof(Element).IsAssignableFrom(viewType))
                return new Label { Text = $"Cannot create {viewType.FullName}." };

            return (Element)Activator.CreateInstance(viewType);
        }

        internal static Type FindType(string fullName, Assembly first, Func<Type, bool> fits)
        {
            IEnumerable<Assembly> assemblies = new[] { first }.Concat(AssemblySource.Instance).Distinct();
            foreach (var assembly in assemblies)
            {
                var type = assembly.GetType(fullName, false);
                if (type != null && fits(type))
                    return type;
            }
            return null;
        }
    }
}
