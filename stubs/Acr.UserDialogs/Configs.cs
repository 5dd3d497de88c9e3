// Stand-in for the config and result classes of Acr.UserDialogs 7.x, with the members the app
// sets and reads.
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action = null, string icon = null)
        {
            Text = text;
            Action = action;
            ItemIcon = icon;
        }

        public string Text { get; set; }
        public Action Action { get; set; }
        public string ItemIcon { get; set; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public ActionSheetOption Cancel { get; set; }
        public ActionSheetOption Destructive { get; set; }
        public List<ActionSheetOption> Options { get; set; } = new List<ActionSheetOption>();
        public string ItemIcon { get; set; }
        public bool UseBottomSheet { get; set; }
        public int? AndroidStyleId { get; set; }

        public ActionSheetConfig SetCancel(string text = null, Action action = null, string icon = null)
        {
            Cancel = new ActionSheetOption(text, action, icon);
            return this;
        }

        public ActionSheetConfig SetDestructive(string text = null, Action action = null, string icon = null)
        {
            Destructive = new ActionSheetOption(text, action, icon);
            return this;
        }
    }

    /// <summary>
    /// Empty in this stub, unlike the Acr.UserDialogs AlertConfig, which carries a title, a
    /// message, the OK text and a callback.
    /// </summary>
    public class AlertConfig
    {
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public Action<bool> OnAction { get; set; }
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Text { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public InputType InputType { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
        public string Value => Text;
    }

    public class DatePromptConfig
    {
        public string OkText { get; set; }
        public DateTime? SelectedDate { get; set; }
        public DateTime? MinimumDate { get; set; }
    }

    public class DatePromptResult
    {
        public DatePromptResult(bool ok, DateTime value)
        {
            Ok = ok;
            Value = value;
        }

        public bool Ok { get; }
        public DateTime Value { get; }
    }

    /// <summary>
    /// Empty in this stub, unlike the library class, which has settable members for the time
    /// picker.
    /// </summary>
    public class TimePromptConfig
    {
    }

    public class TimePromptResult
    {
        public TimePromptResult(bool ok, TimeSpan value)
        {
            Ok = ok;
            Value = value;
        }

        public bool Ok { get; }
        public TimeSpan Value { get; }
    }

    /// <summary>
    /// Empty in this stub, unlike the library class, which has settable members for the login
    /// dialog.
    /// </summary>
    public class LoginConfig
    {
    }

    public class LoginResult
    {
        public LoginResult(bool ok, string loginText, string password)
        {
            Ok = ok;
            LoginText = loginText;
            Password = password;
        }

        public bool Ok { get; }
        public string LoginText { get; }
        public string Password { get; }
    }

    public class ProgressDialogConfig
    {
        public string Title { get; set; }
        public bool AutoShow { get; set; } = true;
        public bool IsDeterministic { get; set; }
    }

    /// <summary>
    /// Empty in this stub, unlike the library class, which has settable members for the toast.
    /// </summary>
    public class ToastConfig
    {
    }
}
