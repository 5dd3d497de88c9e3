/*
 * Hosts content in a popup, with OK and Cancel buttons whose texts and commands can be bound. The
 * content is either a plain Xamarin.Forms View or a Caliburn.Micro Screen, depending on which
 * constructor is used. CenterContent drives the IsCentered layout option. The OK command has no
 * default and must be assigned. Cancel falls back to a command that pops the top popup page.
 */
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Extensions.Helper;
using Caliburn.Micro;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using EvbeVo.v2.Client.Localization;


namespace EvbeVo.v2.Client.ViewModels.Generic
{
    public class PopupPageViewModel: CYSANOValidatingScreen
    {
        /// <summary>
        /// Content starts out centered.
        /// </summary>
        private bool _centerContent = true;
        private Screen contentViewModel;
        private View contentView;
        private ICommand _okButtonCommand;
        private ICommand cancelButtonCommand;
        public override string Title { get; } = AppResources.PopupPageViewModel__Popup;
        public Screen ContentViewModel
        {
            get => contentViewModel;
            set
            {
                if (Equals(contentViewModel, value)) return;
                contentViewModel = value;
                OnPropertyChanged(nameof(ContentViewModel));
            }
        }
        public bool CenterContent
        {
            get => _centerContent;
            set
            {
                if (_centerContent == value) return;
                _centerContent = value;
                // IsCentered is computed from CenterContent, so bindings to it are told to refresh
                // as well.
                OnPropertyChanged(nameof(IsCentered));
                OnPropertyChanged(nameof(CenterContent));
            }
        }

        /// <summary>
        /// For example, CenterContent false gives StartAndExpand, and true gives CenterAndExpand.
        /// </summary>
        public LayoutOptions IsCentered
        {
            get
            {
                if (CenterContent == false)
                    return LayoutOptions.StartAndExpand;
                return LayoutOptions.CenterAndExpand;
            }
        }

        public View ContentView
        {
            get => contentView;
            set
            {
                if (Equals(contentView, value)) return;
                contentView = value;
                OnPropertyChanged(nameof(ContentView));
            }
        }

        public ICommand OkButtonCommand
        {
            get => _okButtonCommand;
            set
            {
                if (Equals(_okButtonCommand, value)) return;
                _okButtonCommand = value;
                OnPropertyChanged(nameof(OkButtonCommand));
            }
        }

        public string OkText
        {
            get => _mOkText;
            set
            {
                if (string.Equals(_mOkText, value, StringComparison.Ordinal)) return;
                _mOkText = value;
                OnPropertyChanged(nameof(OkText));
            }
        }

        public ICommand CancelButtonCommand
        {
            get
            {
                // With no command assigned, each read builds a new AsyncCommand that pops the
                // topmost popup with animation, passing Logger as its third argument.
                return cancelButtonCommand ?? new AsyncCommand(async () =>
                {
                    await PopupNavigation.PopAsync(true);
                }, null, Logger);
            }
            set
            {
                if (Equals(cancelButtonCommand, value)) return;
                cancelButtonCommand = value;
                OnPropertyChanged(nameof(CancelButtonCommand));
            }
        }

        /// <summary>
        /// Button texts default to the localized OK and CANCEL resources.
        /// </summary>
        private string _mOkText = AppResources.OK;
        private string _mCancelText = AppResources.CANCEL;

        public string CancelText
        {
            get => _mCancelText;
            set { if (string.Equals(_mCancelText, value, StringComparison.Ordinal)) return; _mCancelText = value; OnPropertyChanged(nameof(CancelText)); }
        }

        /// <summary>
        /// The view is shown as given, and ContentViewModel stays null.
        /// </summary>
        public PopupPageViewModel(View contentView)
        {
            this.ContentView = contentView;
        }

        public PopupPageViewModel(Screen contentView)
        {
            // BuildUp fills the screen's injectable properties from the container. ConductWith
            // then makes the screen's activation, deactivation and closing follow this popup's.
            Caliburn.Micro.IoC.BuildUp(contentView);
            contentView.ConductWith(this);
            this.ContentViewModel = contentView;
        }

        /// <summary>
        /// Neither ContentView nor ContentViewModel is set here; callers assign them afterwards.
        /// </summary>
        public PopupPageViewModel()
        {
            
        }
    }
}
