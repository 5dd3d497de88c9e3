/*
 * Edits one contact person. Initialisation either loads the contact by CurrentContactpersoonId or
 * creates a new one linked to StateManager.CurrentRelatie. Two validation rules require a last
 * name and an email, and CanCloseAsync uses them to decide whether to save and whether the page
 * may close. When errors exist, the user can confirm closing without saving. CancelCommand skips
 * the checks through overrideError, and in debtor mode the contact is never saved.
 */
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Windows.Input;
using EvbeVo.v2.Client.Domain.Entities;
using Acr.UserDialogs;
using System.Threading;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using Caliburn.Micro.Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Contact
{
    public class ContactpersonViewModel : CYSANOValidatingScreen
    {
        private readonly IGenericDataService<ContactPersoon> mContactService;
        /// <summary>
        /// Set by CancelCommand or by a confirmed discard. Once true, CanCloseAsync allows closing
        /// at once and never saves.
        /// </summary>
        private bool overrideError;
        private ContactPersoon currentContactpersoon;
        private Guid? currentContactpersoonId;
        private bool isDebiteur;

        public ContactpersonViewModel(IGenericDataService<ContactPersoon> contactService)
        {
            // A null service is rejected at construction.
            mContactService = contactService ??
                                   throw new ArgumentException(nameof(contactService));
            //validations
            AddValidationRule(() => CurrentContactpersoon)
                .Condition(() => CurrentContactpersoon == null || string.IsNullOrWhiteSpace(CurrentContactpersoon.Achternaam))
                .Message(string.Format(AppResources.XMayNotBeEmpty, AppResources.LastNameLabel));
            // A Condition that is true marks the rule as failed, and a null contact fails both
            // rules. For example, Achternaam "Jansen" with Email "  " fails only this email rule.
            AddValidationRule(() => CurrentContactpersoon)
                .Condition(() => CurrentContactpersoon == null || string.IsNullOrWhiteSpace(CurrentContactpersoon.Email))
                .Message(string.Format(AppResources.XMayNotBeEmpty, AppResources.EmailLabel));
            
        }

        public ContactPersoon CurrentContactpersoon
        {
            get { return currentContactpersoon; }
            set
            {
                if (Equals(currentContactpersoon, value))
                    return;

                currentContactpersoon = value;
                NotifyOfPropertyChange(() => Title);
                NotifyOfPropertyChange(() => CurrentContactpersoon);
            }
        }

        /// <summary>
        /// Id van de selecteerde contactpersoon
        /// </summary>
        public Guid? CurrentContactpersoonId
        {
            get { return currentContactpersoonId; }
            set
            {
                // Nullable.Equals compares the two optional ids by value, and treats two nulls as
                // equal.
                if (Nullable.Equals(currentContactpersoonId, value))
                    return;

                currentContactpersoonId = value;
                NotifyOfPropertyChange(() => CurrentContactpersoonId);
            }
        }

        public bool IsDebiteur
        {
            get { return isDebiteur; }
            set
            {
                if (isDebiteur == value)
                    return;

                isDebiteur = value;
                NotifyOfPropertyChange(() => IsDebiteur);
            }
        }

        public ICommand CancelCommand => new AsyncCommand(() =>
        {
            // Set before popping, so the CanCloseAsync call that follows allows the close without
            // a dialog or a save.
            overrideError = true;
            return Navigator.PopAsync();
        }, errorHandler: Logger);

        public override string Title =>
            string.Format(AppResources.ContactpersonViewModel__Contactpersoon____0_, CurrentContactpersoon?.DisplayNaam);

        public override async Task<bool> CanCloseAsync(CancellationToken cancellationToken)
        {
            if (overrideError)
                return true;

            // When validation fails, the user is asked whether to close anyway. Yes sets
            // overrideError and allows closing without saving; No keeps the page open.
            if (HasError)
            {

                bool hasConfirm = await UserDialogs.ConfirmAsync(Error, null, AppResources.Yes,
                    AppResources.No);
                overrideError = hasConfirm;
            }

            // Saves only a valid contact outside debtor mode. A valid contact in debtor mode
            // closes without an update.
            if (!HasError && !IsDebiteur)
            {
                await mContactService.UpdateAsync(CurrentContactpersoon);
                
            }

            // Closing is allowed when the contact is valid, or when an error was confirmed away.
            return HasError == false || overrideError;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            // An id passed in through navigation means editing an existing contact; without one, a
            // new contact is created.
            if (CurrentContactpersoonId != null)
            {
                CurrentContactpersoon = await mContactService.GetByIdAsync(CurrentContactpersoonId);
            }
            else
            {
                // One new Guid serves as both ContactpersoonId and the string Id. RelatieId falls
                // back to Guid.Empty when no current relation is set.
                var id = Guid.NewGuid();
                CurrentContactpersoon = new ContactPersoon
                {
                    RelatieId = StateManager.CurrentRelatie ?? Guid.Empty,
                    ContactpersoonId = id,
                    Id = id.ToString()
                };
            }
        }
    }
}
