/*
 * Feeds action-sheet options to an AlertDialog list and adds a left icon to each row's text view.
 */
using System.Linq;
using Acr.UserDialogs;
using Android.Content;
using Android.Widget;
using ActionSheetOption = Acr.UserDialogs.ActionSheetOption;


namespace EvbeVo.v2.Client.Android
{
    public class TALNOFENActionSheetListAdapter : ArrayAdapter<ActionSheetOption>
    {
        private readonly ActionSheetConfig config;

        public bool AddMarginForImage { get; set; } = true;

        public TALNOFENActionSheetListAdapter(Context context, int resource, int textViewResourceId, ActionSheetConfig config)
            : base(context, resource, textViewResourceId, config.Options)
        {
            this.config = config;
        }

        public override global::Android.Views.View GetView(int position, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent)
        {
            var view = base.GetView(position, convertView, parent);

            var textView = view.FindViewById<TextView>(global::Android.Resource.Id.Text1);
            var option = config.Options.ElementAt(position);
            textView.Text = option.Text;

            // An option without an icon gets a placeholder icon name so that every row loads a
            // drawable; this writes into the shared config, so later calls and later uses of the
            // option see it.
            if (option.ItemIcon == null)
            {
                option.ItemIcon = "fas-empty";
            }

            var drawable = IconImageLoader.Load(option.ItemIcon);

            textView.SetCompoundDrawablesWithIntrinsicBounds(drawable, null, null, null);

            if (AddMarginForImage)
            {
                // Puts 10 dp between icon and text, rounded to the nearest px: density 2.625 gives
                // 26.25 + 0.5 = 26.75, truncated to 26.
                var padding = (int)(10 * parent.Context.Resources.DisplayMetrics.Density + 0.5f);
                textView.CompoundDrawablePadding = padding;
            }

            return view;
        }
    }
}
