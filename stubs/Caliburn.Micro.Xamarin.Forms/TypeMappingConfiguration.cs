// Stand-in for Caliburn.Micro's TypeMappingConfiguration (platform part): the namespace parts
// that the view and view-model locators swap.
namespace Caliburn.Micro.Xamarin.Forms
{
    public class TypeMappingConfiguration
    {
        public string DefaultSubNamespaceForViewModels { get; set; } = "ViewModels";
        public string DefaultSubNamespaceForViews { get; set; } = "Views";
    }
}
