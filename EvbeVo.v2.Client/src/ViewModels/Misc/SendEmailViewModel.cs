/*
 * Builds a list of e-mail recipients for the current Relatie and service order, lets the user pick
 * addresses from it, and asks the server to mail the chosen reports. On activation LoadContactList
 * fills ContactPersonList. Each tap in OnItemTapped appends the tapped address to the
 * semicolon-separated SelectedEmailAddresses string. OnEmailButtonClicked then syncs, logs in and
 * calls RemoteService once per selected report (EmailServicebon, EmailLooplijst) with that string.
 * It reports progress through a dialog and through the ECommandState value held in StateEmailSend,
 * and the mIsSendingMail flag stops a second send from starting while one runs.
 */
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.DataSync;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Extensions.Collections;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Contact;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Misc
{
	public class SendEmailViewModel : CYSANOScreen
	{
		#region Fields

		/// <summary>
		/// Collects the progress dialogs created for each send so that Dispose releases them
		/// together.
		/// </summary>
		readonly CompositeDisposable mDisposable;
		readonly ISyncService mSyncService;
		readonly IPdaConfigService mPdaConfigService;
		bool mDisposed;
		/// <summary>
		/// Set for the duration of OnEmailButtonClicked and cleared in its finally block; a send
		/// request made while it is true returns at once.
		/// </summary>
		bool mIsSendingMail;
		/// <summary>
		/// Holds an ECommandState cast to int: InProgress, Done or Error.
		/// </summary>
		int mStateEmailSend;
		string mSelectedEmailAddresses;
		bool mEmailServicebon;
		bool mEmailLooplijst;
		AsyncObservableCollection<ContactPersonListItem> mContactPersonList;
		global::EvbeVo.v2.Client.Domain.Entities.ServiceOrder mCurrentServiceOrder;
		Relatie mCurrentRelatie;

		#endregion

		#region Public Properties

		/// <summary>
		/// Like the other properties here, the setter raises PropertyChanged only when the value
		/// actually changes.
		/// </summary>
		public int StateEmailSend
		{
			get { return mStateEmailSend; }
			set
			{
				if (mStateEmailSend == value)
					return;

				mStateEmailSend = value;
				OnPropertyChanged(nameof(StateEmailSend));
			}
		}

        public string SelectedEmailAddresses
        {
            get { return mSelectedEmailAddresses; }
            set
            {
                if (String.Equals(mSelectedEmailAddresses, value, StringComparison.Ordinal))
                    return;

                mSelectedEmailAddresses = value;
                OnPropertyChanged(nameof(SelectedEmailAddresses));
            }
        }

        public bool EmailServicebon
        {
            get { return mEmailServicebon; }
            set
            {
                if (mEmailServicebon == value)
                    return;

                mEmailServicebon = value;
                OnPropertyChanged(nameof(EmailServicebon));
            }
        }

        public bool EmailLooplijst
        {
            get { return mEmailLooplijst; }
            set
            {
                if (mEmailLooplijst == value)
                    return;

                mEmailLooplijst = value;
                OnPropertyChanged(nameof(EmailLooplijst));
            }
        }


        public AsyncObservableCollection<ContactPersonListItem> ContactPersonList
        {
            get { return mContactPersonList; }
            set
            {
                if (Equals(mContactPersonList, value))
                    return;

                mContactPersonList = value;
                OnPropertyChanged(nameof(ContactPersonList));
            }
        }


        public global::EvbeVo.v2.Client.Domain.Entities.ServiceOrder CurrentServiceOrder
        {
            get { return mCurrentServiceOrder; }
            set
            {
                if (Equals(mCurrentServiceOrder, value))
                    return;

                mCurrentServiceOrder = value;
                OnPropertyChanged(nameof(CurrentServiceOrder));
            }
        }

        public Relatie CurrentRelatie
        {
            get { return mCurrentRelatie; }
            set
            {
                if (Equals(mCurrentRelatie, value))
                    return;

                mCurrentRelatie = value;
                OnPropertyChanged(nameof(CurrentRelatie));
            }
        }

        public ICommand NewCommand
        {
            get
            {
                // Opens the contact person screen with no parameter; a new command object is built
                // on each read.
                return new AsyncCommand(() => Navigator.NavigateToViewModelAsync<ContactpersonViewModel>(parameter: null));
            }
        }

        public override string Title
        {
            get { return AppResources.SendEmailViewModel__send_email_list; }
        }


        #endregion
        #region Constructor

        public SendEmailViewModel(ISyncService syncService,
		                          IPdaConfigService pdaConfigService)
        {
			mSyncService = syncService;
			mPdaConfigService = pdaConfigService;
			mDisposable = new CompositeDisposable();
		}


        #endregion
        #region Protected Methods
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Fills the recipient list before the base activation runs.
            await LoadContactList();
            await base.OnActivateAsync(cancellationToken);
        }

        protected override void Dispose(bool disposing)
        {
			// Guarded by mDisposed so a second call does nothing; the resources in mDisposable are
			// released only when disposing is true.
			if (mDisposed)
				return;

			mDisposed = true;

			if (disposing)
				mDisposable.Dispose();

			base.Dispose(disposing);
		}

		protected virtual void ThrowIfDisposed()
		{
			if (mDisposed)
				throw new ObjectDisposedException(GetType().FullName);
		}

        #endregion
        #region Private Methods
        private async Task LoadContactList()
        {
            // Without a current Relatie nothing is loaded and the list is left as it is.
            if (!StateManager.CurrentRelatie.HasValue)
                return;

            CurrentServiceOrder = await DataService.Get<global::EvbeVo.v2.Client.Domain.Entities.ServiceOrder>(StateManager.CurrentServiceOrder);
            CurrentRelatie = await DataService.Get<Relatie>(StateManager.CurrentRelatie);
            // The collection is created once and kept across activations; CheckEmailOke stops
            // addresses already in it from being added again.
            if (ContactPersonList == null)
                ContactPersonList = new AsyncObservableCollection<ContactPersonListItem>();

            // List order: the Relatie's own address (with empty name and department), then its
            // contact persons, then the contact persons of HoofdRelatieId, then the logged-in
            // serviceman.
            string emailaddress = CurrentRelatie.Email;
            if (CheckEmailOke(emailaddress))
            {
                ContactPersonList.Add(new ContactPersonListItem(String.Empty, emailaddress, String.Empty));
            }

            var list = await DataService.GetObservableCollection<ContactPersoon>(x => x.RelatieId == StateManager.CurrentRelatie);

            foreach (var item in list)
            {
                emailaddress = item.Email;
                if (CheckEmailOke(emailaddress))
                {
                    ContactPersonList.Add(new ContactPersonListItem(item.Achternaam, emailaddress, item.Afdeling));
                }
            }

            list = await DataService.GetObservableCollection<ContactPersoon>(x => x.RelatieId == CurrentRelatie.HoofdRelatieId);
            foreach (var item in list)
            {
                emailaddress = item.Email;
                if (CheckEmailOke(emailaddress))
                {
                    ContactPersonList.Add(new ContactPersonListItem(item.Achternaam, emailaddress, item.Afdeling));
                }
            }

            // The serviceman is appended only when no row already has exactly his address; his row
            // uses the logged-in engineer text as its department.
            var engineer = ContactPersonList.FirstOrDefault(x => x.Emailaddress == CurrentServiceman.EmailAdres);
            if (engineer == null)
                ContactPersonList.Add(new ContactPersonListItem(CurrentServiceman?.Achternaam, CurrentServiceman.EmailAdres, AppResources.SendEmailViewModel__Loggedin_engineer));

        }

		private bool CheckEmailOke(string email)
		{
			if (string.IsNullOrEmpty(email))
				return false;
			
			if(ContactPersonList.All(o => o.Emailaddress != email))
			{
				return true;
			}
			return false; 
		}

		public void OnItemTapped(object source)
		{
			try
			{
				// Reads the tapped row from the ListView's SelectedItem; any other source, or an
				// empty selection, is ignored.
				ListView? ls = source as ListView;
				if (ls == null)
					return;

				var item = ls.SelectedItem as ContactPersonListItem;
				if (item == null)
					return;

				if (SelectedEmailAddresses == null)
				{
					SelectedEmailAddresses = item.Emailaddress + ";";
				}
				else
				{
					//check if it already has been choosen
					if(SelectedEmailAddresses.IndexOf(item.Emailaddress,StringComparison.Ordinal)<0)
					{
						SelectedEmailAddresses = SelectedEmailAddresses + item.Emailaddress + ";";
					}
				}
			}
			catch (Exception ex)
			{
				// Logs and rethrows, so the caller still sees the failure.
				Logger.WriteError(ex);
				throw;
			}



		}

        public async Task OnEmailButtonClicked()
        {
            // Nothing is sent while another send runs, when no address is chosen, or when neither
            // report is selected.
            if (mIsSendingMail) return;
            if (string.IsNullOrEmpty(SelectedEmailAddresses)) return;

            if (!EmailServicebon && !EmailLooplijst) return;

            mIsSendingMail = true;
            var progress = UserDialogs.Progress(new ProgressDialogConfig
            {
                AutoShow = false,
                IsDeterministic = true,
                Title = AppResources.EmailRapportage
            });
            // Added to mDisposable so the dialog is released along with the view model.
            mDisposable.Add(progress);
            try
            {
                //in progress
                StateEmailSend = (int)ECommandState.InProgress;
                progress.Show();
                // Progress goes to 5 here, 15 after a successful sync and 65 after the sends, then
                // the dialog is hidden; if the sync fails it stays at 5.
                progress.PercentComplete += 5;
                //synchronise first and then do reporting
                if (Connectivity.NetworkAccess != NetworkAccess.None)
                {
                    await Functions.CheckServerConnection(ConfigFile.SyncUrl);
                }

                // The sync URL is set on the service before SyncAsync, whether or not the
                // connection check ran.
                mSyncService.SyncURL = ConfigFile.SyncUrl;

                (bool syncDone, string syncResult) = await mSyncService.SyncAsync(pPushOnly: false);
                await Task.Yield();

                // Done here reflects only the sync; after the sends it becomes Done when every
                // requested report succeeded, else Error.
                StateEmailSend = syncDone ? (int)ECommandState.Done : (int)ECommandState.Error;
                if (syncDone)
                {
                    var servicemanFullName = CurrentServiceman.VolledigeNaam;

                    progress.PercentComplete += 10;
                    // Logs in before the sends because both requests pass mSyncService.AuthToken.
                    await mSyncService.LoginAsync();

                    // One task id is shared by both report requests of this send.
                    Guid taskGuid = Guid.NewGuid();
                    bool allDone = true;
                    // Each selected report must succeed for allDone to stay true; a false result
                    // sets the state to Error.
                    if (EmailServicebon)
                    {
                        allDone &= await RemoteService.SendServiceOrderToPdfCommand(mSyncService.AuthToken, mPdaConfigService, taskGuid, CurrentServiceOrder.ServiceOrderId, SelectedEmailAddresses);
                    }

                    // Because &= always evaluates its right side, the Looplijst request is still
                    // made after a failed Servicebon request.
                    if (EmailLooplijst)
                    {
                        allDone &= await RemoteService.SendLoopLijstToPdfCommand(mSyncService.AuthToken, mPdaConfigService, taskGuid, CurrentServiceOrder.ServiceOrderId, SelectedEmailAddresses);
                    }

                    progress.PercentComplete += 50;

                    if (allDone)
                    {
                        StateEmailSend = (int)ECommandState.Done;
                    }
                    else
                    {
                        StateEmailSend = (int)ECommandState.Error;
                    }
                }
                progress.Hide();
            }
            catch (Exception exception)
            {
                // On any exception the dialog is hidden, the state is set to Error, and the
                // exception is logged and rethrown; the finally block still clears mIsSendingMail
                // so a later tap can send again.
                progress.Hide();
                StateEmailSend = (int)ECommandState.Error;
                Logger.WriteError(exception);
                throw;
            }
            finally
            {
                mIsSendingMail = false;
            }
            progress.Hide();
        }

        #endregion
	}
}
