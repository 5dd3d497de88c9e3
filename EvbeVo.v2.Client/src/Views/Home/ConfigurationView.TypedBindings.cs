/*
 * Holds the static accessors that connect ConfigurationView's XAML controls to
 * ConfigurationViewModel properties, plus the routine that loads the page's XAML markup into this
 * instance. Each bound property has a getter that reads the property and reports whether a view
 * model was present, and most also have a setter that writes a control's value back. Each
 * getter/setter pair comes with a source accessor that returns the view model as a plain object.
 * Every accessor tolerates a null view model: reads then report failure, and writes do nothing.
 */
using System.Windows.Input;
using Xamarin.Forms;
using BruTile.Predefined;
using System.Collections.Generic;

using EvbeVo.v2.Client.ViewModels.Home;
using EvbeVo.v2.Shared.Common;

namespace EvbeVo.v2.Client.Views.Home
{
    public partial class ConfigurationView : ContentPage
    {
        /// <summary>
        /// Builds the page's visual tree from markup instead of from code, so the controls and the
        /// bindings that use the accessors below exist only after this has run.
        /// </summary>
        private void __InitComponentRuntime()
        {
            // Xamarin.Forms finds the XAML resource tied to the ConfigurationView type and applies
            // it to this instance, creating its child elements and their bindings.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ConfigurationView));
        }

