/*
 * Builds code-defined Xamarin.Forms bindings for the page: a path binding to
 * ParentObjectListItem.LokatiePad and a template that shows each Keuzelijst item's Omschrijving as
 * black label text.
 */
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.ViewModels.KeuringsObject;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.KeuringsObject
{
    public partial class KeuringsObjectView : ContentPage
    {
        private static Binding CreateLokatiePadBinding()
        {
            return new Binding(nameof(ParentObjectListItem.LokatiePad));
        }

        private static DataTemplate CreateKeuzelijstItemTemplate()
        {
            // The factory runs once per shown item, so each item gets its own Label, bound against
            // that item.
            return new DataTemplate(() =>
            {
                var label = new Label();
                label.SetBinding(Label.TextProperty, nameof(Keuzelijst.Omschrijving));
                label.TextColor = Color.Black;
                return label;
            });
        }
    }
}
