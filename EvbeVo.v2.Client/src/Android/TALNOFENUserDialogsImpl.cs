/*
 * Routes Acr.UserDialogs action sheets and prompts to this app's builders, through dialog
 * fragments when the top activity is an AppCompatActivity and directly otherwise.
 */
using System;
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using Acr.UserDialogs;

namespace EvbeVo.v2.Client.Android
{
    public class TALNOFENUserDialogsImpl : UserDialogsImpl
    {
        public TALNOFENUserDialogsImpl(Func<Activity> getTopActivity) : base(getTopActivity)
        {
        }

        public override IDisposable ActionSheet(ActionSheetConfig config)
        {
            var activity = TopActivityFunc();

            if (activity is AppCompatActivity appCompatActivity)
            {
                // UseBottomSheet picks the library's bottom-sheet fragment; otherwise the custom
                // fragment builds the dialog.
                return config.UseBottomSheet
                    ? ShowDialog<Acr.UserDialogs.Fragments.BottomSheetDialogFragment, ActionSheetConfig>(appCompatActivity, config)
                    : ShowDialog<TALNOFENActionSheetAppCompatDialogFragment, ActionSheetConfig>(appCompatActivity, config);
            }

            // Other activities get the platform-activity Build overload, and the dialog is shown
            // without a fragment.
            return Show(activity, () => new TALNOFENActionSheetBuilder().Build(activity, config));
        }

        public override IDisposable Prompt(PromptConfig config)
        {
            var activity = TopActivityFunc();

            if (activity is AppCompatActivity appCompatActivity)
            {
                return ShowDialog<TALNOFENPromptAppCompatDialogFragment, PromptConfig>(appCompatActivity, config);
            }

            return Show(activity, () => new TALNOFENPromptBuilder().Build(activity, config));
        }
    }
}
