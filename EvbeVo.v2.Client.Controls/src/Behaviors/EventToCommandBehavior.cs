/*
 * Attaching looks the event up by name on the view's runtime type and hooks a delegate to OnEvent,
 * built for that event's own handler type. Detaching unhooks that same delegate. The two fields
 * carry the lookup from attach to detach, so EventName is read only at attach time; changing it
 * later has no effect on the hooked event.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Controls.Behaviors
{
    /// <summary>
    /// Runs Command, with the event's arguments, when the attached view raises the event named by
    /// EventName (e.g. a ListView's ItemTapped).
    /// </summary>
    public class EventToCommandBehavior : BindableBehavior<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string),
            typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand),
            typeof(EventToCommandBehavior), null);

        private Delegate mEventHandler;
        private EventInfo mEventInfo;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            // Without an event name nothing is hooked and mEventHandler stays null, so detaching
            // skips the removal.
            if (string.IsNullOrWhiteSpace(EventName))
                return;

            mEventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: Can't register the '{EventName}' event.");
            // OnEvent is private, hence the declared-method lookup. Its (object, object) signature
            // binds to handler types such as EventHandler<ItemTappedEventArgs>, because a delegate
            // may target a method whose parameters are less specific reference types.
            mEventHandler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent))
                .CreateDelegate(mEventInfo.EventHandlerType, this);
            mEventInfo.AddEventHandler(bindable, mEventHandler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            if (mEventHandler != null)
                mEventInfo.RemoveEventHandler(bindable, mEventHandler);
            // Cleared so that a second detach does not try to remove the handler again.
            mEventHandler = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnEvent(object sender, object eventArgs)
        {
            // A null Command gives null here, which fails == true, so nothing runs.
            if (Command?.CanExecute(eventArgs) == true)
                Command.Execute(eventArgs);
        }
    }
}
