/*
 * A list cell that passes gestures on its content to a relay exposed by the item it is bound to.
 */
namespace EvbeVo.v2.Client.Views.KeuringsObject
{
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class KenmerkItemViewCell : global::Xamarin.Forms.ViewCell
    {

        public KenmerkItemViewCell ()
        {
            InitializeComponent ();
        }
        void GesturesContentView_GestureRecognized (object sender, EvbeVo.v2.Client.Controls.GestureResult e) {
            // Resolved at runtime, so the bound item must be non-null and have a GestureRelay
            // member.
            object vm = ((dynamic)this.BindingContext).GestureRelay;
            // A null relay means the gesture is ignored; otherwise the relay gets the gesture type
            // and the item.
            if (vm != null) {
                ((dynamic)vm).Invoke (e.GestureType, this.BindingContext);
            }
        }
	}
}
