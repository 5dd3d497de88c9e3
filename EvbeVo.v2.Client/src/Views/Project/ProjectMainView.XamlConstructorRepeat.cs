/*
 * Builds a page whose layout comes from its XAML and supplies a row template for showing workshift
 * activities. The template factory calls CreateActivityLabel once per column, placing start time,
 * stop time and total time side by side in a one-row grid.
 */
using EvbeVo.v2.Client.BusinessLogic.Shared.Datamodels;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.ViewModels.Helpers;
using EvbeVo.v2.Client.ViewModels.Project;
using Syncfusion.DataSource;
using Syncfusion.DataSource.Extensions;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Property = EvbeVo.v2.Client.Localization.Resources.Property;

namespace EvbeVo.v2.Client.Views.Project
{
    public partial class ProjectMainView : ContentPage
    {
        public ProjectMainView()
        {
            // LoadFromXaml parses this page's embedded XAML and applies it to this instance,
            // creating the elements declared there.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ProjectMainView));
        }

        private static DataTemplate CreateWorkshiftActivityItemTemplate()
        {
            // The lambda runs once for each row created, so every row gets its own grid and labels
            // instead of sharing one instance.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // Each of the three columns is a fixed 80 units wide, 240 in total.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

                grid.Children.Add(CreateActivityLabel(nameof(WorkshiftActivityListModel.StartTimeTimestamp), 0));
                grid.Children.Add(CreateActivityLabel(nameof(WorkshiftActivityListModel.StopTimeTimestamp), 1));
                grid.Children.Add(CreateActivityLabel(nameof(WorkshiftActivityListModel.TotalTime), 2));

                return grid;
            });
        }

        private static Label CreateActivityLabel(string bindingPath, int column)
        {
            var label = new Label
            {
                TextColor = Color.Black,
                FontSize = 15
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            // The binding path is resolved against whatever BindingContext the row receives.
            label.SetBinding(Label.TextProperty, bindingPath);
            return label;
        }
    }
}
