/*
 * Extends the library's action sheet config and option types with ICommand-based actions. Cancel
 * and Options are hidden by new properties of the custom option type. Their setters copy each
 * value into the base properties, so code holding the base type sees the same options. Each
 * CustomActionSheetOption gives the base an Action that runs its Command and then its AfterAction,
 * each only when CanExecute(null) returns true.
 */
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Localization;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.BusinessLogic.Dialogs
{
    public class TALNOFENActionSheetConfig : ActionSheetConfig
    {
        public static IDisposable ASDisposable;


        public ICommand OnCancel { get; set; }
        public ICommand OnAny { get; set; }


        /// <summary>
        /// By default the cancel option shows the localized close text and has no command.
        /// </summary>
        private CustomActionSheetOption cancel = new CustomActionSheetOption(AppResources.CloseButton,null);
        public new CustomActionSheetOption Cancel
        {
            get { return cancel; }
            set
            {
                cancel = value;
                base.Cancel = value;
            }
        }

        List<CustomActionSheetOption> options;
        public new List<CustomActionSheetOption> Options
        {
            get { return options; }
            set
            {
                options = value;
                // The base receives a separate List copy, and null stays null. Later changes to
                // the list returned by the getter reach the base only when the property is
                // assigned again.
                base.Options = value?.ToList<ActionSheetOption>();
            }
        }


        public TALNOFENActionSheetConfig() : base()
        {
        }

        public TALNOFENActionSheetConfig(ActionSheetConfig config)
        {
            AndroidStyleId = config.AndroidStyleId;
            // The plain cancel option is wrapped so that its Action becomes the new option's
            // Command; Destructive is copied without wrapping.
            this.Cancel = new CustomActionSheetOption(config.Cancel);
            this.Destructive = config.Destructive;
            this.ItemIcon = config.ItemIcon;
            this.Message = config.Message;

            this.Options = config.Options.Select(c => new CustomActionSheetOption(c)).ToList();
            this.Title = config.Title;
            this.UseBottomSheet = config.UseBottomSheet;
        }

    }

    public class CustomActionSheetOption : ActionSheetOption
    {

        private Action action;

        public ICommand Command { get; set; }

        public new Action Action
        {
            get { return action; }
            // Assigning here also sets base.Action, which is the delegate the library invokes on a
            // tap.
            private set
            {
                action = value;
                base.Action = value;
            }
        }

        public CustomActionSheetOption(string text, ICommand command = null, string icon = null)
            : base(text, null, icon)
        {
            this.Command = command;
            // Reads Command and AfterAction at tap time, not at construction, so replacing either
            // later changes what a tap does.
            Action = () => {
                if (Command?.CanExecute(null) ?? false) Command.Execute(null);
                if (AfterAction?.CanExecute(null) ?? false) AfterAction.Execute(null);
            };
        }

        /// <summary>
        /// Wraps a plain option: a tap runs its action as the command. A null option gives an
        /// option without text or action.
        /// </summary>
        public CustomActionSheetOption(ActionSheetOption option)
            : this(option?.Text, option?.Action == null ? null : new Command(option.Action), option?.ItemIcon)
        {
        }

        public ICommand AfterAction { get; set; }

        /// <summary>
        /// The copied Action still closes over this original option, so the clone's tap runs the
        /// original's Command and AfterAction, not its own.
        /// </summary>
        public CustomActionSheetOption Clone()
        {
            return new CustomActionSheetOption(Text, Command, ItemIcon)
            {
                Action = this.Action,
                AfterAction = this.AfterAction,
                ItemIcon = this.ItemIcon,
                Command = Command,
                Text = this.Text
            };
        }

    }
}
