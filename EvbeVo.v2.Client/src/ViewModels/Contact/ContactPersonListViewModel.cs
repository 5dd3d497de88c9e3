/*
 * Lists the contact persons of one relation, which navigation supplies through CurrentRelatie
 * together with the IsDebiteur flag. Each activation reloads the contacts from DataService,
 * filtered on the relation's RelatieId. NewCommand and item taps open ContactpersonViewModel and
 * forward IsDebiteur, so the detail page knows whether it may save.
 */
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Localization;
using Caliburn.Micro.Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using System;

namespace EvbeVo.v2.Client.ViewModels.Contact
{
    public class ContactPersonListViewModel : CYSANOScreen
    {
        private Relatie currentRelatie;
        private ObservableCollection<ContactPersoon> contacts;
        private bool isDebiteur;
        public Relatie CurrentRelatie
        {
            get { return currentRelatie; }
            set
            {
                if (Equals(currentRelatie, value))
                    return;

                currentRelatie = value;
                // Title is built from CurrentRelatie.Naam, so it is refreshed whenever the
                // relation changes.
                NotifyOfPropertyChange(() => Title);
                NotifyOfPropertyChange(() => CurrentRelatie);
            }
        }

        public ObservableCollection<ContactPersoon> Contacts
        {
            get { return contacts; }
            set
            {
                if (Equals(contacts, value))
                    return;

                contacts = value;
                NotifyOfPropertyChange(() => Contacts);
            }
        }

        public override string Title =>
            string.Format(AppResources.ContactPersonListViewModel_ContactPersons____0_, CurrentRelatie.Naam);

        public bool IsDebiteur
        {
            get { return isDebiteur; }
            set
            {
                if (isDebiteur == value)
                    return;

                isDebiteur = value;
                NotifyOfPropertyChange(() => NewCommand);
                NotifyOfPropertyChange(() => IsDebiteur);
            }
        }

        public override bool AllowSyncForce => true;

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // The list is reloaded on every activation, before the base activation runs. When
            // CurrentRelatie is null, Contacts keeps its previous value.
            if (CurrentRelatie != null)
                Contacts = await DataService.GetObservableCollection<ContactPersoon>(
                    x => x.RelatieId == CurrentRelatie.RelatieId);

            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// No contact id is passed, so the detail page creates a new contact person.
        /// </summary>
        public Command NewCommand => new Command(() =>
        {
            Navigator.For<ContactpersonViewModel>()
                .WithParam(x => x.IsDebiteur, IsDebiteur)
                .Navigate(true);
        });

        public void OnItemTapped(object source)
        {
            // Taps that do not come from a ListView, or whose selection is not a ContactPersoon,
            // are ignored.
            if (!(source is ListView view))
                return;
            if (!(view.SelectedItem is ContactPersoon contactpersoon))
            {
                return;
            }

            // Clearing the selection keeps the row from staying selected, so the same contact can
            // be tapped again.
            view.SelectedItem = null;

            Navigator.For<ContactpersonViewModel>()
                .WithParam(x => x.CurrentContactpersoonId, contactpersoon.ContactpersoonId)
                .WithParam(x => x.IsDebiteur, IsDebiteur)
                .Navigate(false);
        }
    }
}