        #region Conversions
        /// <summary>
        /// Getters return a pair of the value and a success flag. With a null view model, default
        /// yields (null, false), so the flag, not the value, tells "no source" apart from a
        /// property that is null.
        /// </summary>
        static (Command, bool) Convert0(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.MenuCommand, true) : default;
        /// <summary>
        /// Setters are no-ops when the view model is null, so a control raising a change before its
        /// binding context is set loses the change without throwing.
        /// </summary>
        static void ConvertBack0(ConfigurationViewModel ViewModel, Command arg) { if (ViewModel != null) ViewModel.MenuCommand = arg; }
        /// <summary>
        /// Source accessors return the object to watch for changes. Here that is the view model
        /// itself, so the binding refreshes when the view model raises a change for the bound
        /// property.
        /// </summary>
        static object __TypedBindingGetSource1(ConfigurationViewModel ViewModel) => ViewModel;
        /// <summary>
        /// Same null rule as every string getter: a null view model gives (null, false), while a
        /// present view model with a null SyncURL gives (null, true).
        /// </summary>
        static (string, bool) Convert2(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.SyncURL, true) : default;
        static void ConvertBack2(ConfigurationViewModel ViewModel, string arg) { if (ViewModel != null) ViewModel.SyncURL = arg; }
        static object __TypedBindingGetSource3(ConfigurationViewModel ViewModel) => ViewModel;
        static (string, bool) Convert4(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.UpdateCode, true) : default;
        static void ConvertBack4(ConfigurationViewModel ViewModel, string arg) { if (ViewModel != null) ViewModel.UpdateCode = arg; }
        static object __TypedBindingGetSource5(ConfigurationViewModel ViewModel) => ViewModel;
        /// <summary>
        /// The command property is typed ICommand here, unlike MenuCommand, which is typed Command.
        /// A value written back through the matching setter must fit the property's own type.
        /// </summary>
        static (ICommand, bool) Convert6(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.UpdateAppCommand, true) : default;
        static void ConvertBack6(ConfigurationViewModel ViewModel, ICommand arg) { if (ViewModel != null) ViewModel.UpdateAppCommand = arg; }
        static object __TypedBindingGetSource7(ConfigurationViewModel ViewModel) => ViewModel;
        /// <summary>
        /// VersionString has no setter, so this binding only reads. Changes made in the control are
        /// never written to the view model.
        /// </summary>
        static (string, bool) Convert8(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.VersionString, true) : default;
        static object __TypedBindingGetSource9(ConfigurationViewModel ViewModel) => ViewModel;
        /// <summary>
        /// For value types the failure case is easy to misread: a null view model yields (false,
        /// false). The first false is only the default, not a real DirectOK value.
        /// </summary>
        static (bool, bool) Convert10(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.DirectOK, true) : default;
        static void ConvertBack10(ConfigurationViewModel ViewModel, bool arg) { if (ViewModel != null) ViewModel.DirectOK = arg; }
        static object __TypedBindingGetSource11(ConfigurationViewModel ViewModel) => ViewModel;
        static (bool, bool) Convert12(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.MailAfterSignOff, true) : default;
        static void ConvertBack12(ConfigurationViewModel ViewModel, bool arg) { if (ViewModel != null) ViewModel.MailAfterSignOff = arg; }
        static object __TypedBindingGetSource13(ConfigurationViewModel ViewModel) => ViewModel;
        /// <summary>
        /// Like the other boolean toggles, this is two-way. The matching setter writes the
        /// control's state straight into SaveMapToKeuringsObject.
        /// </summary>
        static (bool, bool) Convert14(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.SaveMapToKeuringsObject, true) : default;
        static void ConvertBack14(ConfigurationViewModel ViewModel, bool arg) { if (ViewModel != null) ViewModel.SaveMapToKeuringsObject = arg; }
        static object __TypedBindingGetSource15(ConfigurationViewModel ViewModel) => ViewModel;
        static (bool, bool) Convert16(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.AddBOMItemsOnExecuteProposal, true) : default;
        static void ConvertBack16(ConfigurationViewModel ViewModel, bool arg) { if (ViewModel != null) ViewModel.AddBOMItemsOnExecuteProposal = arg; }
        static object __TypedBindingGetSource17(ConfigurationViewModel ViewModel) => ViewModel;
        static (bool, bool) Convert18(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.FileLogging, true) : default;
        static void ConvertBack18(ConfigurationViewModel ViewModel, bool arg) { if (ViewModel != null) ViewModel.FileLogging = arg; }
        static object __TypedBindingGetSource19(ConfigurationViewModel ViewModel) => ViewModel;
        static (bool, bool) Convert20(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.ScrollEffectJumpList, true) : default;
        static void ConvertBack20(ConfigurationViewModel ViewModel, bool arg) { if (ViewModel != null) ViewModel.ScrollEffectJumpList = arg; }
        static object __TypedBindingGetSource21(ConfigurationViewModel ViewModel) => ViewModel;
        static (bool, bool) Convert22(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.LoadObjectsOnSearch, true) : default;
        static void ConvertBack22(ConfigurationViewModel ViewModel, bool arg) { if (ViewModel != null) ViewModel.LoadObjectsOnSearch = arg; }
        static object __TypedBindingGetSource23(ConfigurationViewModel ViewModel) => ViewModel;
        static (bool, bool) Convert24(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.ShowBrandInObjectList, true) : default;
        static void ConvertBack24(ConfigurationViewModel ViewModel, bool arg) { if (ViewModel != null) ViewModel.ShowBrandInObjectList = arg; }
        static object __TypedBindingGetSource25(ConfigurationViewModel ViewModel) => ViewModel;
        static (bool, bool) Convert26(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.ShowSupplierArticleNumberInArticleList, true) : default;
        static void ConvertBack26(ConfigurationViewModel ViewModel, bool arg) { if (ViewModel != null) ViewModel.ShowSupplierArticleNumberInArticleList = arg; }
        static object __TypedBindingGetSource27(ConfigurationViewModel ViewModel) => ViewModel;
        /// <summary>
        /// BarcodeRegex is bound as plain text. Nothing here checks that the entered string is a
        /// valid pattern before the setter stores it.
        /// </summary>
        static (string, bool) Convert28(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.BarcodeRegex, true) : default;
        static void ConvertBack28(ConfigurationViewModel ViewModel, string arg) { if (ViewModel != null) ViewModel.BarcodeRegex = arg; }
        static object __TypedBindingGetSource29(ConfigurationViewModel ViewModel) => ViewModel;
        /// <summary>
        /// The list of tile sources is handed over as the same reference the view model holds. A
        /// list written back through the setter replaces MapTileSources as a whole.
        /// </summary>
        static (List<KnownTileSource>, bool) Convert30(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.MapTileSources, true) : default;
        static void ConvertBack30(ConfigurationViewModel ViewModel, List<KnownTileSource> arg) { if (ViewModel != null) ViewModel.MapTileSources = arg; }
        static object __TypedBindingGetSource31(ConfigurationViewModel ViewModel) => ViewModel;
        /// <summary>
        /// MaptileSource is bound twice, here and in the next pair. Both setters write the same
        /// property, so a change made through either binding becomes the value both read.
        /// </summary>
        static (KnownTileSource, bool) Convert32(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.MaptileSource, true) : default;
        static void ConvertBack32(ConfigurationViewModel ViewModel, KnownTileSource arg) { if (ViewModel != null) ViewModel.MaptileSource = arg; }
        static object __TypedBindingGetSource33(ConfigurationViewModel ViewModel) => ViewModel;
        /// <summary>
        /// This second read of MaptileSource returns the same value as the accessor above. A null
        /// view model gives the enum's default paired with false.
        /// </summary>
        static (KnownTileSource, bool) Convert34(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.MaptileSource, true) : default;
        static void ConvertBack34(ConfigurationViewModel ViewModel, KnownTileSource arg) { if (ViewModel != null) ViewModel.MaptileSource = arg; }
        static object __TypedBindingGetSource35(ConfigurationViewModel ViewModel) => ViewModel;
        /// <summary>
        /// The view choices travel as a List reference, just like the tile sources, and the setter
        /// replaces ServiceOrderListDefaultViews as a whole.
        /// </summary>
        static (List<ServiceOrderListDefaultView>, bool) Convert36(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.ServiceOrderListDefaultViews, true) : default;
        static void ConvertBack36(ConfigurationViewModel ViewModel, List<ServiceOrderListDefaultView> arg) { if (ViewModel != null) ViewModel.ServiceOrderListDefaultViews = arg; }
        static object __TypedBindingGetSource37(ConfigurationViewModel ViewModel) => ViewModel;
        /// <summary>
        /// ServiceOrderListDefaultView also has two bindings, here and in the next pair. Both write
        /// the same property, so the last write wins.
        /// </summary>
        static (ServiceOrderListDefaultView, bool) Convert38(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.ServiceOrderListDefaultView, true) : default;
        static void ConvertBack38(ConfigurationViewModel ViewModel, ServiceOrderListDefaultView arg) { if (ViewModel != null) ViewModel.ServiceOrderListDefaultView = arg; }
        static object __TypedBindingGetSource39(ConfigurationViewModel ViewModel) => ViewModel;
        static (ServiceOrderListDefaultView, bool) Convert40(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.ServiceOrderListDefaultView, true) : default;
        static void ConvertBack40(ConfigurationViewModel ViewModel, ServiceOrderListDefaultView arg) { if (ViewModel != null) ViewModel.ServiceOrderListDefaultView = arg; }
        static object __TypedBindingGetSource41(ConfigurationViewModel ViewModel) => ViewModel;
        /// <summary>
        /// DebugMode is bound twice, here and again further down. Toggling either control sets the
        /// same flag, and both bindings then read the new value.
        /// </summary>
        static (bool, bool) Convert42(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.DebugMode, true) : default;
        static void ConvertBack42(ConfigurationViewModel ViewModel, bool arg) { if (ViewModel != null) ViewModel.DebugMode = arg; }
        static object __TypedBindingGetSource43(ConfigurationViewModel ViewModel) => ViewModel;
        /// <summary>
        /// This command binding has no setter, so the view model's FConnectScannerCommand is only
        /// ever read.
        /// </summary>
        static (ICommand, bool) Convert44(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.FConnectScannerCommand, true) : default;
        static object __TypedBindingGetSource45(ConfigurationViewModel ViewModel) => ViewModel;
        /// <summary>
        /// ClearScannerCommand is read-only as well. Writing back a command from the view is not
        /// supported for either scanner command.
        /// </summary>
        static (ICommand, bool) Convert46(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.ClearScannerCommand, true) : default;
        static object __TypedBindingGetSource47(ConfigurationViewModel ViewModel) => ViewModel;
        /// <summary>
        /// This is the second binding to DebugMode, with the same getter and setter logic as the
        /// first.
        /// </summary>
        static (bool, bool) Convert48(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.DebugMode, true) : default;
        static void ConvertBack48(ConfigurationViewModel ViewModel, bool arg) { if (ViewModel != null) ViewModel.DebugMode = arg; }
        static object __TypedBindingGetSource49(ConfigurationViewModel ViewModel) => ViewModel;
        static (bool, bool) Convert50(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.UseCache, true) : default;
        static void ConvertBack50(ConfigurationViewModel ViewModel, bool arg) { if (ViewModel != null) ViewModel.UseCache = arg; }
        static object __TypedBindingGetSource51(ConfigurationViewModel ViewModel) => ViewModel;
        static (bool, bool) Convert52(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.LogProcessing, true) : default;
        static void ConvertBack52(ConfigurationViewModel ViewModel, bool arg) { if (ViewModel != null) ViewModel.LogProcessing = arg; }
        static object __TypedBindingGetSource53(ConfigurationViewModel ViewModel) => ViewModel;
        /// <summary>
        /// IsDebug has no setter, so its control can only show the value. A null view model gives
        /// (false, false).
        /// </summary>
        static (bool, bool) Convert54(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.IsDebug, true) : default;
        static object __TypedBindingGetSource55(ConfigurationViewModel ViewModel) => ViewModel;
        /// <summary>
        /// OnlineMode is a two-way toggle. Under the shared null rule, a write made while no view
        /// model is attached is dropped.
        /// </summary>
        static (bool, bool) Convert56(ConfigurationViewModel ViewModel) => ViewModel != null ? (ViewModel.OnlineMode, true) : default;
        static void ConvertBack56(ConfigurationViewModel ViewModel, bool arg) { if (ViewModel != null) ViewModel.OnlineMode = arg; }
        /// <summary>
        /// This last source accessor, like the rest, returns the view model unchanged. A null view
        /// model is returned as null.
        /// </summary>
        static object __TypedBindingGetSource57(ConfigurationViewModel ViewModel) => ViewModel;
        #endregion Conversions
    }
}
