/*
 * Builds two item templates in code for the inspection result page, each binding its controls by
 * property name to a list item object. A finding image cell overlays a semi-transparent title bar
 * on a stretched image. A part request history entry stacks an "article number - quantity" header
 * above the description.
 */
using EvbeVo.v2.Client.BusinessLogic.Datamodels;
using EvbeVo.v2.Client.ViewModels.KeuringsResultaat;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.KeuringsResultaat
{
    public partial class KeuringsResultaatView : ContentPage
    {
        private static object CreateBevindingImageCell()
        {
            // AspectFill scales the image to cover the whole cell and crops any overflow, so no
            // letterbox bands show around the title bar.
            var image = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // nameof keeps the binding path matched to the property if it is renamed.
            image.SetBinding(Image.SourceProperty, nameof(BevindingListItem.Image));

            var titleLabel = new Label
            {
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(20d, 0d, 0d, 0d),
                HorizontalTextAlignment = TextAlignment.Start
            };
            titleLabel.SetBinding(Label.TextProperty, nameof(BevindingListItem.ImageTitle));

            // Opacity 0.75 fades the whole bar, label text included. The Color arguments are red,
            // green, blue and alpha, so equal channels of about 0.804 give an opaque light gray.
            var titleGrid = new Grid
            {
                VerticalOptions = LayoutOptions.End,
                ColumnSpacing = 0d,
                Opacity = 0.75,
                BackgroundColor = new Color(0.8039215803146362, 0.8039215803146362, 0.8039215803146362, 1d),
                MinimumHeightRequest = 30d
            };
            titleGrid.Children.Add(titleLabel);

            var grid = new Grid
            {
                RowSpacing = 0d,
                ColumnSpacing = 0d
            };
            // Neither child gets a row or column, so both sit in cell 0,0. The title bar is added
            // second, so it draws over the image, and its End alignment pins it to the bottom.
            grid.Children.Add(image);
            grid.Children.Add(titleGrid);

            return new ViewCell { View = grid };
        }

        private static object CreatePartRequestHistoryItem()
        {
            var artikelNummerLabel = new Label();
            artikelNummerLabel.SetBinding(Label.TextProperty, nameof(PartRequestHistoryObject.ArtikelNummer));

            var separatorLabel = new Label { Text = " - " };

            var aantalLabel = new Label();
            aantalLabel.SetBinding(Label.TextProperty, nameof(PartRequestHistoryObject.Aantal));

            var headerLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            headerLayout.Children.Add(artikelNummerLabel);
            headerLayout.Children.Add(separatorLabel);
            headerLayout.Children.Add(aantalLabel);

            var omschrijvingLabel = new Label();
            omschrijvingLabel.SetBinding(Label.TextProperty, nameof(PartRequestHistoryObject.ArtikelOmschrijving));

            var layout = new StackLayout();
            layout.Children.Add(headerLayout);
            layout.Children.Add(omschrijvingLabel);

            // The layout is returned as is, with no cell around it, unlike the image template.
            return layout;
        }
    }
}
