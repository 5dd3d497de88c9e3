/*
 * A tappable text view whose bindable properties forward text, color, font and alignment settings
 * to an inner label named DescLabel, and whose Underline flag shows or hides an element named
 * UnderlineBox. Each property's change callback pushes the new value onto the inner control.
 * Setting Command or CommandParameter resubscribes to the command's CanExecuteChanged, recomputes
 * IsEnabled from CanExecute, and replaces the gesture recognizers with a single tap recognizer
 * that invokes the command with the current parameter.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimpleLinkLabel : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SimpleLinkLabel), default(string), BindingMode.TwoWay, propertyChanged: TextPropertyChanged);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SimpleLinkLabel), null, BindingMode.TwoWay, propertyChanged: TextColorPropertyChanged);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SimpleLinkLabel), null, BindingMode.TwoWay, propertyChanged: FontSizePropertyChanged);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(SimpleLinkLabel), default(string), BindingMode.TwoWay, propertyChanged: FontFamilyPropertyChanged);
        public static readonly BindableProperty UnderlineProperty = BindableProperty.Create(nameof(Underline), typeof(bool), typeof(SimpleLinkLabel), default(bool), BindingMode.TwoWay, propertyChanged: UnderlinePropertyChanged);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(SimpleLinkLabel), null, BindingMode.TwoWay, propertyChanged: FontAttributesPropertyChanged);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(SimpleLinkLabel), null, BindingMode.TwoWay, propertyChanged: HorizontalTextAlignmentPropertyChanged);

        /// <summary>
        /// Both the command and its parameter route through OnCommandChanged, so the tap recognizer
        /// is rebuilt with whichever command and parameter are current when either one changes.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SimpleLinkLabel), null, BindingMode.TwoWay, propertyChanged: (bo, o, n) => ((SimpleLinkLabel)bo).OnCommandChanged());
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SimpleLinkLabel), null, BindingMode.TwoWay, propertyChanged: (bindable, oldvalue, newvalue) => (bindable as SimpleLinkLabel).OnCommandChanged());

        public SimpleLinkLabel()
        {
            InitializeComponent();
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set
            {
                // Assigning the same command again returns early, so the subscription and
                // recognizer are not rebuilt.
                if (Equals(Command, value))
                {
                    return;
                }
                SetValue(CommandProperty, value);
                // The property callback has already run OnCommandChanged once; running it again
                // repeats the unsubscribe-then-subscribe pair, which still leaves a single handler
                // attached.
                OnCommandChanged();
                OnPropertyChanged();
            }
        }

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                // Ordinal comparison means strings differing only in case still count as a change;
                // two nulls count as equal and skip the update.
                if (string.Equals(Text, value, StringComparison.Ordinal))
                    return;

                SetValue(TextProperty, value);
                OnPropertyChanged();
            }
        }

        public Color TextColor
        {
            get
            {
                return (Color)GetValue(TextColorProperty);
            }
            set
            {
                // Equal values skip both SetValue and the notification, so the inner label is not
                // touched.
                if (TextColor != value)
                {
                    SetValue(TextColorProperty, value);
                    OnPropertyChanged();
                }
            }
        }

        public double FontSize
        {
            get
            {
                return (double)GetValue(FontSizeProperty);
            }
            set
            {
                if (FontSize != value)
                {
                    SetValue(FontSizeProperty, value);
                    OnPropertyChanged();
                }
            }
        }

        public string FontFamily
        {
            get
            {
                return (string)GetValue(FontFamilyProperty);
            }
            set
            {
                if (string.Equals(FontFamily, value, StringComparison.Ordinal)) return;

                SetValue(FontFamilyProperty, value);
                OnPropertyChanged();
            }
        }

        public bool Underline
        {
            get
            {
                return (bool)GetValue(UnderlineProperty);
            }
            set
            {
                if (Underline != value)
                {
                    SetValue(UnderlineProperty, value);
                    OnPropertyChanged();
                }
            }
        }

        public FontAttributes FontAttributes
        {
            get
            {
                return (FontAttributes)GetValue(FontAttributesProperty);
            }
            set
            {
                if (FontAttributes != value)
                {
                    SetValue(FontAttributesProperty, value);
                    OnPropertyChanged();
                }
            }
        }

        public TextAlignment HorizontalTextAlignment
        {
            get
            {
                return (TextAlignment)GetValue(HorizontalTextAlignmentProperty);
            }
            set
            {
                if (HorizontalTextAlignment != value)
                {
                    SetValue(HorizontalTextAlignmentProperty, value);
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Property-changed callbacks run only when a value actually changes, not for the
        /// registered default, so DescLabel keeps its XAML-defined settings until the matching
        /// property is set.
        /// </summary>
        static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var linkLabel = bindable as SimpleLinkLabel;
            linkLabel.DescLabel.Text = (string)newValue;
        }

        static void TextColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var linkLabel = bindable as SimpleLinkLabel;
            linkLabel.DescLabel.TextColor = (Color)newValue;
        }

        static void FontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var linkLabel = bindable as SimpleLinkLabel;
            linkLabel.DescLabel.FontSize = (double)newValue;
        }

        static void FontFamilyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var linkLabel = bindable as SimpleLinkLabel;
            linkLabel.DescLabel.FontFamily = (string)newValue;
        }

        static void FontAttributesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var linkLabel = bindable as SimpleLinkLabel;
            linkLabel.DescLabel.FontAttributes = (FontAttributes)newValue;
        }

        static void HorizontalTextAlignmentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var linkLabel = bindable as SimpleLinkLabel;
            linkLabel.DescLabel.HorizontalTextAlignment = (TextAlignment)newValue;
        }

        /// <summary>
        /// One flag drives both IsEnabled and IsVisible of UnderlineBox, so a hidden underline is
        /// also disabled.
        /// </summary>
        static void UnderlinePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var linkLabel = bindable as SimpleLinkLabel;
            linkLabel.UnderlineBox.IsEnabled = (bool)newValue;
            linkLabel.UnderlineBox.IsVisible = (bool)newValue;
        }

        /// <summary>
        /// The CLR setter is private, so outside code sets the parameter through the bindable
        /// property, for example with a binding, which still triggers OnCommandChanged.
        /// </summary>
        public object CommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }
            private set
            {
                // An equal parameter returns early and leaves the recognizer as it is.
                if (Equals(CommandParameter, value)) return;
                SetValue(CommandParameterProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Keeps the enabled state and the tap handler in step with the current Command and
        /// CommandParameter.
        /// </summary>
        void OnCommandChanged()
        {
            if (Command != null)
            {
                // Removing before adding ensures this control holds at most one subscription on
                // the command, however many times this method runs.
                Command.CanExecuteChanged -= CommandCanExecuteChanged;
                Command.CanExecuteChanged += CommandCanExecuteChanged;
                // Evaluates CanExecute immediately instead of waiting for the command to raise its
                // event.
                CommandCanExecuteChanged(this, EventArgs.Empty);

                // Clear drops every recognizer on this view, not only an earlier tap recognizer,
                // before the new one is added.
                GestureRecognizers.Clear();
                GestureRecognizers.Add(new TapGestureRecognizer { Command = Command, CommandParameter = CommandParameter });
            }
            else
            {
                // With no command, the view is forced back to enabled.
                IsEnabledCore = true;
            }
        }

        /// <summary>
        /// Write-only helper that sets the inherited IsEnabled property through SetValueCore.
        /// </summary>
        bool IsEnabledCore
        {
            set { base.SetValueCore(IsEnabledProperty, value); }
        }

        protected override void OnPropertyChanging(string propertyName = null)
        {
            // Button.CommandProperty's name is "Command", the same as this control's property, so
            // the handler is detached from the outgoing command just before the Command value is
            // replaced.
            if (propertyName == Button.CommandProperty.PropertyName && Command != null)
                Command.CanExecuteChanged -= CommandCanExecuteChanged;

            base.OnPropertyChanging(propertyName);
        }

        void CommandCanExecuteChanged(object sender, EventArgs eventArgs)
        {
            ICommand cmd = Command;
            // A null command leaves IsEnabled unchanged here; OnCommandChanged handles that case.
            if (cmd == null)
                return;

            // CanExecute is asked with the current parameter; e.g. a command that returns false
            // for a null parameter keeps the view disabled until a parameter is set, which reruns
            // this check through OnCommandChanged.
            IsEnabledCore = cmd.CanExecute(CommandParameter);
        }
    }
}
