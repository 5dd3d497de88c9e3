/*
 * Turns taps and long presses on an Android view into Xamarin.Forms command calls. On attach it
 * makes the native control clickable and long-clickable, or its container when there is no
 * control, and hooks both handlers; on detach it unhooks them from the same view. Each handler
 * reads its command and parameter from the Forms element through the static getters of the
 * Controls-side LongPressedEffect, so nothing runs until those values are set.
 */
using Android.Views;
using EvbeVo.v2.Client.Controls;
using System;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace EvbeVo.v2.Client.Android
{
    public class LongPressedEffect : PlatformEffect
    {
        /// <summary>
        /// Guards against subscribing twice, which would run each command twice per gesture;
        /// cleared on detach so a later attach hooks up again.
        /// </summary>
        bool _attached;



        public static void Initialize()
        {

        }

        protected override void OnAttached()
        {
            if (!_attached)
            {
                // Container is used only when Control is null; detach makes the same check, so it
                // unhooks from the view it hooked.
                if (Control != null)
                {
                    Control.LongClickable = true;
                    Control.LongClick += Control_LongClick;
                    Control.Clickable = true;
                    Control.Click += Control_Click;
                }
                else
                {
                    Container.LongClickable = true;
                    Container.LongClick += Control_LongClick;
                    Container.Clickable = true;
                    Container.Click += Control_Click;
                }

                _attached = true;
            }
        }

        private void Control_Click(object sender, EventArgs e)
        {
            // When no command was set on the element it is null, and the tap does nothing.
            var command = EvbeVo.v2.Client.Controls.LongPressedEffect.GetClickCommand(Element);
            command?.Execute(EvbeVo.v2.Client.Controls.LongPressedEffect.GetClickCommandParameter(Element));
        }

        void Control_LongClick(object sender, global::Android.Views.View.LongClickEventArgs e)
        {
            // Reflection looks up a NotReallyHandled property on the sender; only when it is
            // true is the long-press command not run.
            var notReallyHandledValue = sender.GetType().GetProperties().FirstOrDefault(c => c.Name == "NotReallyHandled")?.GetValue(sender);

            // A missing property, or one that is not a bool, counts as false, so the command still
            // runs.
            bool notReallyHandled = 
                (notReallyHandledValue is bool) && (bool)notReallyHandledValue;
            if (!notReallyHandled)
            {
                var command = EvbeVo.v2.Client.Controls.LongPressedEffect.GetLongClickCommand(Element);
                command?.Execute(EvbeVo.v2.Client.Controls.LongPressedEffect.GetLongClickCommandParameter(Element));
            }
        }

        protected override void OnDetached()
        {
            if (_attached)
            {
                if (Control != null)
                {
                    Control.LongClickable = true;
                    Control.LongClick -= Control_LongClick;
                    Control.Clickable = true;
                    Control.Click -= Control_Click;
                }
                else
                {
                    Container.LongClickable = true;
                    Container.LongClick -= Control_LongClick;
                    Container.Clickable = true;
                    Container.Click -= Control_Click;
                }

                _attached = false;
            }
        }
    }
}
