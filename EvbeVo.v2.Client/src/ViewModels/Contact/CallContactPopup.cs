/*
 * Builds a list of phone numbers for the current relation and its contacts, shows it in a popup,
 * and dials the number the user picks. The relation's own landline and mobile come first. Numbers
 * of contacts linked to the relation follow, then numbers of contacts of its HoofdRelatieId
 * relation, and any number already listed is skipped. A selection becomes a "tel:" URI that is
 * passed to the platform launcher. The method waits until the popup disappears, then disposes the
 * subscription and the view model.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Collections;
using EvbeVo.v2.Client.ViewModels.Generic;
using EvbeVo.v2.Client.ViewModels.Misc;
using Nito.AsyncEx;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Contact;

#nullable enable
public class CallContactPopup
{
      /// <summary>
      /// Returns without showing anything when there is no state manager, no current relation, or
      /// the relation lookup gives null. Otherwise it completes only after the popup has closed.
      /// </summary>
      public static async Task OpenCallContactList(
        IStateManager? StateManager,
        IGenericDataService<Relatie> relationService,
        IGenericDataService<ContactPersoon> contactService,
        IModalNavigationService Navigator,
        IPopupNavigation PopupNavigation)
    {
        if (StateManager?.CurrentRelatie == null)
          return;
        Relatie relation = await relationService.GetByIdAsync((object) StateManager.CurrentRelatie);
        AsyncObservableCollection<ContactPersonListItem> contacts = new AsyncObservableCollection<ContactPersonListItem>();
        if (relation == null)
          return;
        // The relation's own numbers are not checked for duplicates, so equal Telefoon and Mobiel
        // values both appear. These rows show the relation name with an empty department.
        if (!string.IsNullOrEmpty(relation.Telefoon))
          contacts.Add(new ContactPersonListItem(relation.Naam, "", "", relation.Telefoon));
        if (!string.IsNullOrEmpty(relation.Mobiel))
          contacts.Add(new ContactPersonListItem(relation.Naam, "", "", relation.Mobiel));
        foreach (ContactPersoon contact in new AsyncObservableCollection<ContactPersoon>(await contactService.GetAllAsync((Expression<Func<ContactPersoon, bool>>) (x => x.RelatieId == relation.RelatieId))))
        {
          // All scans the whole list for each candidate number. For example, a contact whose
          // Telefoon equals the relation's Mobiel adds no row. Achternaam is used as the name and
          // Afdeling as the department.
          if (!string.IsNullOrEmpty(contact.Telefoon) && contacts.All<ContactPersonListItem>((Func<ContactPersonListItem, bool>) (o => o.PhoneNumber != contact.Telefoon)))
            contacts.Add(new ContactPersonListItem(contact.Achternaam, "", contact.Afdeling, contact.Telefoon));
          if (!string.IsNullOrEmpty(contact.Mobiel) && contacts.All<ContactPersonListItem>((Func<ContactPersonListItem, bool>) (o => o.PhoneNumber != contact.Mobiel)))
            contacts.Add(new ContactPersonListItem(contact.Achternaam, "", contact.Afdeling, contact.Mobiel));
        }
        // The cast lifts the comparison to Guid?. When HoofdRelatieId is null, the comparison is
        // false for every non-null RelatieId.
        foreach (ContactPersoon contact in new AsyncObservableCollection<ContactPersoon>(await contactService.GetAllAsync((Expression<Func<ContactPersoon, bool>>) (x => (Guid?) x.RelatieId == relation.HoofdRelatieId))))
        {
          if (!string.IsNullOrEmpty(contact.Telefoon) && contacts.All<ContactPersonListItem>((Func<ContactPersonListItem, bool>) (o => o.PhoneNumber != contact.Telefoon)))
            contacts.Add(new ContactPersonListItem(contact.Achternaam, "", contact.Afdeling, contact.Telefoon));
          if (!string.IsNullOrEmpty(contact.Mobiel) && contacts.All<ContactPersonListItem>((Func<ContactPersonListItem, bool>) (o => o.PhoneNumber != contact.Mobiel)))
            contacts.Add(new ContactPersonListItem(contact.Achternaam, "", contact.Afdeling, contact.Mobiel));
        }
        // Each row shows the name and department side by side, with the phone number below them.
        // The binding paths must match the property names on ContactPersonListItem.
        DataTemplate dataTemplate = new DataTemplate((Func<object>) (() =>
        {
          ViewCell viewCell = new ViewCell();
          StackLayout stackLayout1 = new StackLayout();
          StackLayout stackLayout2 = new StackLayout();
          stackLayout2.Orientation = StackOrientation.Horizontal;
          Label label1 = new Label();
          label1.SetBinding(Label.TextProperty, (BindingBase) new Binding("Fullname"));
          Label label2 = new Label();
          label2.SetBinding(Label.TextProperty, (BindingBase) new Binding("Department"));
          Label label3 = new Label();
          label3.SetBinding(Label.TextProperty, (BindingBase) new Binding("PhoneNumber"));
          stackLayout2.Children.Add((View) label1);
          stackLayout2.Children.Add((View) label2);
          stackLayout1.Children.Add((View) stackLayout2);
          stackLayout1.Children.Add((View) label3);
          viewCell.View = (View) stackLayout1;
          return viewCell;
        }));
        // The popup's Disappearing handler sets this event and the method awaits it below, which
        // keeps the method suspended while the popup is on screen.
        AsyncManualResetEvent closingEvent = new AsyncManualResetEvent();
        ContactPersonSelectionListViewModel vm = new ContactPersonSelectionListViewModel(relation.Naam ?? "", contacts);
        vm.ItemTemplate = dataTemplate;
        vm.AutoCloseOnSelect = true;
        try
        {
          IDisposable d = vm.ItemSelection.Subscribe(c =>
          {
            string phoneNumber = c.PhoneNumber;
            // OpenAsync is not awaited, so the handler returns at once.
            Launcher.OpenAsync(new Uri("tel:" + phoneNumber));
          });
          // The navigator resolves the page for the view model. Only a PopupPage can be pushed
          // here.
          PopupPage? nav = Navigator.GetPageForViewModel(vm, null) as PopupPage;
          nav.Disappearing += (EventHandler) ((s, e) => closingEvent.Set());
          await PopupNavigation.PushAsync(nav, true);
          // The subscription stays active during this wait, so every selection made before the
          // popup disappears dials a number.
          await closingEvent.WaitAsync();
          d.Dispose();
        }
        finally
        {
          // Runs on every exit, including when the push or the wait throws.
          vm?.Dispose();
        }
    }
}
