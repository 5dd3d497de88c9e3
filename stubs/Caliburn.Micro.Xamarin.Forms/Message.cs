// Stand-in for Caliburn.Micro.Xamarin.Forms.Message: the attached property Message.Attach, which
// wires an element's events to methods of its view model, e.g.
//   [Event ItemSelected] = [Action OnItemTapped($source)]
//   [Event BindingContextChanged] = [SetupNavigationService($source)]
//   [Action Save]                        (the element's default event: Clicked, ItemSelected)
// Arguments: $source (the element), $eventArgs, $dataContext (its BindingContext), quoted or
// numeric literals, true/false/null, or else a property path read on the BindingContext.
// The method is looked up on the element's BindingContext, then up the parents; a Task it
// returns is awaited. A bool property CanM on that model drives the element's IsEnabled.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caliburn.Micro.Xamarin.Forms
{
    public static class Message
    {
        public static readonly BindableProperty AttachProperty =
            BindableProperty.CreateAttached("Attach", typeof(string), typeof(Message), null, propertyChanged: OnAttachChanged);

        static readonly BindableProperty MessagesProperty =
            BindableProperty.CreateAttached("Messages", typeof(List<ActionMessage>), typeof(Message), null);

        static readonly Regex sMessage = new Regex(
            @"^\s*(?:\[\s*Event\s+(?<event>\w+)\s*\]\s*=\s*)?\[\s*(?:Action\s+)?(?<method>\w+)\s*(?:\((?<args>.*)\))?\s*\]\s*$");

        public static string GetAttach(BindableObject bindable) => (string)bindable.GetValue(AttachProperty);

        public static void SetAttach(BindableObject bindable, string value) => bindable.SetValue(AttachProperty, value);

        static void OnAttachChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is Element element))
                return;

            var old = (List<ActionMessage>)element.GetValue(MessagesProperty);
            old?.ForEach(m => m.Detach());

            var messages = Parse((string)newValue).Select(m => new ActionMessage(element, m.eventName, m.method, m.args)).ToList();
            element.SetValue(MessagesProperty, messages);
        }

        static IEnumerable<(string eventName, string method, string[] args)> Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                yield break;

            foreach (var part in text.Split(';').Where(p => !string.IsNullOrWhiteSpace(p)))
            {
                var match = sMessage.Match(part);
                if (!match.Success)
                    throw new FormatException($"Message.Attach cannot read '{part}'.");

                var args = match.Groups["args"].Success && match.Groups["args"].Value.Trim().Length > 0
                    ? SplitArguments(match.Groups["args"].Value)
                    : new string[0];
                yield return (match.Groups["event"].Success ? match.Groups["event"].Value : null, match.Groups["method"].Value, args);
            }
        }

        static string[] SplitArguments(string text)
        {
            var args = new List<string>();
            var current = "";
            var quote = '\0';
            foreach (var c in text)
            {
                if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                    current += c;
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                    current += c;
                }
                else if (c == ',')
                {
                    args.Add(current.Trim());
                    current = "";
                }
                else
                    current += c;
            }
            args.Add(current.Trim());
            return args.ToArray();
        }

        static string DefaultEvent(Element element)
        {
            switch (element)
            {
                case Button _:
                case ImageButton _:
                    return "Clicked";
                case ListView _:
                    return "ItemSelected";
                default:
                    throw new NotSupportedException($"Message.Attach needs an [Event ...] for {element.GetType()}.");
            }
        }

        sealed class ActionMessage
        {
            readonly Element mElement;
            readonly string mMethodName;
            readonly string[] mArguments;
            readonly EventInfo mEvent;
            readonly Delegate mHandler;
            INotifyPropertyChanged mGuardSource;

            public ActionMessage(Element element, string eventName, string methodName, string[] arguments)
            {
                mElement = element;
                mMethodName = methodName;
                mArguments = arguments;

                eventName = eventName ?? DefaultEvent(element);
                mEvent = element.GetType().GetEvent(eventName)
                    ?? throw new MissingMemberException(element.GetType().FullName, eventName);

                // A handler of the event's own delegate type that passes the event args on.
                var parameters = mEvent.EventHandlerType.GetMethod("Invoke").GetParameters()
                    .Select(p => System.Linq.Expressions.Expression.Parameter(p.ParameterType)).ToArray();
                var call = System.Linq.Expressions.Expression.Call(
                    System.Linq.Expressions.Expression.Constant(this),
                    typeof(ActionMessage).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance),
                    System.Linq.Expressions.Expression.Convert(parameters[1], typeof(object)));
                mHandler = System.Linq.Expressions.Expression.Lambda(mEvent.EventHandlerType, call, parameters).Compile();
                mEvent.AddEventHandler(element, mHandler);

                element.BindingContextChanged += OnBindingContextChanged;
                UpdateGuard();
            }

            public void Detach()
            {
                mEvent.RemoveEventHandler(mElement, mHandler);
                mElement.BindingContextChanged -= OnBindingContextChanged;
                if (mGuardSource != null)
                    mGuardSource.PropertyChanged -= OnGuardChanged;
                mGuardSource = null;
            }

            void OnBindingContextChanged(object sender, EventArgs e) => UpdateGuard();

            /// <summary>
            /// The model that has the method: the element's BindingContext, or the nearest parent's.
            /// </summary>
            object FindTarget(out MethodInfo method)
            {
                for (Element current = mElement; current != null; current = current.Parent)
                {
                    var target = current.BindingContext;
                    if (target == null)
                        continue;

                    method = FindMethod(target.GetType());
                    if (method != null)
                        return target;
                }
                method = null;
                return null;
            }

            MethodInfo FindMethod(Type type)
            {
                var candidates = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                    .Where(m => m.Name == mMethodName).ToList();
                return candidates.FirstOrDefault(m => m.GetParameters().Length == mArguments.Length)
                    ?? candidates.FirstOrDefault(m => m.GetParameters().Count(p => !p.IsOptional) <= mArguments.Length
                                                      && m.GetParameters().Length >= mArguments.Length);
            }

            void UpdateGuard()
            {
                if (mGuardSource != null)
                    mGuardSource.PropertyChanged -= OnGuardChanged;
                mGuardSource = null;

                var target = FindTarget(out _);
                // Only a bool property named Can plus the method name acts as a guard here.
                // Caliburn also accepts a CanM method as a guard, but this stub does not look for
                // one, so such a method leaves IsEnabled unchanged.
                if (target?.GetType().GetProperty("Can" + mMethodName) == null)
                    return;

                mGuardSource = target as INotifyPropertyChanged;
                if (mGuardSource != null)
                    mGuardSource.PropertyChanged += OnGuardChanged;
                ApplyGuard(target);
            }

            void OnGuardChanged(object sender, PropertyChangedEventArgs e)
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "Can" + mMethodName)
                    ApplyGuard(sender);
            }

            void ApplyGuard(object target)
            {
                if (mElement is VisualElement visual && target.GetType().GetProperty("Can" + mMethodName).GetValue(target) is bool can)
                    visual.IsEnabled = can;
            }

            async void OnEvent(object eventArgs)
            {
                var target = FindTarget(out var method);
                // Without a model (e.g. BindingContext just cleared) there is nothing to act on.
                if (target == null && mElement.BindingContext == null)
                    return;
                if (target == null)
                    throw new MissingMethodException($"No method {mMethodName} on the BindingContext of {mElement.GetType()} or its parents.");

                var parameters = method.GetParameters();
                var values = new object[parameters.Length];
                for (var i = 0; i < parameters.Length; i++)
                {
                    values[i] = i < mArguments.Length
                        ? MessageBinder.CoerceValue(parameters[i].ParameterType, Evaluate(mArguments[i], eventArgs), null)
                        : parameters[i].DefaultValue;
                }

                // Only a returned Task is awaited. Caliburn also runs a returned IResult or
                // IEnumerable<IResult> as a coroutine, but this stub drops such a result without
                // running it.
                var result = method.Invoke(target, values);
                if (result is Task task)
                    await task;
            }

            object Evaluate(string argument, object eventArgs)
            {
                // Caliburn's MessageBinder treats $executionContext and $view as special values,
                // but this stub does not. They fall through to the property-path read below, and
                // since no property can have such a name, they give null.
                switch (argument.ToLowerInvariant())
                {
                    case "$source":
                    case "$this":
                        return mElement;
                    case "$eventargs":
                        return eventArgs;
                    case "$datacontext":
                        return mElement.BindingContext;
                    case "true":
                        return true;
                    case "false":
                        return false;
                    case "null":
                        return null;
                }

                if (argument.Length >= 2 && (argument[0] == '\'' || argument[0] == '"') && argument[argument.Length - 1] == argument[0])
                    return argument.Substring(1, argument.Length - 2);

                if (double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                    return argument.Contains(".") ? (object)number : (object)(long)number;

                // $this.Property: a property of the element itself; else a path on its BindingContext.
                object value = argument.StartsWith("$this.", StringComparison.OrdinalIgnoreCase) ? mElement : mElement.BindingContext;
                foreach (var name in argument.Split('.').Skip(value == mElement ? 1 : 0))
                    value = value?.GetType().GetProperty(name)?.GetValue(value);
                return value;
            }
        }
    }
}
