/*
 * Turns an ActionSheetConfig into an AlertDialog, with one overload for platform activities and
 * one for AppCompat activities, both built the same way. Each puts the title in a centered bold
 * custom view. It lists the options through the icon adapter when the config or any option has an
 * icon, and as plain text items otherwise. Destructive maps to the negative button and Cancel to
 * the neutral one, and every tap runs the matching Action if it has one.
 */
using System.Linq;
using Acr.UserDialogs;
using Acr.UserDialogs.Builders;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using ActionSheetOption = Acr.UserDialogs.ActionSheetOption;

namespace EvbeVo.v2.Client.Android
{
    public class TALNOFENActionSheetBuilder : ActionSheetBuilder
    {
        public global::Android.App.Dialog Build(global::Android.App.Activity activity, ActionSheetConfig config)
        {
            // The config's AndroidStyleId wins; without it the fixed style resource id is used.
            global::Android.App.AlertDialog.Builder builder = new global::Android.App.AlertDialog.Builder(
                activity,
                config.AndroidStyleId ?? 2131755019
            ).SetTitle(config.Title);

            TextView textView = new TextView(builder.Context)
            {
                Text = config.Title,
                TextSize = 16,
                TextAlignment = TextAlignment.Center,
                Typeface = global::Android.Graphics.Typeface.DefaultBold
            };
            textView.SetTextColor(global::Android.Graphics.Color.DarkGray);
            textView.SetPadding(30, 20, 20, 5);

            // The custom title view takes the place of the title set on the builder just above.
            builder.SetCustomTitle(textView);

            // A config-level ItemIcon is enough to choose the adapter, even if no option has its
            // own icon.
            if (config.ItemIcon != null || config.Options.Any(x => x.ItemIcon != null))
            {
                var adapter = new TALNOFENActionSheetListAdapter(activity, global::Android.Resource.Layout.SelectDialogItem, global::Android.Resource.Id.Text1, config);
                builder.SetAdapter(adapter, (s, a) =>
                {
                    // a.Which is the tapped row; the adapter is built from config.Options in the
                    // same order, so it indexes the option directly.
                    config.Options[a.Which].Action?.Invoke();
                });
            }
            else
            {
                // Without icons the rows are just the option texts, indexed the same way as
                // config.Options.
                var optionNames = config.Options.Select(x => x.Text).ToArray();
                builder.SetItems(optionNames, (s, args) =>
                {
                    config.Options[args.Which].Action?.Invoke();
                });
            }

            if (config.Destructive != null)
            {
                // Alert buttons dismiss the dialog after their handler runs, so an Action of null
                // just closes it.
                builder.SetNegativeButton(config.Destructive.Text,
                    (s, a) => config.Destructive.Action?.Invoke()
                );
            }

            if (config.Cancel != null)
            {
                builder.SetNeutralButton(config.Cancel.Text,
                    (s, a) => config.Cancel.Action?.Invoke()
                );
            }

            return builder.Create();
        }

        public global::Android.App.Dialog Build(AppCompatActivity activity, ActionSheetConfig config)
        {
            // Same steps as the overload above, using the AndroidX AlertDialog builder for
            // AppCompat activities.
            AlertDialog.Builder builder = new AlertDialog.Builder(
                activity,
                config.AndroidStyleId ?? 2131755019
            ).SetTitle(config.Title);

            TextView textView = new TextView(builder.Context)
            {
                Text = config.Title,
                TextSize = 16,
                TextAlignment = TextAlignment.Center,
                Typeface = global::Android.Graphics.Typeface.DefaultBold
            };

            textView.SetTextColor(global::Android.Graphics.Color.DarkGray);
            textView.SetPadding(30, 20, 20, 5);

            builder.SetCustomTitle(textView);

            if (config.ItemIcon != null || config.Options.Any(x => x.ItemIcon != null))
            {
                var adapter = new TALNOFENActionSheetListAdapter(activity, global::Android.Resource.Layout.SelectDialogItem, global::Android.Resource.Id.Text1, config);
                builder.SetAdapter(adapter, (s, a) =>
                {
                    config.Options[a.Which].Action?.Invoke();
                });
            }
            else
            {
                var optionNames = config.Options.Select(x => x.Text).ToArray();
                builder.SetItems(optionNames, (s, args) =>
                {
                    config.Options[args.Which].Action?.Invoke();
                });
            }

            if (config.Destructive != null)
            {
                builder.SetNegativeButton(config.Destructive.Text,
                    (s, a) => config.Destructive.Action?.Invoke()
                );
            }

            if (config.Cancel != null)
            {
                builder.SetNeutralButton(config.Cancel.Text,
                    (s, a) => config.Cancel.Action?.Invoke()
                );
            }

            return builder.Create();
        }
    }
}
