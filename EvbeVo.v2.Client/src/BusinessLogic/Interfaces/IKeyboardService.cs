/*
 * Pairs keyboard shown and hidden events with methods to show the keyboard, force it open and send
 * text.
 */
using System;

namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    public interface IKeyboardService
    {
        event EventHandler KeyboardIsShown;
        event EventHandler KeyboardIsHidden;

        void ShowKeyboard();
        void SendText(string text);
        void ShowForced();
    }
}
