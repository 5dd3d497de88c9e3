using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.KeuringsResultaat;

public partial class KeuringsResultaatView : ContentPage
{
    /// <summary>
    /// Attached property that lets each picker's display member come from the binding context; its
    /// change handler turns the path into the picker's ItemDisplayBinding.
    /// </summary>
    private static readonly BindableProperty DisplayMemberPathProperty =
        BindableProperty.CreateAttached("DisplayMemberPath", typeof(string), typeof(KeuringsResultaatView), null,
            propertyChanged: OnDisplayMemberPathChanged);

    private Label InspectionLabel;

    public KeuringsResultaatView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        var statusIcon = new Label { FontSize = 28, VerticalOptions = LayoutOptions.Center };
        statusIcon.SetBinding(Label.TextProperty, "StatusIcon");
        statusIcon.SetBinding(Label.TextColorProperty, "StatusIconColor");

        var objectDescription = new Label { FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
        objectDescription.SetBinding(Label.TextProperty, "ObjectDescription");

        var statusTap = new TapGestureRecognizer();
        statusTap.SetBinding(TapGestureRecognizer.CommandProperty, "TapCommand");
        var header = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Children = { statusIcon, objectDescription }
        };
        header.GestureRecognizers.Add(statusTap);

        InspectionLabel = new Label { Text = "Keuringstype" };
        var inspectionTypeSection = new StackLayout
        {
            Children = { InspectionLabel, CreatePicker("InspectionTypes", "SelectedInspectionType") }
        };
        inspectionTypeSection.SetBinding(VisualElement.IsVisibleProperty, "ShowNextInspectionDate");

        var statusSection = new StackLayout
        {
            Children = { new Label { Text = "Status" }, CreatePicker("InspectionStatuses", "SelectedInspectionStatus") }
        };

        var followUpSection = new StackLayout
        {
            Children = { new Label { Text = "Vervolgactie" }, CreatePicker("VervolgAktieList", "SelectedVervolgActie") }
        };

        var temporaryReplacement = new SfCheckBox { Text = "Tijdelijke vervanging" };
        temporaryReplacement.SetBinding(SfCheckBox.IsCheckedProperty, "CurrentKeuringsResultaat.TijdelijkeVervanging", BindingMode.TwoWay);

        var nextDateEntry = new Label { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
        nextDateEntry.SetBinding(Label.TextProperty, "NextInspectionDateEntry");
        var openDateTap = new TapGestureRecognizer();
        openDateTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenDatePickerCommand");
        nextDateEntry.GestureRecognizers.Add(openDateTap);

        var resetDateButton = new Button { Text = "Wissen" };
        resetDateButton.SetBinding(Button.CommandProperty, "ResetDatePickerCommand");

        var nextDatePicker = new DatePicker();
        nextDatePicker.SetBinding(DatePicker.DateProperty, "NextInspectionDate", BindingMode.TwoWay);
        nextDatePicker.SetBinding(VisualElement.IsVisibleProperty, "PickerIsOpen", BindingMode.TwoWay);

        var nextDateSection = new StackLayout
        {
            Children =
            {
                new Label { Text = "Volgende keuringsdatum" },
                new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { nextDateEntry, resetDateButton }
                },
                nextDatePicker
            }
        };
        nextDateSection.SetBinding(VisualElement.IsVisibleProperty, "ShowNextInspectionDate");

        var hintsButton = new Button { Text = "Hints" };
        hintsButton.SetBinding(Button.CommandProperty, "ShowHints");

        var hints = new Label { Text = "Kies het keuringstype, de status en de vervolgactie." };
        hints.SetBinding(VisualElement.IsVisibleProperty, "HintsVisible", BindingMode.TwoWay);

        var form = new StackLayout
        {
            Padding = 10,
            Children =
            {
                header,
                inspectionTypeSection,
                statusSection,
                followUpSection,
                temporaryReplacement,
                nextDateSection,
                hintsButton,
                hints
            }
        };

        var viewOnlyTrigger = new DataTrigger(typeof(StackLayout)) { Binding = new Binding("ViewOnly"), Value = true };
        viewOnlyTrigger.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = false });
        form.Triggers.Add(viewOnlyTrigger);

        var tabView = new SfTabView();
        tabView.Items.Add(new SfTabItem { Title = "Resultaat", Content = new ScrollView { Content = form } });
        tabView.SetBinding(SfTabView.SelectedIndexProperty, "CurrentPageIndex", BindingMode.TwoWay);

        Content = tabView;
    }

    private static Picker CreatePicker(string itemsPath, string selectedPath)
    {
        var picker = new Picker();
        picker.SetBinding(Picker.ItemsSourceProperty, itemsPath);
        picker.SetBinding(Picker.SelectedItemProperty, selectedPath, BindingMode.TwoWay);
        // Binds to the view model's DescriptionProperty value, so the shown member can vary per
        // context.
        picker.SetBinding(DisplayMemberPathProperty, "DescriptionProperty");
        return picker;
    }

    private static void OnDisplayMemberPathChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null or empty path leaves the existing ItemDisplayBinding unchanged.
        if (bindable is Picker picker && newValue is string path && path.Length > 0)
        {
            picker.ItemDisplayBinding = new Binding(path);
        }
    }
}
