/*
 * Holds the bindable state of a KeuringsObject screen: the current and initial entity, the
 * selected Categorie, Soort, Merk and Type lookups, values derived from them, UI flags, an error
 * message and the command slots the view binds to. Most setters follow one pattern: return when
 * the new value equals the old, store it, then raise a change notification. CurrentKeuringsObject
 * is the hub. KeuringsFrequentie, Bouwjaar, EindeLevensduur and the strings built from them read
 * and write straight through it, so its setter re-raises their notifications. Some selections and
 * heights also feed derived read-only properties, and their setters notify those as well.
 */
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using System.Windows.Input;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using Xamarin.Forms;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Localization;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
	public partial class KeuringsObjectViewModel : CYSANOValidatingScreen, IIsSingleton
	{
		/// <summary>
		/// Collects disposables so they can all be released with one Dispose call on the
		/// CompositeDisposable.
		/// </summary>
		readonly CompositeDisposable _disposable;
		private readonly IScanner _scanner;
		private readonly IFileHelper _filehelper;
        private readonly INfcReader mNfcReader;
        private bool _firstLoad = true;
        IDisposable _scannerDisposable;
        private bool mIsAnsul;

        private readonly IGenericDataService<StamtabelKeuringsObjectKenmerk> mStamtabelKeuringsObjectKenmerkService;
        private readonly IArticleService mArticleService;
        private readonly IPdaSettingsService mPdaSettingsService;
        private readonly IServiceOrderService mServiceOrderService;
        private readonly IInspectionObjectService mInspectionObjectService;
        private readonly IValidationService mValidationService;

        public override string Title
		{
			// With no current object, the placeholder receives null, which string.Format renders
			// as an empty string.
			get { return string.Format(AppResources.KeuringsObjectViewModel__Keuringsobject____0_, CurrentKeuringsObject?.Nummmer); }
		}

		ImageSource _image;
		public ImageSource Image
		{
			get { return _image; }
			set
			{
				// Static Equals treats two nulls as equal and otherwise defers to the value's own
				// Equals, so reassigning the same instance raises nothing.
				if (Equals(_image, value)) return;
				_image = value;
				OnPropertyChanged();
			}
		}
        /// <summary>
        /// Kept apart from CurrentKeuringsObject: setting either one leaves the other untouched and
        /// raises only its own notification.
        /// </summary>
        private EvbeVo.v2.Client.Domain.Entities.KeuringsObject _initialKeuringsObject;
        public EvbeVo.v2.Client.Domain.Entities.KeuringsObject InitialKeuringsObject
		{
			get { return _initialKeuringsObject; }
			set
			{
				if (Equals(_initialKeuringsObject, value)) return;
				_initialKeuringsObject = value;
				OnPropertyChanged();
			}
		}

		EvbeVo.v2.Client.Domain.Entities.KeuringsObject _currentKeuringsObject;
		public EvbeVo.v2.Client.Domain.Entities.KeuringsObject CurrentKeuringsObject
		{
			get { return _currentKeuringsObject; }
			set
			{
				// Every listed property reads through _currentKeuringsObject, so without these
				// calls bindings would keep values from the previous object. InitialKeuringsObject
				// is not among them.
				if (Equals(_currentKeuringsObject, value)) return;
				_currentKeuringsObject = value;
				OnPropertyChanged(nameof(Title));
				OnPropertyChanged(nameof(KeuringsFrequentie));
				OnPropertyChanged(nameof(Bouwjaar));
				OnPropertyChanged(nameof(EindeLevensduurEntry));
				OnPropertyChanged(nameof(EindeLevensduur));
				OnPropertyChanged(nameof(StrEindeLevensduur));
                OnPropertyChanged(nameof(CurrentKeuringsObject));
            }
		}

		StamtabelLabelsOptioneleVelden _currentLabelsOptioneleVelden;

		public StamtabelLabelsOptioneleVelden CurrentLabelsOptioneleVelden
		{
			get { return _currentLabelsOptioneleVelden; }
			set
			{
				if (Equals(_currentLabelsOptioneleVelden, value)) return;
				_currentLabelsOptioneleVelden = value;
				OnPropertyChanged();
			}
		}
		CurrentTextBoxSelected _currentTextBox;
		public CurrentTextBoxSelected CurrentTextBox
		{
			get { return _currentTextBox; }
			set
			{
				// Uses the type's == operator rather than Equals, unlike the reference-typed
				// properties above.
				if (_currentTextBox == value) return;
				_currentTextBox = value;
				OnPropertyChanged();
			}
		}

		StamtabelKeuringsObjectKenmerk _selectedCategorie;
		public StamtabelKeuringsObjectKenmerk SelectedCategorie
		{
			get { return _selectedCategorie; }
			set
			{
				if (Equals(_selectedCategorie, value)) return;
				_selectedCategorie = value;
				// SelectedCategory is derived from this value and has no setter, so it is only
				// refreshed through this call.
				OnPropertyChanged(nameof(SelectedCategory));
				OnPropertyChanged();
			}
		}

		StamtabelKeuringsObjectKenmerk _selectedSoort;
		public StamtabelKeuringsObjectKenmerk SelectedSoort
		{
			get { return _selectedSoort; }
			set
			{
				if (Equals(_selectedSoort, value)) return;
				_selectedSoort = value;
				// SelectedKind is derived from this value and is only refreshed through this call.
				OnPropertyChanged(nameof(SelectedKind));
				OnPropertyChanged();
			}
		}

		StamtabelKeuringsObjectKenmerk _selectedMerk;
		public StamtabelKeuringsObjectKenmerk SelectedMerk
		{
			get { return _selectedMerk; }
			set
			{
				if (Equals(_selectedMerk, value)) return;
				_selectedMerk = value;
				OnPropertyChanged();
			}
		}

		StamtabelKeuringsObjectKenmerk _selectedType;
		public StamtabelKeuringsObjectKenmerk SelectedType
		{
			get { return _selectedType; }
			set
			{
				if (Equals(_selectedType, value)) return;
				_selectedType = value;
				// StrEindeLevensduur reads the Levensduur from this type's config, so it must be
				// recomputed when the type changes.
				OnPropertyChanged(nameof(StrEindeLevensduur));
				OnPropertyChanged();
			}
		}

		public string SelectedCategory
		{
			get
			{
				// Globals.UseThirdLanguage decides which description is shown. Either branch
				// returns null when nothing is selected.
				if (Globals.UseThirdLanguage)
				{
					return SelectedCategorie?.ThirdLanguageDescription;
				}
				return SelectedCategorie?.Omschrijving;
			}
		}

		public string SelectedKind
		{
			get
			{
				if (Globals.UseThirdLanguage)
				{
					return SelectedSoort?.ThirdLanguageDescription;
				}
				return SelectedSoort?.Omschrijving;
			}
		}
		Guid? _parentKo;

		public Guid? ParentKO
		{
			get { return _parentKo; }
			set
			{
				// Boxed Guid? values compare by value here, and null equals null, so an unchanged
				// parent raises nothing.
				if (Equals(_parentKo, value)) return;
				_parentKo = value;
				OnPropertyChanged();
			}
		}

		bool _isNew;
		public bool IsNew
		{
			get { return _isNew; }
			set
			{
				if (_isNew == value) return;
				_isNew = value;
				OnPropertyChanged();
			}
		}

		bool _doDispose;
		public bool DoDispose
		{
			get { return _doDispose; }
			set
			{
				if (_doDispose == value) return;
				_doDispose = value;
				OnPropertyChanged();
			}
		}

		bool _showMapViewButton;
		public bool ShowMapViewButton
		{
			get { return _showMapViewButton; }
			set
			{
				if (_showMapViewButton == value) return;
				_showMapViewButton = value;
				OnPropertyChanged();
			}
		}

		string _inPageTitle;
		public string InPageTitle
		{
			get { return _inPageTitle; }
			set
			{
				// The comparison ignores case under the current culture, so a title that differs
				// only in letter case is neither stored nor notified.
				if (string.Equals(_inPageTitle, value, StringComparison.CurrentCultureIgnoreCase)) return;
				_inPageTitle = value;
				OnPropertyChanged();
			}
		}

        bool _alreadySaved;
        public bool AlreadySaved
        {
            get { return _alreadySaved; }
            set
            {
                if (_alreadySaved == value) return;
                _alreadySaved = value;
                OnPropertyChanged();
            }
        }

        private Guid? _loadedKo;
        public Guid? LoadedKeuringsObject
        {
            get { return _loadedKo; }
            set
            {
                if (_loadedKo == value) return;
                _loadedKo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Pass-through to the entity, with no field of its own. With no current object the written
        /// value is dropped, but the notification still fires, so the binding rereads null.
        /// </summary>
        public short? KeuringsFrequentie
        {
            get
            {
                return CurrentKeuringsObject?.KeuringsFrequentie;
            }
            set
            {
                // Compares against the getter, which reads the entity, so a value already on the
                // object raises nothing.
                if (KeuringsFrequentie == value) return;
                if (CurrentKeuringsObject != null)
                {
                    CurrentKeuringsObject.KeuringsFrequentie = value;
                }
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Same pass-through rule as KeuringsFrequentie: without a current object the year is
        /// discarded and the getter keeps returning null.
        /// </summary>
        public short? Bouwjaar
        {
            get
            {
                return CurrentKeuringsObject?.Bouwjaar;
            }
            set
            {
                if (Bouwjaar == value) return;
                if (CurrentKeuringsObject != null)
                {
                    CurrentKeuringsObject.Bouwjaar = value;
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Read-only day-month-year text of AfschijvingsJaar, for example 5 March 2030 becomes
        /// "05-03-2030". It is null when there is no object or no date. It is notified by the
        /// CurrentKeuringsObject setter, not by EindeLevensduur's setter.
        /// </summary>
        public string EindeLevensduurEntry => CurrentKeuringsObject?.AfschijvingsJaar?.ToString("dd-MM-yyyy");

        public DateTime? EindeLevensduur
        {
            get
            {
                return CurrentKeuringsObject?.AfschijvingsJaar;
            }
            set
            {
                // Unlike the two pass-throughs above, this setter raises its notification only
                // when a current object exists to hold the date.
                if (EindeLevensduur == value) return;
                if(CurrentKeuringsObject != null)
                {
                    CurrentKeuringsObject.AfschijvingsJaar = value;
                    NotifyOfPropertyChange();
                }
            }
        }
        public string StrEindeLevensduur
        {
            get
            {
                // Returns null when there is no build year, no selected type or no config for it.
                // The ?. chain makes the whole right-hand comparison nullable.
                if (CurrentKeuringsObject?.Bouwjaar == null || SelectedType?.StamtabelKeuringsObjectKenmerkConfig?.Levensduur == null) return null;
                // Levensduur is added as months to 1 January of the build year. For example,
                // Bouwjaar 2015 with Levensduur 120 gives 1 January 2025. A year outside 1 to 9999
                // makes the DateTime constructor throw ArgumentOutOfRangeException.
                var endOfLife = new DateTime((int)CurrentKeuringsObject.Bouwjaar, 1, 1).AddMonths(SelectedType.StamtabelKeuringsObjectKenmerkConfig.Levensduur);
                // Only the year is shown, in parentheses, so a lifetime of 126 months from 2015
                // still yields "(2025)".
                return $"({endOfLife.Year})";
            }
        }

        bool _pickerIsOpen;
        /// <summary>
        /// Private property that owns the _pickerIsOpen field. It raises both its own name and
        /// PickerIsOpen, so the public property is notified even when only this one is set.
        /// </summary>
        private bool mPickerIsOpen
        {
            get
            {
                return _pickerIsOpen;
            }
            set
            {
                if (_pickerIsOpen == value) return;
                _pickerIsOpen = value;
                OnPropertyChanged(nameof(PickerIsOpen));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Wraps mPickerIsOpen and adds one more notification after the inner setter has already
        /// raised PickerIsOpen.
        /// </summary>
        public bool PickerIsOpen
        {
            get { return mPickerIsOpen; }
            set
            {
                if (PickerIsOpen == value) return;
                mPickerIsOpen = value;
                NotifyOfPropertyChange();
            }
        }

        private short mObjectAmountHeight;
        public short ObjectAmountHeight
        {
            get
            {
                return mObjectAmountHeight;
            }
            set
            {
                if (mObjectAmountHeight == value) return;
                mObjectAmountHeight = value;
                // ShowAmount is computed from this height, so it has to be notified alongside it.
                OnPropertyChanged(nameof(ShowAmount));
                NotifyOfPropertyChange();
            }
        }

        private short mTypeDescriptionHeight;
        public short TypeDescriptionHeight
        {
            get
            {
                return mTypeDescriptionHeight;
            }
            set
            {
                if (mTypeDescriptionHeight == value) return;
                mTypeDescriptionHeight = value;
                OnPropertyChanged();
            }
        }

        public bool ShowAmount
        {
            // A height of 0 hides the amount; any positive value, such as 40, shows it. Negative
            // heights also hide it.
            get { return ObjectAmountHeight > 0; }
        }

        /// <summary>
        /// A plain List raises no events, so adding or removing items in place does not update
        /// bindings. Only assigning a new list notifies.
        /// </summary>
        List<string> _objectInvalidCharacters;

        public List<string> ObjectInvalidCharacters
        {
            get { return _objectInvalidCharacters; }
            set
            {
                if (Equals(_objectInvalidCharacters, value)) return;
                _objectInvalidCharacters = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// As with ObjectInvalidCharacters, bindings only see a new list instance, not changes made
        /// inside the current one.
        /// </summary>
        List<ValidationRules> _validationRules;
        public List<ValidationRules> ValidationRules
        {
            get { return _validationRules; }
            set
            {
                if (Equals(_validationRules, value)) return;
                _validationRules = value;
                OnPropertyChanged();
            }
        }

        private int? _statusAfterEditing;
        public int? StatusAfterEditing
        {
            get { return _statusAfterEditing; }
            set
            {
                if (_statusAfterEditing == value) return;
                _statusAfterEditing = value;
                OnPropertyChanged();
            }
        }

        private bool _followUpMandatoryAfterEditing;
        public bool FollowUpMandatoryAfterEditing
        {
            get { return _followUpMandatoryAfterEditing; }
            set
            {
                if (_followUpMandatoryAfterEditing == value) return;
                _followUpMandatoryAfterEditing = value;
                OnPropertyChanged();
            }
        }

        private bool mShowErrorMessage;
        public bool ShowErrorMessage
        {
            get
            {
                return mShowErrorMessage;
            }
            set
            {
                if (mShowErrorMessage == value) return;
                mShowErrorMessage = value;
                OnPropertyChanged();
            }
        }
        private string mErrorMessage;
        public string ErrorMessage
        {
            get
            {
                return mErrorMessage;
            }
            set
            {
                // The case-insensitive check means a message that changes only in letter case
                // keeps the old text and raises nothing.
                if (string.Equals(mErrorMessage, value, StringComparison.CurrentCultureIgnoreCase)) return;
                mErrorMessage = value;

                // Null, empty or whitespace-only text hides the message, and any other text shows
                // it. ShowErrorMessage is set before the notifications below, so bindings reading
                // both see consistent values.
                ShowErrorMessage = !string.IsNullOrWhiteSpace(value);

                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(ShowErrorMessage));
            }
        }

        /// <summary>
        /// The view supplies a string parameter with each execution. The command instance is
        /// replaceable and notifies on change like the other command slots.
        /// </summary>
        Command<string> _changeScanTarget;
		public Command<string> ChangeScanTarget
		{
			get { return _changeScanTarget; }
			set
			{
				if (Equals(_changeScanTarget, value)) return;
				_changeScanTarget = value;
				OnPropertyChanged();
			}
		}

		ICommand _openMapViewCommand;
		/// <summary>
		/// Exposed as ICommand, unlike the Command-typed slots, so any ICommand implementation can
		/// be assigned.
		/// </summary>
		public ICommand OpenMapViewCommand
		{
			get { return _openMapViewCommand; }
			set
			{
				if (Equals(_openMapViewCommand, value)) return;
				_openMapViewCommand = value;
				OnPropertyChanged();
			}
		}

		ICommand _photoCommand;
		public ICommand PhotoCommand
		{
			get { return _photoCommand; }
			set
			{
				if (Equals(_photoCommand, value)) return;
				_photoCommand = value;
				OnPropertyChanged();
			}
		}

		ICommand _pickPhotoCommand;
		public ICommand PickPhotoCommand
		{
			get { return _pickPhotoCommand; }
			set
			{
				if (Equals(_pickPhotoCommand, value)) return;
				_pickPhotoCommand = value;
				OnPropertyChanged();
			}
		}

		Command _scanCommand;
		/// <summary>
		/// Command slots only notify when the instance itself is replaced. Changes to whether a
		/// command can run are signalled by the command, not by this property.
		/// </summary>
		public Command ScanCommand
		{
			get { return _scanCommand; }
			set
			{
				if (Equals(_scanCommand, value)) return;
				_scanCommand = value;
				OnPropertyChanged();
			}
		}

        Command<string> mOpenKenmerkCommand;
		/// <summary>
		/// Takes a string parameter from the view, like ChangeScanTarget.
		/// </summary>
		public Command<string> OpenKenmerkCommand
		{
			get { return mOpenKenmerkCommand; }
			set
			{
				if (Equals(mOpenKenmerkCommand, value)) return;
				mOpenKenmerkCommand = value;
				OnPropertyChanged();
			}
		}

		Command _openLocatieCommand;
		public Command OpenLocatieCommand
		{
			get { return _openLocatieCommand; }
			set
			{
				if (Equals(_openLocatieCommand, value)) return;
				_openLocatieCommand = value;
				OnPropertyChanged();
			}
		}

		Command _parentListReloadCommand;
		public Command ParentListReloadCommand
		{
			get { return _parentListReloadCommand; }
			set
			{
				if (Equals(_parentListReloadCommand, value)) return;
				_parentListReloadCommand = value;
				OnPropertyChanged();
			}
		}

		Command _resetDatePickerCommand;
		public Command ResetDatePickerCommand
		{
			get { return _resetDatePickerCommand; }
			set
			{
				if (Equals(_resetDatePickerCommand, value)) return;
				_resetDatePickerCommand = value;
				OnPropertyChanged();
			}
		}

		Command _openDatePickerCommand;
		public Command OpenDatePickerCommand
		{
			get { return _openDatePickerCommand; }
			set
			{
				if (Equals(_openDatePickerCommand, value)) return;
				_openDatePickerCommand = value;
				OnPropertyChanged();
			}
		}

		Command _setEndOfLifePropertyCommand;
		public Command SetEndOfLifePropertyCommand
		{
			get { return _setEndOfLifePropertyCommand; }
			set
			{
				if (Equals(_setEndOfLifePropertyCommand, value)) return;
				_setEndOfLifePropertyCommand = value;
				OnPropertyChanged();
			}
		}

		Command _pickerClosed;
		public Command PickerClosed
		{
			get { return _pickerClosed; }
			set
			{
				if (Equals(_pickerClosed, value)) return;
				_pickerClosed = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Replacing the collection raises this property's notification. Items added or removed
		/// inside it are reported by ObservableCollection's own collection-changed events.
		/// </summary>
		ObservableCollection<Keuzelijst> _accuKeuzeLijstItems;
		public ObservableCollection<Keuzelijst> AccuKeuzeLijstItems
		{
			get { return _accuKeuzeLijstItems; }
			set
			{
				if (Equals(_accuKeuzeLijstItems, value)) return;
				_accuKeuzeLijstItems = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Follows the same rule as AccuKeuzeLijstItems: the setter handles replacement, and the
		/// collection itself reports changes to its items.
		/// </summary>
		ObservableCollection<Keuzelijst> _lampKeuzeLijstItems;
		public ObservableCollection<Keuzelijst> LampKeuzeLijstItems
		{
			get { return _lampKeuzeLijstItems; }
			set
			{
				if (Equals(_lampKeuzeLijstItems, value)) return;
				_lampKeuzeLijstItems = value;
				OnPropertyChanged();
			}
		}

	}
}
