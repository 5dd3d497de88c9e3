// Stand-in for the Android head's KeyboardService (IKeyboardService): the host's keyboard is its
// standard input, always there; text sent to it goes to the focused entry.
using System;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using Xamarin.Forms;

namespace AndroidHost.Dependencies
{
    public class HostKeyboardService : IKeyboardService
    {
        public event EventHandler KeyboardIsShown;
        public event EventHandler KeyboardIsHidden;

        public void ShowKeyboard()
        {
            KeyboardIsShown?.Invoke(this, EventArgs.Empty);
        }

        public void ShowForced()
        {
            KeyboardIsShown?.Invoke(this, EventArgs.Empty);
        }

        public void SendText(string text)
        {
            if (Screen.TextScreen.Current?.FocusedInput() is InputView input)
                input.Text += text;
        }
    }
}
