/*
 * Wraps another IUserDialogs implementation and passes every dialog call through to it, except
 * action sheets, which are adjusted first. An action sheet config is turned into a
 * TALNOFENActionSheetConfig. Its options' commands are wrapped so that OnAny runs after any
 * option, and OnCancel is attached to the cancel option. The device's dialog style and an empty
 * item icon are filled in before the config goes to the wrapped implementation. ActionSheetAsync
 * builds such a config whose options complete a TaskCompletionSource, so a callback-based sheet
 * becomes an awaitable string.
 */
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Localization;
using Caliburn.Micro;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.BusinessLogic.Dialogs
{
    public class TALNOFENActionSheet : IAPKUserDialogs
    {
        /// <summary>
        /// The wrapped implementation given to the constructor; every dialog is finally shown
        /// through it.
        /// </summary>
        private IUserDialogs bImpl;

        public TALNOFENActionSheet(IUserDialogs BaseImpl)
        {
            bImpl = BaseImpl;
        }

        /// <summary>
        /// Changes the passed config in place, so passing the same config object twice wraps the
        /// option commands twice and OnAny then runs once per wrapping.
        /// </summary>
        public IDisposable ActionSheet(TALNOFENActionSheetConfig config)
        {



            if (config.Cancel != null)
            {
                // An option's Action runs its Command first and AfterAction second, so OnCancel
                // fires after the cancel option's own command.
                config.Cancel.AfterAction = config.OnCancel;
            }


            if (config.OnAny != null)
            {
                foreach (var item in config.Options)
                {

                    // The current command is captured per option; the replacement must call this
                    // captured value, not item.Command, or it would call itself.
                    var origCommand = item.Command;
                    // The option's Action reads Command at tap time, so replacing the property is
                    // enough to chain. A tap runs the original command if CanExecute(null) is
                    // true, then OnAny under the same check; either may be null.
                    item.Command = new Command(() =>
                    {
                        if (origCommand?.CanExecute(null) ?? false)
                            origCommand?.Execute(null);

                        if (config.OnAny?.CanExecute(null) ?? false)
                            config.OnAny?.Execute(null);
                    });
                }
            }


            // A null or zero style id counts as unset and is replaced by the app-wide dialog style
            // from the device service.
            if (config.AndroidStyleId == null || config.AndroidStyleId == 0) config.AndroidStyleId = IoC.Get<IDevice>().AppDialogStyleId;
            // Clears any icon set on the config or copied from a plain config.
            config.ItemIcon = "";

            // Assigning the property to itself reruns its setter, which rebuilds base.Options as a
            // fresh copy of the custom list.
            config.Options = config.Options;

            if (config.AndroidStyleId == null || config.AndroidStyleId == 0) config.AndroidStyleId = IoC.Get<IDevice>().AppDialogStyleId;


            // Reruns the setter so that base.Cancel holds the same object as Cancel.
            config.Cancel = config.Cancel;

            // When no destructive option is set, a copy of the cancel option with its text cleared
            // takes that slot.
            if (config.Destructive == null && config.Cancel != null)
            {
                // The clone keeps the original's Action delegate, which closes over the cancel
                // option, so tapping it runs the cancel option's Command and AfterAction,
                // including OnCancel.
                config.Destructive = (ActionSheetOption)config.Cancel.Clone();
                config.Destructive.Text = null;

            }


            // Code that sees the config as ActionSheetConfig reads the base Options and Cancel,
            // which the hiding setters keep in step.
            return bImpl.ActionSheet(config);
        }

        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            // Converts a plain config so that its options and cancel become
            // CustomActionSheetOption instances and take the same path.
            return (ActionSheet(new TALNOFENActionSheetConfig(config)));
        }

        /// <summary>
        /// Resolves with the text of the tapped choice; a null title leaves the config's default
        /// title.
        /// </summary>
        public async Task<string> ActionSheetAsync(string title, string cancel, string destructive,
            CancellationToken? cancelToken = null, params string[] buttons)
        {
            var tcs = new TaskCompletionSource<string>();
            var config = new TALNOFENActionSheetConfig();
            if (title != null)
                config.Title = title;

            // The cancel text is required; null throws before any sheet is shown.
            if (cancel == null)
                throw new ArgumentException("You must have a cancel option for the async version");
            // The cancel command and OnCancel both set the cancel text and run one after the
            // other; TrySetResult makes the second call a no-op.
            config.SetCancel(cancel, () => tcs.TrySetResult(cancel));
            config.OnCancel = new Command(() => tcs.TrySetResult(cancel));

            if (destructive != null)
                config.SetDestructive(destructive, () => tcs.TrySetResult(destructive));

            // Each button completes the task with its own text; a null buttons array leaves
            // Options null.
            config.Options = buttons?
                .Select(btn => new CustomActionSheetOption(btn, new Command(() => tcs.SetResult(btn))))
                .ToList();

            var actionSheetDisposable = ActionSheet(config);
            // When a token is given, cancelling it disposes the sheet handle.
            var reg = cancelToken?.Register(actionSheetDisposable.Dispose);

            var result = await tcs.Task;

            // Unregisters from the token once a result is known, so a later cancellation no longer
            // touches the handle.
            reg?.Dispose();

            return result;
        }


        #region unchanged

        /// <summary>
        /// Each member in this region forwards its arguments unchanged to the wrapped
        /// implementation and returns its result.
        /// </summary>
        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            return(this.bImpl.Alert(message, title, okText));
        }

        public IDisposable Alert(AlertConfig config)
        {
            return bImpl.Alert(config);
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            return bImpl.AlertAsync(message, title, okText, cancelToken);
        }

        public Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null)
        {
            return bImpl.AlertAsync(config, cancelToken);
        }


        public IDisposable Confirm(ConfirmConfig config)
        {
            return bImpl.Confirm(config);
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null,
                                       CancellationToken? cancelToken = null)
        {
            return bImpl.ConfirmAsync(message, title, okText, cancelText, cancelToken);
        }

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            return bImpl.ConfirmAsync(config, cancelToken);
        }


        public IDisposable DatePrompt(DatePromptConfig config)
        {
            return bImpl.DatePrompt(config);
        }

        public Task<DatePromptResult> DatePromptAsync(DatePromptConfig config, CancellationToken? cancelToken = null)
        {
            return bImpl.DatePromptAsync(config, cancelToken);
        }

        public Task<DatePromptResult> DatePromptAsync(string title = null, DateTime? selectedDate = null, CancellationToken? cancelToken = null)
        {
            return bImpl.DatePromptAsync(title, selectedDate, cancelToken);
        }


        public void HideLoading()
        {
            bImpl.HideLoading();
        }

        public IProgressDialog Loading(string title = null,
                                       Action onCancel = null,
                                       string cancelText = null,
                                       bool show = true,
                                       MaskType? maskType = null)
        {
            return bImpl.Loading(title, onCancel, cancelText, show, maskType);
        }


        public IDisposable Login(LoginConfig config)
        {
            return bImpl.Login(config);
        }

        public Task<LoginResult> LoginAsync(string title = null, string message = null, CancellationToken? cancelToken = null)
        {
            return bImpl.LoginAsync(title, message, cancelToken);
        }

        public Task<LoginResult> LoginAsync(LoginConfig config, CancellationToken? cancelToken = null)
        {
            return bImpl.LoginAsync(config, cancelToken);
        }


        public IProgressDialog Progress(ProgressDialogConfig config)
        {
            return bImpl.Progress(config);
        }

        public IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            return bImpl.Progress(title, onCancel, cancelText, show, maskType);
        }

        public IDisposable Prompt(PromptConfig config)
        {
            return bImpl.Prompt(config);
        }

        public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null,
            string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null)
        {
            return bImpl.PromptAsync(message, title, okText, cancelText, placeholder, inputType, cancelToken);
        }

        public Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            return bImpl.PromptAsync(config, cancelToken);
        }


        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            bImpl.ShowLoading(title, maskType);
        }

        public IDisposable TimePrompt(TimePromptConfig config)
        {
            return bImpl.TimePrompt(config);
        }

        public Task<TimePromptResult> TimePromptAsync(TimePromptConfig config, CancellationToken? cancelToken = null)
        {
            return bImpl.TimePromptAsync(config, cancelToken);
        }

        public Task<TimePromptResult> TimePromptAsync(string title = null, TimeSpan? selectedTime = null, CancellationToken? cancelToken = null)
        {
            return bImpl.TimePromptAsync(title, selectedTime, cancelToken);
        }


        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            return bImpl.Toast(title, dismissTimer);
        }

        public IDisposable Toast(ToastConfig cfg)
        {
            return bImpl.Toast(cfg);
        }
        #endregion
    }
}
