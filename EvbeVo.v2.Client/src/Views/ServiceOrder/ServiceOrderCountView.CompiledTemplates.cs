/*
 * Builds the visual trees for two list templates of the service order count page, creating a new
 * object graph on every call. bb.LoadDataTemplate returns a stack layout whose visibility follows
 * a ShowPrices flag and whose label text passes the binding source through a converter taken from
 * resources, with a named page element as the converter parameter. bc.LoadDataTemplate returns a
 * view cell holding a five-column grid of labels bound to the Number, Category, Kind,
 * TemporaryReplacement and LocationPath of a TemporaryCount item. Each method first creates every
 * object, then sets properties and bindings, then attaches children, and gives its root a fresh
 * name scope. No binding context is set here, so the bindings resolve against whatever context the
 * tree is given once it is placed.
 */
using System.Reflection;

namespace EvbeVo.v2.Client.Views.ServiceOrder
{
    public partial class ServiceOrderCountView : global::Xamarin.Forms.ContentPage
    {
        private sealed partial class bb
        {
            /// <summary>
            /// Creates a new stack layout with one label each time it is called and caches nothing,
            /// so each use of the template gets its own objects. All objects are created first so
            /// they already exist when the markup extensions below need them as parents.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Each element and markup extension is created and registered with its position in
                // the page markup, so visual diagnostics tools can map live objects back to where
                // they were declared.
                global::Xamarin.Forms.Xaml.BindingExtension __BindingExtension_2;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__BindingExtension_2 = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)292, (int)62);
                global::Xamarin.Forms.Xaml.StaticResourceExtension __StaticResourceExtension_0;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__StaticResourceExtension_0 = new global::Xamarin.Forms.Xaml.StaticResourceExtension(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)293, (int)60);
                global::Xamarin.Forms.Xaml.ReferenceExtension __ReferenceExtension_0;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__ReferenceExtension_0 = new global::Xamarin.Forms.Xaml.ReferenceExtension(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)293, (int)60);
                global::Xamarin.Forms.Xaml.BindingExtension __BindingExtension_1;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__BindingExtension_1 = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)293, (int)60);
                global::Xamarin.Forms.Label __Label_1;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__Label_1 = new global::Xamarin.Forms.Label(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)293, (int)54);
                global::Xamarin.Forms.StackLayout __StackLayout_1;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__StackLayout_1 = new global::Xamarin.Forms.StackLayout(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)292, (int)50);
                // A new name scope for each created tree keeps names declared inside the template
                // apart from other instances and from the page. It is attached before the
                // reference lookup below, which receives this scope.
                var nameScope = new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(__StackLayout_1, nameScope);
                // Visibility of the whole layout follows ShowPrices on the binding context, so
                // when that value is false the label is hidden with it. A plain binding needs no
                // parent context, so ProvideValue gets a null service provider.
                __BindingExtension_2.Path = "ShowPrices";
                global::Xamarin.Forms.BindingBase __BindingBase_1 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__BindingExtension_2).ProvideValue((global::System.IServiceProvider)null);
                __StackLayout_1.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, __BindingBase_1);
                // The converter is looked up by the key SummaryConverter. If no resource has that
                // key, ProvideValue throws while this method runs.
                __StaticResourceExtension_0.Key = "SummaryConverter";
                global::Xamarin.Forms.Xaml.StaticResourceExtension __StaticResourceExtension_1 = __StaticResourceExtension_0;
                object __ProvideValue_4;
                var __ServiceProvider_4 = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
                // The lookup context is the chain of enclosing objects, innermost first: the
                // binding extension, the label, the stack layout, then the existing parentValues
                // entries shifted up by three slots. For example, two entries in parentValues give
                // a five-slot array [binding, label, layout, parentValues[0], parentValues[1]].
                // Resource lookup walks this chain, so a converter declared further out can be
                // found although the template declares no resources of its own.
                var __parentValues_5 = new object[parentValues.Length + 3];
                global::System.Array.Copy(parentValues, 0, __parentValues_5, 3, parentValues.Length);
                __parentValues_5[0] = __BindingExtension_1;
                __parentValues_5[1] = __Label_1;
                __parentValues_5[2] = __StackLayout_1;
                // The target property Converter tells the extension which property it is filling.
                // The name scope passed here is the one created for this tree.
                var __ValueTargetProvider_5 = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(__parentValues_5, typeof(global::Xamarin.Forms.Xaml.BindingExtension).GetRuntimeProperty("Converter"), nameScope);
                var __IProvideValueTarget_5 = (global::Xamarin.Forms.Xaml.IProvideValueTarget)__ValueTargetProvider_5;
                // One provider object answers both IProvideValueTarget and IReferenceProvider
                // requests.
                __ServiceProvider_4.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), __IProvideValueTarget_5);
                __ServiceProvider_4.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), __IProvideValueTarget_5);
                // The namespace prefixes mirror those declared in the markup, so a prefixed type
                // name resolves as it would there. The assembly of bb is used for prefixes such as
                // vm, whose mapping names no assembly.
                var __nsResolver_8 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
                __nsResolver_8.Add("", "http://xamarin.com/schemas/2014/forms");
                __nsResolver_8.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                __nsResolver_8.Add("i18n", "clr-namespace:EvbeVo.v2.Client.Localization;assembly=EvbeVo.v2.Client.Localization");
                __nsResolver_8.Add("tabView", "clr-namespace:Syncfusion.XForms.TabView;assembly=Syncfusion.SfTabView.XForms");
                __nsResolver_8.Add("busyindicator", "clr-namespace:Syncfusion.SfBusyIndicator.XForms;assembly=Syncfusion.SfBusyIndicator.XForms");
                __nsResolver_8.Add("xforms", "clr-namespace:Syncfusion.SfDataGrid.XForms;assembly=Syncfusion.SfDataGrid.XForms");
                __nsResolver_8.Add("converter", "clr-namespace:EvbeVo.v2.Client.Extensions.Converter;assembly=EvbeVo.v2.Client.Extensions");
                __nsResolver_8.Add("controls", "clr-namespace:EvbeVo.v2.Client.Controls;assembly=EvbeVo.v2.Client.Controls");
                __nsResolver_8.Add("vm", "clr-namespace:EvbeVo.v2.Client.ViewModels.ServiceOrder");
                __nsResolver_8.Add("model", "clr-namespace:EvbeVo.v2.Client.Domain.Services.Helpers;assembly=EvbeVo.v2.Client.Domain.Services");
                __ServiceProvider_4.Add(typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(__nsResolver_8, typeof(global::EvbeVo.v2.Client.Views.ServiceOrder.ServiceOrderCountView.bb).GetTypeInfo().Assembly));
                // Line info lets errors raised by the extension point at the markup position of
                // the label's text binding.
                __ServiceProvider_4.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(293, 60)));
                __ProvideValue_4 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__StaticResourceExtension_1).ProvideValue((global::System.IServiceProvider)__ServiceProvider_4);
                // The cast assumes the resource is an IValueConverter. A resource of any other
                // type throws InvalidCastException here.
                __BindingExtension_1.Converter = (global::Xamarin.Forms.IValueConverter)__ProvideValue_4;
                // The converter parameter is the element named MateriaalDataGrid, found through
                // the same parent chain. The name must be registered in a name scope reachable
                // from that chain, otherwise ProvideValue throws.
                __ReferenceExtension_0.Name = "MateriaalDataGrid";
                global::Xamarin.Forms.Xaml.ReferenceExtension __ReferenceExtension_1 = __ReferenceExtension_0;
                object __ProvideValue_5;
                var __ServiceProvider_5 = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
                // This lookup gets its own array and provider, with the same chain of objects but
                // a different target property, ConverterParameter.
                var __parentValues_6 = new object[parentValues.Length + 3];
                global::System.Array.Copy(parentValues, 0, __parentValues_6, 3, parentValues.Length);
                __parentValues_6[0] = __BindingExtension_1;
                __parentValues_6[1] = __Label_1;
                __parentValues_6[2] = __StackLayout_1;
                var __ValueTargetProvider_6 = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(__parentValues_6, typeof(global::Xamarin.Forms.Xaml.BindingExtension).GetRuntimeProperty("ConverterParameter"), nameScope);
                var __IProvideValueTarget_6 = (global::Xamarin.Forms.Xaml.IProvideValueTarget)__ValueTargetProvider_6;
                __ServiceProvider_5.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), __IProvideValueTarget_6);
                __ServiceProvider_5.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), __IProvideValueTarget_6);
                var __nsResolver_9 = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
                __nsResolver_9.Add("", "http://xamarin.com/schemas/2014/forms");
                __nsResolver_9.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                __nsResolver_9.Add("i18n", "clr-namespace:EvbeVo.v2.Client.Localization;assembly=EvbeVo.v2.Client.Localization");
                __nsResolver_9.Add("tabView", "clr-namespace:Syncfusion.XForms.TabView;assembly=Syncfusion.SfTabView.XForms");
                __nsResolver_9.Add("busyindicator", "clr-namespace:Syncfusion.SfBusyIndicator.XForms;assembly=Syncfusion.SfBusyIndicator.XForms");
                __nsResolver_9.Add("xforms", "clr-namespace:Syncfusion.SfDataGrid.XForms;assembly=Syncfusion.SfDataGrid.XForms");
                __nsResolver_9.Add("converter", "clr-namespace:EvbeVo.v2.Client.Extensions.Converter;assembly=EvbeVo.v2.Client.Extensions");
                __nsResolver_9.Add("controls", "clr-namespace:EvbeVo.v2.Client.Controls;assembly=EvbeVo.v2.Client.Controls");
                __nsResolver_9.Add("vm", "clr-namespace:EvbeVo.v2.Client.ViewModels.ServiceOrder");
                __nsResolver_9.Add("model", "clr-namespace:EvbeVo.v2.Client.Domain.Services.Helpers;assembly=EvbeVo.v2.Client.Domain.Services");
                __ServiceProvider_5.Add(typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(__nsResolver_9, typeof(global::EvbeVo.v2.Client.Views.ServiceOrder.ServiceOrderCountView.bb).GetTypeInfo().Assembly));
                __ServiceProvider_5.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(293, 60)));
                // Whatever object the name resolves to is passed unchanged to the converter as its
                // parameter.
                __ProvideValue_5 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__ReferenceExtension_1).ProvideValue((global::System.IServiceProvider)__ServiceProvider_5);
                __BindingExtension_1.ConverterParameter = __ProvideValue_5;
                // The binding is built only after Converter and ConverterParameter are set,
                // because ProvideValue copies the extension's current settings into the new
                // binding; later assignments would not reach the label. Path keeps its default, so
                // the converter receives the binding source itself.
                global::Xamarin.Forms.BindingBase __BindingBase_2 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__BindingExtension_1).ProvideValue((global::System.IServiceProvider)null);
                __Label_1.SetBinding(global::Xamarin.Forms.Label.TextProperty, __BindingBase_2);
                // The label is added after its binding is in place, and the layout is returned as
                // the root object of the template.
                __StackLayout_1.Children.Add(__Label_1);
                return __StackLayout_1;
            }
        }

        private sealed partial class bc
        {
            internal object[] parentValues;
            internal global::EvbeVo.v2.Client.Views.ServiceOrder.ServiceOrderCountView root;
            public bc()
            {
            }

            /// <summary>
            /// Builds one list cell: a ViewCell wrapping a five-column grid in which each label
            /// shows one string property of a TemporaryCount item. Like bb, it returns new objects
            /// on every call.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Objects are created in the order they are declared and registered with their
                // markup positions. Properties are set only once all of them exist.
                global::Xamarin.Forms.ColumnDefinition __ColumnDefinition_1;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__ColumnDefinition_1 = new global::Xamarin.Forms.ColumnDefinition(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)409, (int)46);
                global::Xamarin.Forms.ColumnDefinition __ColumnDefinition_2;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__ColumnDefinition_2 = new global::Xamarin.Forms.ColumnDefinition(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)410, (int)46);
                global::Xamarin.Forms.ColumnDefinition __ColumnDefinition_3;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__ColumnDefinition_3 = new global::Xamarin.Forms.ColumnDefinition(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)411, (int)46);
                global::Xamarin.Forms.ColumnDefinition __ColumnDefinition_4;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__ColumnDefinition_4 = new global::Xamarin.Forms.ColumnDefinition(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)412, (int)46);
                global::Xamarin.Forms.ColumnDefinition __ColumnDefinition_5;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__ColumnDefinition_5 = new global::Xamarin.Forms.ColumnDefinition(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)413, (int)46);
                global::Xamarin.Forms.Xaml.BindingExtension __BindingExtension_3;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__BindingExtension_3 = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)415, (int)48);
                global::Xamarin.Forms.Label __Label_2;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__Label_2 = new global::Xamarin.Forms.Label(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)415, (int)42);
                global::Xamarin.Forms.Xaml.BindingExtension __BindingExtension_4;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__BindingExtension_4 = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)416, (int)48);
                global::Xamarin.Forms.Label __Label_3;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__Label_3 = new global::Xamarin.Forms.Label(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)416, (int)42);
                global::Xamarin.Forms.Xaml.BindingExtension __BindingExtension_5;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__BindingExtension_5 = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)417, (int)48);
                global::Xamarin.Forms.Label __Label_4;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__Label_4 = new global::Xamarin.Forms.Label(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)417, (int)42);
                global::Xamarin.Forms.Xaml.BindingExtension __BindingExtension_6;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__BindingExtension_6 = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)418, (int)48);
                global::Xamarin.Forms.Label __Label_5;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__Label_5 = new global::Xamarin.Forms.Label(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)418, (int)42);
                global::Xamarin.Forms.Xaml.BindingExtension __BindingExtension_7;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__BindingExtension_7 = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)419, (int)48);
                global::Xamarin.Forms.Label __Label_6;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__Label_6 = new global::Xamarin.Forms.Label(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)419, (int)42);
                global::Xamarin.Forms.Grid __Grid_1;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__Grid_1 = new global::Xamarin.Forms.Grid(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)407, (int)38);
                global::Xamarin.Forms.ViewCell __ViewCell_1;
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__ViewCell_1 = new global::Xamarin.Forms.ViewCell(), new global::System.Uri("Views\\ServiceOrder\\ServiceOrderCountView.xaml;assembly=EvbeVo.v2.Client.Android" , global::System.UriKind.RelativeOrAbsolute), (int)406, (int)34);
                // The ViewCell receives its own new name scope, which keeps any names in one cell
                // apart from those in other cells.
                var nameScope = new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(__ViewCell_1, nameScope);
                // The grid has a padding of 5 on every side.
                __Grid_1.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness((double)5));
                // Star widths of 1*, 3*, 3*, 4* and 4* split the grid's inner width in proportion
                // to a total of 15. For example, a grid 310 units wide leaves 300 after the
                // padding on both sides; ignoring column spacing, one star is 20 units and the
                // columns get 20, 60, 60, 80 and 80. Columns are indexed 0 to 4 in the order of
                // these Add calls.
                __ColumnDefinition_1.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("1*"));
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)__Grid_1.GetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add(__ColumnDefinition_1);
                __ColumnDefinition_2.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("3*"));
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)__Grid_1.GetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add(__ColumnDefinition_2);
                __ColumnDefinition_3.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("3*"));
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)__Grid_1.GetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add(__ColumnDefinition_3);
                __ColumnDefinition_4.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("4*"));
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)__Grid_1.GetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add(__ColumnDefinition_4);
                __ColumnDefinition_5.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("4*"));
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)__Grid_1.GetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add(__ColumnDefinition_5);
                // The typed binding avoids reflection. The getter GetNumber reads Number from a
                // TemporaryCount, the setter writes the value back in two-way modes, and the
                // handler list names the object and property whose change notifications refresh
                // the label.
                __BindingExtension_3.Path = "Number";
                __BindingExtension_3.TypedBinding = new global::Xamarin.Forms.Internals.TypedBinding<global::EvbeVo.v2.Client.Domain.Services.Helpers.TemporaryCount, string>(GetNumber, (__obj, __val) => __obj.Number = __val, new[] { new global::System.Tuple<global::System.Func<global::EvbeVo.v2.Client.Domain.Services.Helpers.TemporaryCount, object>, string>(static __p0 => __p0.Number, "Number") });
                // Because TypedBinding is set before ProvideValue, the extension returns that
                // typed binding instead of building one from the path.
                global::Xamarin.Forms.BindingBase __BindingBase_3 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__BindingExtension_3).ProvideValue((global::System.IServiceProvider)null);
                __Label_2.SetBinding(global::Xamarin.Forms.Label.TextProperty, __BindingBase_3);
                // Grid.Column is an attached property set on the label. The value 0 places it in
                // the 1* column.
                __Label_2.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, (object)0);
                __Grid_1.Children.Add(__Label_2);
                __BindingExtension_4.Path = "Category";
                // Category, Kind, TemporaryReplacement and LocationPath follow the same pattern as
                // Number. Their getters are inline lambdas that read the property directly and
                // always pair it with true.
                __BindingExtension_4.TypedBinding = new global::Xamarin.Forms.Internals.TypedBinding<global::EvbeVo.v2.Client.Domain.Services.Helpers.TemporaryCount, string>(static __p0 => new global::System.ValueTuple<string, bool>(__p0.Category, true), (__obj, __val) => __obj.Category = __val, new[] { new global::System.Tuple<global::System.Func<global::EvbeVo.v2.Client.Domain.Services.Helpers.TemporaryCount, object>, string>(static __p0 => __p0.Category, "Category") });
                global::Xamarin.Forms.BindingBase __BindingBase_4 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__BindingExtension_4).ProvideValue((global::System.IServiceProvider)null);
                __Label_3.SetBinding(global::Xamarin.Forms.Label.TextProperty, __BindingBase_4);
                // Column 1 is the first of the two 3* columns.
                __Label_3.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, (object)1);
                __Grid_1.Children.Add(__Label_3);
                __BindingExtension_5.Path = "Kind";
                __BindingExtension_5.TypedBinding = new global::Xamarin.Forms.Internals.TypedBinding<global::EvbeVo.v2.Client.Domain.Services.Helpers.TemporaryCount, string>(static __p0 => new global::System.ValueTuple<string, bool>(__p0.Kind, true), (__obj, __val) => __obj.Kind = __val, new[] { new global::System.Tuple<global::System.Func<global::EvbeVo.v2.Client.Domain.Services.Helpers.TemporaryCount, object>, string>(static __p0 => __p0.Kind, "Kind") });
                global::Xamarin.Forms.BindingBase __BindingBase_5 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__BindingExtension_5).ProvideValue((global::System.IServiceProvider)null);
                __Label_4.SetBinding(global::Xamarin.Forms.Label.TextProperty, __BindingBase_5);
                // Column 2 is the second 3* column.
                __Label_4.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, (object)2);
                __Grid_1.Children.Add(__Label_4);
                __BindingExtension_6.Path = "TemporaryReplacement";
                __BindingExtension_6.TypedBinding = new global::Xamarin.Forms.Internals.TypedBinding<global::EvbeVo.v2.Client.Domain.Services.Helpers.TemporaryCount, string>(static __p0 => new global::System.ValueTuple<string, bool>(__p0.TemporaryReplacement, true), (__obj, __val) => __obj.TemporaryReplacement = __val, new[] { new global::System.Tuple<global::System.Func<global::EvbeVo.v2.Client.Domain.Services.Helpers.TemporaryCount, object>, string>(static __p0 => __p0.TemporaryReplacement, "TemporaryReplacement") });
                global::Xamarin.Forms.BindingBase __BindingBase_6 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__BindingExtension_6).ProvideValue((global::System.IServiceProvider)null);
                __Label_5.SetBinding(global::Xamarin.Forms.Label.TextProperty, __BindingBase_6);
                // Column 3 is the first of the two 4* columns.
                __Label_5.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, (object)3);
                __Grid_1.Children.Add(__Label_5);
                __BindingExtension_7.Path = "LocationPath";
                __BindingExtension_7.TypedBinding = new global::Xamarin.Forms.Internals.TypedBinding<global::EvbeVo.v2.Client.Domain.Services.Helpers.TemporaryCount, string>(static __p0 => new global::System.ValueTuple<string, bool>(__p0.LocationPath, true), (__obj, __val) => __obj.LocationPath = __val, new[] { new global::System.Tuple<global::System.Func<global::EvbeVo.v2.Client.Domain.Services.Helpers.TemporaryCount, object>, string>(static __p0 => __p0.LocationPath, "LocationPath") });
                global::Xamarin.Forms.BindingBase __BindingBase_7 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__BindingExtension_7).ProvideValue((global::System.IServiceProvider)null);
                __Label_6.SetBinding(global::Xamarin.Forms.Label.TextProperty, __BindingBase_7);
                // Column 4 is the last 4* column, so the five labels fill the five defined columns
                // one to one.
                __Label_6.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, (object)4);
                __Grid_1.Children.Add(__Label_6);
                // The grid becomes the cell's only view. The cell, which carries the name scope,
                // is returned as the root.
                __ViewCell_1.View = __Grid_1;
                return __ViewCell_1;
            }

            /// <summary>
            /// Getter for the Number binding. When a source exists it returns that source's Number
            /// paired with true. For a null source it returns the default (null, false), and the
            /// false flag tells the binding that no value was obtained.
            /// </summary>
            private static global::System.ValueTuple<string, bool> GetNumber(global::EvbeVo.v2.Client.Domain.Services.Helpers.TemporaryCount source)
            {
                if (source != null)
                {
                    return new global::System.ValueTuple<string, bool>(source.Number, true);
                }
                return default(global::System.ValueTuple<string, bool>);
            }
        }
    }
}
