/*
 * Hosts the action sheet built by TALNOFENActionSheetBuilder in an AppCompat dialog fragment and
 * adjusts its window before it appears.
 */
using Acr.UserDialogs;
using Acr.UserDialogs.Fragments;
using Android.App;
using Android.Transitions;
using Android.Views;
using AndroidX.Fragment.App;
using ActionSheetOption = Acr.UserDialogs.ActionSheetOption;

namespace EvbeVo.v2.Client.Android
{
    public class TALNOFENActionSheetAppCompatDialogFragment : ActionSheetAppCompatDialogFragment
    {
        protected override Dialog CreateDialog(ActionSheetConfig config)
        {
            return new TALNOFENActionSheetBuilder().Build(AppCompatActivity, config);
        }

        public override void OnStart()
        {
            // The animation, the enter transition and the dim are changed before base.OnStart,
            // which shows the dialog.
            Window window = Dialog.Window;
            window.DecorView.Animation = null;
            window.EnterTransition = null;
            window.SetDimAmount(0.2f);

            base.OnStart();
        }
}
}
