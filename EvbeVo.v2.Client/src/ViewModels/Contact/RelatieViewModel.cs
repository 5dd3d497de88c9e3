/*
 * Backs a screen for editing one Relatie. Setting CurrentRelatie refreshes the title and starts a
 * lookup of its first RelatieSoortnummer. Init loads the active choice-list entries of group 1030,
 * ordered by Sortering, and selects the one matching the relation's stored segment id. Picking a
 * segment writes its LijstId back into the relation, and on deactivation the relation is saved
 * through the injected service unless IsDebiteur is set. CurrentRelatie must be assigned before
 * Init or a segment change, because both dereference it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Localization;

namespace EvbeVo.v2.Client.ViewModels.Contact;

public sealed class RelatieViewModel : CYSANOScreen
{
    #region Members

    /// <summary>
    /// Cleared as the load starts; Init still reloads while CustomerSegmentationItems is null, for
    /// example after a failed query.
    /// </summary>
    private bool mFirstLoad = true;
    private readonly IGenericDataService<Relatie> mRelationService;

    #endregion
    #region Properties

    private Relatie? mCurrentRelatie;
    public Relatie? CurrentRelatie
    {
        get => mCurrentRelatie;
        set
        {
            // Reassigning the same relation skips the lookup and all notifications.
            if (Equals(mCurrentRelatie, value)) return;

            mCurrentRelatie = value;
            OnPropertyChanged(nameof(Title));
            // The lookup is fire-and-forget, so CurrentRelatieSoortNummer changes later, after the
            // setter has already returned.
            OnCurrentRelatieChanged();
            OnPropertyChanged(nameof(CurrentRelatie));
        }
    }

    private RelatieSoortnummer? mCurrentRelatieSoortNummer;
    public RelatieSoortnummer? CurrentRelatieSoortNummer
    {
        get => mCurrentRelatieSoortNummer;
        set
        {
            if (Equals(mCurrentRelatieSoortNummer, value)) return;

            mCurrentRelatieSoortNummer = value;
            OnPropertyChanged(nameof(CurrentRelatieSoortNummer));
        }
    }

    private ObservableCollection<Keuzelijst>? mCustomerSegmentationItems;
    public ObservableCollection<Keuzelijst>? CustomerSegmentationItems
    {
        get => mCustomerSegmentationItems;
        set
        {
            if (Equals(mCustomerSegmentationItems, value)) return;

            mCustomerSegmentationItems = value;
            OnPropertyChanged(nameof(CustomerSegmentationItems));
        }
    }

    // Selected item in Consumenten soort Picker
    private Keuzelijst? mCustomerSegmentation;
    public Keuzelijst? CustomerSegmentation
    {
        get => mCustomerSegmentation;
        set
        {
            if (Equals(mCustomerSegmentation, value)) return;

            mCustomerSegmentation = value;
            // A non-null selection is copied into CurrentRelatie at once; a null selection leaves
            // the stored id unchanged.
            OnCustomerSegmentationChanged();
            OnPropertyChanged(nameof(CustomerSegmentation));
        }
    }

    private bool mIsDebiteur;
    public bool IsDebiteur
    {
        get => mIsDebiteur;
        set
        {
            if (mIsDebiteur == value)
                return;
            mIsDebiteur = value;
            OnPropertyChanged(nameof(IsDebiteur));
        }
    }
    #endregion

    #region Constructor

    public RelatieViewModel(IGenericDataService<Relatie> relationService)
    {
        mRelationService = relationService;
    }

    #endregion

    #region Handlers

    public async void OnCurrentRelatieChanged()
    {
        if (CurrentRelatie is null) return;

        // Yields null when the relation has no soort-number rows; it queries through the base
        // DataService rather than mRelationService.
        CurrentRelatieSoortNummer = (await DataService
            .GetList<RelatieSoortnummer>(x => x.RelatieId == CurrentRelatie.RelatieId)).FirstOrDefault();
    }

    #endregion

    #region Methods

    /// <summary>
    /// The segment list is loaded on the first call, and again while no list is loaded; later calls just reselect the stored
    /// segment from the cached list, so CurrentRelatie should be set before calling.
    /// </summary>
    public async void Init()
	{
        if (mFirstLoad || CustomerSegmentationItems is null)
        {
            mFirstLoad = false;
			// The load runs on a thread-pool thread, so the property notifications below are
			// raised there. If the query throws, the error is only logged and the list stays null,
			// so the next Init tries again.
			await Task.Run(async () =>
			{
				try
				{
                    CustomerSegmentationItems = await DataService.GetOrderedObservableCollection<Keuzelijst, string>(
                        x => x.GroepId == (short)1030 &&
                             (!x.NietActief.HasValue || x.NietActief == false),
                        x => x.Sortering);
                    // SingleOrDefault gives null when no entry matches and throws if two entries
                    // share the LijstId.
                    CustomerSegmentation = CustomerSegmentationItems.SingleOrDefault(x => x.LijstId == CurrentRelatie.CustSegmentationId);
                }
				catch (Exception exception)
				{ 
					Logger.WriteError(exception);
				}
			}).ConfigureAwait(false);
		}
		else
		{
			CustomerSegmentation = CustomerSegmentationItems.SingleOrDefault(x => x.LijstId == CurrentRelatie.CustSegmentationId);
		}
	}

    protected override async Task OnDeactivateAsync(bool close, System.Threading.CancellationToken cancellationToken)
    {
        await base.OnDeactivateAsync(close, cancellationToken);

        // Debtor relations are not saved when the screen deactivates.
        if (!IsDebiteur)
        {
            await mRelationService.UpdateAsync(CurrentRelatie);
        }
    }

    public void OnCustomerSegmentationChanged()
    {
        if (CustomerSegmentation == null) return;
        CurrentRelatie.CustSegmentationId = CustomerSegmentation?.LijstId;
    }

    #endregion

    /// <summary>
    /// With no current relation, the name slot in the format string is left empty.
    /// </summary>
    public override string Title => string.Format(AppResources.RelatieViewModel__Relatie____0_, CurrentRelatie?.Naam);
}
