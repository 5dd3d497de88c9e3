// Stand-in for the Android head's TALNOFENUserDialogsImpl (Acr.UserDialogs.IUserDialogs): dialogs on
// the text screen. A dialog prints its title, message and choices and takes the next input line as
// its answer; loading, progress and toasts print a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace AndroidHost.Screen
{
    public class TextUserDialogs : IUserDialogs
    {
        static readonly string[] sYes = { "y", "yes", "j", "ja", "ok", "oui" };
        static readonly string[] sNo = { "n", "no", "nee", "cancel", "annuleren", "non" };

        readonly TextScreen mScreen;
        TextDialog mLastDialog;

        public TextUserDialogs(TextScreen screen)
        {
            mScreen = screen;
        }

        static string Head(string title, string message)
            => string.Join(Environment.NewLine, new[] { title, message }.Where(t => !string.IsNullOrEmpty(t)));

        Task<T> Ask<T>(string text, Func<string, (bool, T)> answer, CancellationToken? cancelToken, out TextDialog dialog)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            dialog = new TextDialog(mScreen, text, line =>
            {
                var (ok, value) = answer(line);
                if (ok)
                    done.TrySetResult(value);
                return ok;
            });
            var shown = mLastDialog = dialog;
            cancelToken?.Register(() => { shown.Dispose(); done.TrySetCanceled(); });
            mScreen.ShowDialog(dialog);
            return done.Task;
        }

        // ---- Alert: any line closes it.

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            Ask(Head(title, message) + Environment.NewLine + $"(enter: {okText ?? "OK"})", line => (true, true), null, out var dialog);
            return dialog;
        }

        /// <summary>
        /// The config is ignored and an empty alert is shown, unlike Acr.UserDialogs, which shows
        /// the config's title, message and OK text and calls its OnAction when the alert closes.
        /// </summary>
        public IDisposable Alert(AlertConfig config) => Alert(string.Empty);

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
            => Ask(Head(title, message) + Environment.NewLine + $"(enter: {okText ?? "OK"})", line => (true, true), cancelToken, out _);

        /// <summary>
        /// This overload also drops the config, so the alert it shows is empty.
        /// </summary>
        public Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null) => AlertAsync(string.Empty, null, null, cancelToken);

        // ---- Confirm: y/n, or the ok/cancel text.

        static (bool, bool) YesNo(string line, string okText, string cancelText)
        {
            var text = line.Trim();
            if (sYes.Contains(text.ToLowerInvariant()) || string.Equals(text, okText, StringComparison.OrdinalIgnoreCase))
                return (true, true);
            if (sNo.Contains(text.ToLowerInvariant()) || string.Equals(text, cancelText, StringComparison.OrdinalIgnoreCase))
                return (true, false);
            return (false, false);
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
            => Ask(Head(title, message) + Environment.NewLine + $"(y = {okText ?? "OK"}, n = {cancelText ?? "Cancel"})",
                line => YesNo(line, okText, cancelText), cancelToken, out _);

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
            => ConfirmAsync(config.Message, config.Title, config.OkText, config.CancelText, cancelToken);

        public IDisposable Confirm(ConfirmConfig config)
        {
            Ask(Head(config.Title, config.Message) + Environment.NewLine + $"(y = {config.OkText ?? "OK"}, n = {config.CancelText ?? "Cancel"})",
                line =>
                {
                    var (ok, value) = YesNo(line, config.OkText, config.CancelText);
                    if (ok)
                        config.OnAction?.Invoke(value);
                    return (ok, value);
                }, null, out var dialog);
            return dialog;
        }

        // ---- Action sheet: a number or an option's text.

        static (bool, T) Choose<T>(string line, IList<(string Text, T Value)> choices)
        {
            var text = line.Trim();
            if (int.TryParse(text, out var number) && number >= 1 && number <= choices.Count)
                return (true, choices[number - 1].Value);
            var match = choices.FirstOrDefault(c => string.Equals(c.Text, text, StringComparison.OrdinalIgnoreCase));
            if (match.Text == null)
                match = choices.FirstOrDefault(c => c.Text != null && c.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0 && text.Length > 0);
            return (match.Text != null, match.Value);
        }

        static string Numbered<T>(string head, IList<(string Text, T Value)> choices)
            => string.Join(Environment.NewLine, new[] { head }.Where(h => !string.IsNullOrEmpty(h))
                .Concat(choices.Select((c, i) => $"  {i + 1}) {c.Text}")).Concat(new[] { "(number or text)" }));

        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            var choices = config.Options.Select(o => (o.Text, o))
                .Concat(new[] { config.Destructive, config.Cancel }.Where(o => o?.Text != null).Select(o => (o.Text, o)))
                .ToList();
            Ask(Numbered(Head(config.Title, config.Message), choices), line =>
            {
                var (ok, option) = Choose(line, choices);
                if (ok)
                    option.Action?.Invoke();
                return (ok, option);
            }, null, out var dialog);
            return dialog;
        }

        public Task<string> ActionSheetAsync(string title, string cancel = null, string destructive = null, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var choices = (buttons ?? new string[0]).Concat(new[] { destructive, cancel }.Where(b => b != null)).Select(b => (b, b)).ToList();
            return Ask(Numbered(title, choices), line => Choose(line, choices), cancelToken, out _);
        }

        // ---- Prompts: the line is the answer.

        public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null)
            => Ask(Head(title, message) + Environment.NewLine + $"(type the {(string.IsNullOrEmpty(placeholder) ? "text" : placeholder)})",
                line => (true, new PromptResult(true, line)), cancelToken, out _);

        public Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
            => PromptAsync(config.Message, config.Title, config.OkText, config.CancelText, config.Text, config.InputType, cancelToken);

        public IDisposable Prompt(PromptConfig config)
        {
            // Config.OnAction is never called here, unlike in the library. The result is always
            // Ok, because no line cancels the prompt, whereas the library gives Ok false on
            // cancel.
            PromptAsync(config);
            return mLastDialog;
        }

        public Task<DatePromptResult> DatePromptAsync(string title = null, DateTime? selectedDate = null, CancellationToken? cancelToken = null)
            => Ask(Head(title, $"(date yyyy-MM-dd, enter: {selectedDate ?? DateTime.Today:yyyy-MM-dd})"), line =>
            {
                if (string.IsNullOrWhiteSpace(line))
                    return (true, new DatePromptResult(true, selectedDate ?? DateTime.Today));
                var ok = DateTime.TryParse(line.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var date);
                return (ok, new DatePromptResult(true, date));
            }, cancelToken, out _);

        /// <summary>
        /// Only SelectedDate is passed on. The config's title and OnAction are ignored.
        /// </summary>
        public Task<DatePromptResult> DatePromptAsync(DatePromptConfig config, CancellationToken? cancelToken = null)
            => DatePromptAsync(null, config.SelectedDate, cancelToken);

        public IDisposable DatePrompt(DatePromptConfig config)
        {
            DatePromptAsync(config);
            return mLastDialog;
        }

        public Task<TimePromptResult> TimePromptAsync(string title = null, TimeSpan? selectedTime = null, CancellationToken? cancelToken = null)
            => Ask(Head(title, $"(time HH:mm, enter: {selectedTime ?? DateTime.Now.TimeOfDay:hh\\:mm})"), line =>
            {
                if (string.IsNullOrWhiteSpace(line))
                    return (true, new TimePromptResult(true, selectedTime ?? DateTime.Now.TimeOfDay));
                var ok = TimeSpan.TryParse(line.Trim(), CultureInfo.InvariantCulture, out var time);
                return (ok, new TimePromptResult(true, time));
            }, cancelToken, out _);

        /// <summary>
        /// The whole config is ignored, including SelectedTime, so pressing enter gives the current
        /// time.
        /// </summary>
        public Task<TimePromptResult> TimePromptAsync(TimePromptConfig config, CancellationToken? cancelToken = null)
            => TimePromptAsync(null, null, cancelToken);

        public IDisposable TimePrompt(TimePromptConfig config)
        {
            TimePromptAsync(config);
            return mLastDialog;
        }

        // ---- Login: "<login> <password>" on one line.

        public Task<LoginResult> LoginAsync(string title = null, string message = null, CancellationToken? cancelToken = null)
            => Ask(Head(title, message) + Environment.NewLine + "(login and password, with a space between)", line =>
            {
                var parts = line.Trim().Split(new[] { ' ' }, 2);
                return (true, new LoginResult(parts.Length == 2, parts[0], parts.Length == 2 ? parts[1] : string.Empty));
            }, cancelToken, out _);

        /// <summary>
        /// The config's title, message and OnAction are ignored here, unlike in Acr.UserDialogs.
        /// </summary>
        public Task<LoginResult> LoginAsync(LoginConfig config, CancellationToken? cancelToken = null) => LoginAsync(null, null, cancelToken);

        public IDisposable Login(LoginConfig config)
        {
            LoginAsync(config);
            return mLastDialog;
        }

        // ---- Loading, progress and toasts: a printed line.

        public IProgressDialog Progress(ProgressDialogConfig config)
        {
            var dialog = new TextProgress(mScreen, config.Title);
            if (config.AutoShow)
                dialog.Show();
            return dialog;
        }

        /// <summary>
        /// OnCancel, cancelText and maskType are ignored, so there is no cancel button as the
        /// library would offer.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
            => Progress(new ProgressDialogConfig { Title = title ?? "Loading", AutoShow = show });

        public IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
            => Progress(new ProgressDialogConfig { Title = title, AutoShow = show, IsDeterministic = true });

        TextProgress mLoading;

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            mLoading?.Hide();
            mLoading = new TextProgress(mScreen, title ?? "Loading");
            mLoading.Show();
        }

        public void HideLoading()
        {
            mLoading?.Hide();
            mLoading = null;
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            mScreen.Print($"(toast) {title}");
            // The returned progress is never shown, so disposing it does nothing, and the toast is
            // never dismissed after dismissTimer.
            return new TextProgress(mScreen, null);
        }

        /// <summary>
        /// The config's message is dropped and an empty toast line is printed.
        /// </summary>
        public IDisposable Toast(ToastConfig cfg) => Toast(string.Empty);
    }

    /// <summary>
    /// A dialog waiting on the text screen for its answer line; disposing it takes it off the screen.
    /// </summary>
    public class TextDialog : IDisposable
    {
        readonly TextScreen mScreen;
        readonly Func<string, bool> mAnswer;

        public TextDialog(TextScreen screen, string text, Func<string, bool> answer)
        {
            mScreen = screen;
            Text = text;
            mAnswer = answer;
        }

        public string Text { get; }

        /// <summary>
        /// Hands the line to the dialog; false when it is no answer to it (the dialog stays).
        /// </summary>
        public bool Answer(string line) => mAnswer(line);

        public void Dispose() => mScreen.DismissDialog(this);
    }

    /// <summary>
    /// Loading and progress: a line when shown and when its title changes; while one shows, the host
    /// waits for it before it prints the page.
    /// </summary>
    public class TextProgress : IProgressDialog
    {
        readonly TextScreen mScreen;
        string mTitle;

        public TextProgress(TextScreen screen, string title)
        {
            mScreen = screen;
            mTitle = title?.Trim();
        }

        public string Title
        {
            get => mTitle;
            set
            {
                if (mTitle == value?.Trim()) return;
                mTitle = value?.Trim();
                if (IsShowing)
                    mScreen.Print($"(busy) {mTitle}");
            }
        }

        public int PercentComplete { get; set; }

        public bool IsShowing { get; private set; }

        public void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            mScreen.BusyChanged(1);
            mScreen.Print($"(busy) {mTitle}");
        }

        public void Hide()
        {
            if (!IsShowing) return;
            IsShowing = false;
            mScreen.BusyChanged(-1);
        }

        public void Dispose() => Hide();
    }
}
