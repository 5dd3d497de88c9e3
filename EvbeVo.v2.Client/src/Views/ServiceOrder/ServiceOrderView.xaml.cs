/*
 * Shows a service order page whose category list lays out each item in code as a two-column grid.
 * The constructor loads the markup, then gives the list a template that calls LoadDataTemplate for
 * each item.
 */
namespace EvbeVo.v2.Client.Views.ServiceOrder
{
    using EvbeVo.v2.Client.ViewModels.ServiceOrder;
    using Xamarin.Forms;

    /// <summary>
    /// Service Order View.
    /// </summary>
    public partial class ServiceOrderView : ContentPage
    {
        public ServiceOrderView()
        {
            // Must run first: it creates CategorieItemsView from the markup, and the next line
            // uses it.
            InitializeComponent();
            // The category rows are built in code, two to a row of the grid layout.
            CategorieItemsView.ItemTemplate = new DataTemplate(LoadDataTemplate);
        }

        /********************************** methods **********************************/
        private object LoadDataTemplate()
        {
            var grid = new Grid();
            // Star widths 8 and 2 split the row 80/20, so a 300-unit row gives the name 240 and
            // the frequency 60.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            var categorieLabel = new Label();
            // Binds against each item's context; nameof keeps the path in step if the property is
            // renamed.
            categorieLabel.SetBinding(Label.TextProperty, nameof(ServiceOrderCategorieItem.CategorieNaam));
            Grid.SetColumn(categorieLabel, 0);
            grid.Children.Add(categorieLabel);

            var frequentieLabel = new Label();
            frequentieLabel.SetBinding(Label.TextProperty, nameof(ServiceOrderCategorieItem.Frequentie));
            Grid.SetColumn(frequentieLabel, 1);
            grid.Children.Add(frequentieLabel);

            // Each call builds a new grid, so every item gets its own labels.
            return grid;
        }
    }
}
