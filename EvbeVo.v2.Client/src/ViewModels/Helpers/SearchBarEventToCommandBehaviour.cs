/*
 * Connects any SearchBar event, named by EventName at runtime, to a bound ICommand through
 * reflection. RegisterEvent finds the event, builds a delegate of its handler type that points at
 * OnEvent, and attaches it; the delegate is kept so DeregisterEvent can remove that same instance.
 * Changing EventName while attached swaps the subscription; before attaching, only the name is
 * stored. OnEvent picks the command parameter from CommandParameter first, then the converted
 * event args, else the raw args.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Helpers
{
    public class SearchBarEventToCommandBehaviour : BehaviorBase<SearchBar>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(SearchBarEventToCommandBehaviour), null, BindingMode.OneWay, propertyChanged: OnEventNameChanged);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SearchBarEventToCommandBehaviour), null, BindingMode.OneWay);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SearchBarEventToCommandBehaviour), null, BindingMode.OneWay);

        /// <summary>
        /// The bindable name is Converter, so XAML binds to Converter even though the field is
        /// named InputConverterProperty.
        /// </summary>
        public static readonly BindableProperty InputConverterProperty =
            BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(SearchBarEventToCommandBehaviour), null, BindingMode.OneWay);

        /// <summary>
        /// The one delegate currently attached to the SearchBar; null when none is registered.
        /// </summary>
        private Delegate mEventHandler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set
            {
                if (string.Equals(EventName, value, StringComparison.Ordinal))
                    return;

                SetValue(EventNameProperty, value);
                OnPropertyChanged(nameof(EventName));
            }
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set
            {
                if (Equals(Command, value))
                    return;

                SetValue(CommandProperty, value);
                OnPropertyChanged(nameof(Command));
            }
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set
            {
                if (Equals(CommandParameter, value))
                    return;

                SetValue(CommandParameterProperty, value);
                OnPropertyChanged(nameof(CommandParameter));
            }
        }

        public IValueConverter Converter
        {
            get => (IValueConverter)GetValue(InputConverterProperty);
            set
            {
                if (Equals(Converter, value))
                    return;

                SetValue(InputConverterProperty, value);
                OnPropertyChanged(nameof(Converter));
            }
        }

        protected override void OnAttachedTo(SearchBar bindable)
        {
            // Base runs first so AssociatedObject is set before RegisterEvent reads its type.
            base.OnAttachedTo(bindable);
            RegisterEvent(EventName);
        }

        protected override void OnDetachingFrom(SearchBar bindable)
        {
            // Deregistering comes before the base call, which clears the AssociatedObject the
            // event lookup needs.
            DeregisterEvent(EventName);
            base.OnDetachingFrom(bindable);
        }

        private void RegisterEvent(string name)
        {
            // A blank name means no subscription and no error.
            if (string.IsNullOrWhiteSpace(name))
                return;

            // GetRuntimeEvent also finds inherited events; a misspelt name throws
            // ArgumentException here at attach time.
            EventInfo eventInfo = AssociatedObject.GetType().GetRuntimeEvent(name);
            if (eventInfo == null)
                throw new ArgumentException(string.Format("EventToCommandBehavior: Can't register the '{0}' event.", EventName));

            // OnEvent's (object, object) signature can bind to handler types such as
            // EventHandler<TextChangedEventArgs> because delegate parameters accept reference-type
            // contravariance.
            MethodInfo methodInfo = typeof(SearchBarEventToCommandBehaviour).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            mEventHandler = methodInfo.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(AssociatedObject, mEventHandler);
        }

        private void DeregisterEvent(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return;

            // Nothing was registered, so there is nothing to remove.
            if (mEventHandler == null)
                return;

            EventInfo eventInfo = AssociatedObject.GetType().GetRuntimeEvent(name);
            if (eventInfo == null)
                throw new ArgumentException(string.Format("EventToCommandBehavior: Can't de-register the '{0}' event.", EventName));

            eventInfo.RemoveEventHandler(AssociatedObject, mEventHandler);
            mEventHandler = null;
        }

        /// <summary>
        /// With no CommandParameter and no Converter, a TextChanged event passes its
        /// TextChangedEventArgs; with a Converter, the converter gets those args and the SearchBar
        /// as its parameter.
        /// </summary>
        private void OnEvent(object sender, object eventArgs)
        {
            if (Command == null)
                return;

            object resolvedParameter;
            if (CommandParameter != null)
                resolvedParameter = CommandParameter;
            else if (Converter != null)
                resolvedParameter = Converter.Convert(eventArgs, typeof(object), AssociatedObject, null);
            else
                resolvedParameter = eventArgs;

            // The command only runs when CanExecute accepts the resolved parameter.
            if (Command.CanExecute(resolvedParameter))
                Command.Execute(resolvedParameter);
        }

        /// <summary>
        /// Before attach AssociatedObject is null, so the new name only waits in the property until
        /// OnAttachedTo registers it.
        /// </summary>
        private static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (SearchBarEventToCommandBehaviour)bindable;
            if (behavior.AssociatedObject == null)
                return;

            string oldEventName = (string)oldValue;
            string newEventName = (string)newValue;

            behavior.DeregisterEvent(oldEventName);
            behavior.RegisterEvent(newEventName);
        }
    }
}
