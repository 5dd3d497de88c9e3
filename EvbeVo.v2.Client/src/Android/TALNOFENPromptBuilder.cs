/*
 * Wires a prompt's OnTextChanged handler to its text box so the handler can validate and rewrite
 * the input.
 */
using System;
using Acr.UserDialogs;
using Acr.UserDialogs.Builders;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using AlertDialog = Android.App.AlertDialog;

namespace EvbeVo.v2.Client.Android
{
    public class TALNOFENPromptBuilder : PromptBuilder
    {
        protected void HookTextChanged(Dialog dialog, EditText txt, PromptConfig config)
        {
            if (config.OnTextChanged == null)
            {
                return;
            }

            txt.ImeOptions = global::Android.Views.InputMethods.ImeAction.None;
            // -1 is AlertDialog's positive-button id, so validity enables or disables that button,
            // first when the dialog shows and then after every edit.
            int buttonId = -1;
            var promptArgs = new PromptTextChangedArgs
            {
                Value = txt.Text
            };

            dialog.ShowEvent += (sender, args) =>
            {
                config.OnTextChanged(promptArgs);
                GetButton(dialog, buttonId).Enabled = promptArgs.IsValid;
            };

            txt.AfterTextChanged += (sender, args) =>
            {
                promptArgs.IsValid = true;
                promptArgs.Value = txt.Text;

                config.OnTextChanged(promptArgs);
                GetButton(dialog, buttonId).Enabled = promptArgs.IsValid;

                // If the handler changed Value, the box is cleared and refilled with Append, which
                // leaves the cursor at the end.
                if (!txt.Text.Equals(promptArgs.Value))
                {
                    txt.Text = String.Empty;
                    txt.Append(promptArgs.Value);
                }
            };
        }
    }
}
