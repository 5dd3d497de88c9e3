/*
 * Code-behind page that sets up two XAML-declared swipeable data grids from the device's screen
 * width.
 */
using System;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.ServiceOrder
{
    public partial class ServiceOrderCountView : ContentPage
    {
        public ServiceOrderCountView()
        {
            // Must run first, because it creates both grids from the XAML that the lines below
            // configure.
            InitializeComponent();

            MateriaalDataGrid.SwipeOffset = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Width);
            // A swipe must travel 90% of the display width, e.g. 1080 gives 972.
            MateriaalDataGrid.SwipeThreshold = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Width * 0.9);
            MateriaalDataGrid.SwitchColumnOnSwiping = true;
            MateriaalDataGrid.ColumnSizer = ColumnSizer.Star;

            // Same swipe and column settings as the materiaal grid.
            DetailDataGrid.SwipeOffset = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Width);
            DetailDataGrid.SwipeThreshold = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Width * 0.9);
            DetailDataGrid.SwitchColumnOnSwiping = true;
            DetailDataGrid.ColumnSizer = ColumnSizer.Star;
        }
    }
}
