/*
 * Partial page class whose constructor loads the compiled XAML and whose helper builds an item
 * template showing Nummer and Omschrijving side by side above LokatiePad.
 */
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.ViewModels.KeuringsObject;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.KeuringsObject
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KeuringsObjectView : ContentPage
    {
        public KeuringsObjectView()
        {
            this.InitializeComponent();
        }        

        /// <summary>
        /// ParentObjects has no initializer, so it stays null until something assigns it.
        /// </summary>
        public class RenderedParents
        {
            public List<ParentObjectListItem> ParentObjects;
        }

        private static DataTemplate CreateParentObjectTemplate()
        {
            // The factory runs once per displayed item, so each item gets its own controls; the
            // bindings resolve by property name against that item.
            return new DataTemplate(() =>
            {
                var nummerLabel = new Label();
                nummerLabel.SetBinding(Label.TextProperty, "Nummer");

                var omschrijvingLabel = new Label();
                omschrijvingLabel.SetBinding(Label.TextProperty, "Omschrijving");

                var header = new StackLayout { Orientation = StackOrientation.Horizontal };
                header.Children.Add(nummerLabel);
                header.Children.Add(omschrijvingLabel);

                var lokatiePadLabel = new Label();
                lokatiePadLabel.SetBinding(Label.TextProperty, "LokatiePad");

                // Vertical outer layout places the location path below the number/description row.
                var layout = new StackLayout();
                layout.Children.Add(header);
                layout.Children.Add(lokatiePadLabel);
                return layout;
            });
        }
    }
}
