/*
 * Builds the inspection-result page in code as a four-tab view whose controls bind by path to the
 * binding context, a KeuringsResultaatViewModel. InitializeComponent assembles the result form,
 * checklist, findings and article carts, and disables each tab's content while ViewOnly is true.
 * Pickers come from CreatePicker, whose display-member binding feeds OnDisplayMemberPathChanged.
 */
using EvbeVo.v2.Client.ViewModels.KeuringsResultaat;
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

    /// <summary>
    /// Tabs are added in order, so CurrentPageIndex 0 selects Resultaat and 3 selects Artikelen,
    /// both ways.
    /// </summary>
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
        // A picked date goes through SetNextInspectionDateCommand, which refreshes the date shown above.
        nextDatePicker.DateSelected += (sender, e) => (BindingContext as KeuringsResultaatViewModel)?.SetNextInspectionDateCommand.Execute(null);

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

        // The remarks the hints and the checklist actions are written into.
        var remarks = new Editor { AutoSize = EditorAutoSizeOption.TextChanges, Placeholder = "Opmerkingen" };
        remarks.SetBinding(Editor.TextProperty, "Opmerkingen", BindingMode.TwoWay);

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
                hints,
                remarks
            }
        };

        var viewOnlyTrigger = new DataTrigger(typeof(StackLayout)) { Binding = new Binding("ViewOnly"), Value = true };
        viewOnlyTrigger.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = false });
        form.Triggers.Add(viewOnlyTrigger);

        // Page 1: the checklist (its own view, located for the checklist view model) and the
        // additional actions that can be added to it.
        var checklist = new ContentView { VerticalOptions = LayoutOptions.FillAndExpand };
        checklist.SetBinding(Caliburn.Micro.Xamarin.Forms.View.ModelProperty, "KeuringsResultaatChecklistViewModel");
        var additionalActionsButton = new Button { Text = "Extra handelingen" };
        additionalActionsButton.SetBinding(Button.CommandProperty, "AddAdditionalActionToCheckListCommand");
        var checklistPage = new StackLayout { Children = { checklist, additionalActionsButton } };

        // Page 2: the findings with their photos; a tapped finding offers its menu.
        var bevindingen = new ListView { HasUnevenRows = true, RowHeight = 200, ItemTemplate = new DataTemplate(CreateBevindingImageCell) };
        bevindingen.SetBinding(ListView.ItemsSourceProperty, "Bevindingen");
        bevindingen.ItemTapped += (sender, e) => (BindingContext as KeuringsResultaatViewModel)?.OpenLongMenu(sender);
        var newBevindingButton = new Button { Text = "Nieuwe bevinding" };
        newBevindingButton.SetBinding(Button.CommandProperty, "NewBevindingCommand");
        var photoButton = new Button { Text = "Foto" };
        photoButton.SetBinding(Button.CommandProperty, "PickPhotoCommand");
        var bevindingenPage = new StackLayout
        {
            Children = { new StackLayout { Orientation = StackOrientation.Horizontal, Children = { newBevindingButton, photoButton } }, bevindingen }
        };

        // Page 3: the two carts, the replaced parts and the advised parts, each with the button
        // that opens the articles for it.
        var vervangen = new ContentView();
        vervangen.SetBinding(Caliburn.Micro.Xamarin.Forms.View.ModelProperty, "VervangenShoppingCartViewModel");
        var articlesButton = new Button { Text = "Artikelen" };
        articlesButton.SetBinding(Button.CommandProperty, "ArticlesCommand");
        var advies = new ContentView();
        advies.SetBinding(Caliburn.Micro.Xamarin.Forms.View.ModelProperty, "AdviesShoppingCartViewModel");
        var adviceArticlesButton = new Button { Text = "Adviesartikelen" };
        adviceArticlesButton.SetBinding(Button.CommandProperty, "AdviceArticlesCommand");
        var articlesPage = new StackLayout { Children = { vervangen, articlesButton, advies, adviceArticlesButton } };

        foreach (var page in new View[] { checklistPage, bevindingenPage, articlesPage })
        {
            var trigger = new DataTrigger(typeof(StackLayout)) { Binding = new Binding("ViewOnly"), Value = true };
            trigger.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = false });
            page.Triggers.Add(trigger);
        }

        var tabView = new SfTabView();
        tabView.Items.Add(new SfTabItem { Title = "Resultaat", Content = new ScrollView { Content = form } });
        tabView.Items.Add(new SfTabItem { Title = "Checklist", Content = checklistPage });
        tabView.Items.Add(new SfTabItem { Title = "Bevindingen", Content = bevindingenPage });
        tabView.Items.Add(new SfTabItem { Title = "Artikelen", Content = articlesPage });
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

    /// <summary>
    /// For example, a DescriptionProperty of "Name" shows each item by its Name value.
    /// </summary>
    private static void OnDisplayMemberPathChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null or empty path leaves the existing ItemDisplayBinding unchanged.
        if (bindable is Picker picker && newValue is string path && path.Length > 0)
        {
            picker.ItemDisplayBinding = new Binding(path);
        }
    }
}
