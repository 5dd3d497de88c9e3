// Stand-in for Caliburn.Micro.TypeMappingConfiguration (platform part, namespace Caliburn.Micro as the
// app's App.xaml.cs names it): the namespace parts that the view and view-model locators swap.
namespace Caliburn.Micro
{
    public class TypeMappingConfiguration
    {
        public string DefaultSubNamespaceForViewModels { get; set; } = "ViewModels";
        public string DefaultSubNamespaceForViews { get; set; } = "Views";
    }
}
