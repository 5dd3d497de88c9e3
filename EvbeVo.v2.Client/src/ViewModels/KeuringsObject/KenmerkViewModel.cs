/*
 * Shows the characteristic records for one parent id as a list, filters that list through a
 * supplied predicate stream, keeps favorites in the config file, and passes a chosen record to the
 * hosting conductor. LoadData fetches the records and wraps each one in a list item that carries
 * this class's Gesture callback. It then fills FilteredItems and Favorites. LoadFavorites matches
 * stored ids against KenmerkList, so favorites only appear after the list is loaded. A tap calls
 * the conductor's Next, and a hold opens an action sheet. Dispose clears the collections and ends
 * the filter subscription.
 */
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Datamodels;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Conductors;
using static EvbeVo.v2.Shared.Common.Constantes;
using EvbeVo.v2.Shared.Common.Models;
using Caliburn.Micro;
using DynamicData;
using DynamicData.Binding;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Syncfusion.Data.Extensions;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject;

public class KenmerkViewModel : CYSANOScreen
{
    /// <summary>
    /// The full type name is the dictionary key in ConfigFile.Favorites, so every instance of this
    /// view model reads and writes the same favorites list.
    /// </summary>
    private readonly string _favoriteKey = typeof(StamtabelKeuringsObjectKenmerk).FullName;
    private readonly IDisposable _kenListDisposable;
    private readonly ISyncService _syncService;
    private readonly IGenericDataService<StamtabelKeuringsObjectKenmerk> mRootTableService;
    private Expression<Func<StamtabelKeuringsObjectKenmerk, bool>> _preloadFilter;
    private ObservableCollection<StamtabelKeuringsObjectKenmerkListItem> filteredItems;
    private ObservableCollection<StamtabelKeuringsObjectKenmerkListItem> mfavoriteItems;
    private Guid? _parentId;
    private ObservableCollection<StamtabelKeuringsObjectKenmerkListItem> mList;
    private bool _blockEditing;
    private KenmerkSelectionStep _currentStep;

    private Action<GestureType, object> _gesture;

    private StamtabelKeuringsObjectKenmerkListItem _selected;

    public KenmerkViewModel(ISyncService syncService, IGenericDataService<StamtabelKeuringsObjectKenmerk> rootTableService, KenmerkSelectionStep step,
        Guid? ParentId, Expression<Func<StamtabelKeuringsObjectKenmerk, bool>> PreloadFilter, IObservable<Func<StamtabelKeuringsObjectKenmerkListItem, bool>> Filter)
    {
        _syncService = syncService;
        mRootTableService = rootTableService;
        CurrentStep = step;
        this.ParentId = ParentId;
        _preloadFilter = PreloadFilter;
        Favorites = new ObservableCollection<StamtabelKeuringsObjectKenmerkListItem>();
        KenmerkList = new ObservableCollection<StamtabelKeuringsObjectKenmerkListItem>();

        // The subscription is made only when Filter is a Subject that is not yet disposed;
        // otherwise _kenListDisposable stays null and filtering never happens. Each predicate
        // replaces FilteredItems with a new collection of the matching items. A predicate that
        // arrives while KenmerkList is empty is dropped, and a Subject does not replay it later.
        if (Filter is Subject<Func<StamtabelKeuringsObjectKenmerkListItem, bool>> sub)
            if (!sub.IsDisposed)
                _kenListDisposable = Filter?.Subscribe(c =>
                {
                    if (KenmerkList?.Count > 0)
                        FilteredItems = KenmerkList.Where(c).ToObservableCollection();
                });

        // Tap passes the item's Kenmerk, or null when obj is not a list item, and OnTap ignores
        // null. Any gesture other than Tap or Hold does nothing.
        Gesture = (gest, obj) =>
        {
            switch (gest)
            {
                case GestureType.Tap:
                    OnTap((obj as StamtabelKeuringsObjectKenmerkListItem)?.Kenmerk);
                    break;
                case GestureType.Hold:
                    Hold(obj as StamtabelKeuringsObjectKenmerkListItem);
                    break;
            }
        };
    }

    public override string Title => AppResources.KenmerkViewModel__Kenmerken;

    public Guid? ParentId
    {
        get => _parentId;
        set
        {
            if (_parentId == value) return;
            _parentId = value;
            OnPropertyChanged(nameof(ParentId));
        }
    }

    public KenmerkSelectionStep CurrentStep
    {
        get => _currentStep;
        set
        {
            if (_currentStep == value) return;
            _currentStep = value;
            OnPropertyChanged(nameof(CurrentStep));
        }
    }

    public Action<GestureType, object> Gesture
    {
        get => _gesture;
        set
        {
            if (Equals(_gesture, value)) return;
            _gesture = value;
            OnPropertyChanged(nameof(Gesture));
        }
    }

    public StamtabelKeuringsObjectKenmerkListItem Selected
    {
        get => _selected;
        set
        {
            if (Equals(_selected, value)) return;
            _selected = value;
            OnPropertyChanged(nameof(Selected));
        }
    }

    public ObservableCollection<StamtabelKeuringsObjectKenmerkListItem> KenmerkList
    {
        get => mList;
        set
        {
            if (Equals(mList, value)) return;
            mList = value;
            OnPropertyChanged(nameof(KenmerkList));
        }
    }

    public ObservableCollection<StamtabelKeuringsObjectKenmerkListItem> FilteredItems
    {
        get => filteredItems;
        set
        {
            if (Equals(filteredItems, value)) return;
            filteredItems = value;
            // After listeners are notified, the assigned collection is ordered ascending by
            // lower-cased Omschrijving. Because LoadData assigns KenmerkList itself, that same
            // instance gets ordered.
            OnPropertyChanged(nameof(FilteredItems));
            (filteredItems as ObservableCollection<StamtabelKeuringsObjectKenmerkListItem>)?.Sort(SortExpressionComparer<StamtabelKeuringsObjectKenmerkListItem>.Ascending(c => c.Kenmerk?.Omschrijving.ToLower()));
        }
    }

    public ObservableCollection<StamtabelKeuringsObjectKenmerkListItem> Favorites
    {
        get => mfavoriteItems;
        set
        {
            if (Equals(mfavoriteItems, value)) return;
            mfavoriteItems = value;
            OnPropertyChanged(nameof(Favorites));
        }
    }

    public bool BlockEditing
    {
        get => _blockEditing;
        set
        {
            if (_blockEditing == value) return;
            _blockEditing = value;
            OnPropertyChanged(nameof(BlockEditing));
        }
    }

    public async Task AddFavorite(StamtabelKeuringsObjectKenmerk item)
    {
        try
        {
            // Adds an empty list under the key when it is missing. If the id is already stored,
            // the method returns before saving. Otherwise it adds the item, writes the dictionary
            // back, saves under the sync service's config name and rebuilds Favorites. Any
            // exception is only logged.
            var temp = ConfigFile.Favorites;

            if (!temp.ContainsKey(_favoriteKey))
            {
                temp.Add(_favoriteKey, new List<PdaEntity>());
            }

            if (temp[_favoriteKey].Any(x => x.Id == item.Id))
                return;

            temp[_favoriteKey].Add(item);
            ConfigFile.Favorites = temp;

            await ConfigMethods.Save(ConfigFile, _syncService.ConfigName);
            LoadFavorites();
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }
    }

    /// <summary>
    /// The method is async void, so it cannot be awaited; the Hold command calls it directly. It
    /// removes every stored entry with the item's Id. It saves only when the key exists, but it
    /// always rebuilds Favorites. Exceptions are swallowed without logging.
    /// </summary>
    public async void RemoveFavorite(StamtabelKeuringsObjectKenmerk item)
    {
        try
        {
            var temp = ConfigFile.Favorites;

            if (temp.TryGetValue(_favoriteKey, out var dict))
            {
                dict.RemoveAll(x => x.Id == item.Id);
                temp[_favoriteKey] = dict;
                ConfigFile.Favorites = temp;
                await ConfigMethods.Save(ConfigFile, _syncService.ConfigName);
            }

            LoadFavorites();
        }
        catch (Exception)
        {
        }
    }

    private void LoadFavorites()
    {
        // If the key is missing or KenmerkList is empty, the method returns without clearing, so
        // the existing Favorites stay as they are.
        if (!(ConfigFile?.Favorites?.ContainsKey(_favoriteKey) ?? false) || KenmerkList.IsNullOrEmpty())
            return;

        Favorites.Clear();
        // Stored favorites keep their stored order and become the matching list items; stored ids
        // that are not in KenmerkList are skipped. Example: if the stored ids are [B, A] and the
        // list holds only A, Favorites becomes [item A].
        Favorites.AddRange(from item in ConfigFile?.Favorites[_favoriteKey] where KenmerkList.Any(x => x.Kenmerk?.Id == item.Id) select KenmerkList.FirstOrDefault(x => x.Kenmerk?.Id == item.Id));
    }

    public async Task LoadData()
    {
        try
        {
            // Only records under the current ParentId whose History is null or false are fetched.
            var list = await mRootTableService.GetAllAsync(x => x.ParentId == ParentId && (x.History == null || x.History == false));

            // The expression is compiled inside the predicate, so it is compiled once for each
            // record. Records that fail the predicate are removed.
            if (_preloadFilter != null)
                list.RemoveAll(q => !_preloadFilter.Compile()(q));

            // Distinct uses the entity's own equality. New items are appended to whatever
            // KenmerkList already holds. Each item gets Gesture, so a gesture on a row comes back
            // to this view model.
            foreach (var kenmerk in list.Distinct())
                KenmerkList?.Add(new StamtabelKeuringsObjectKenmerkListItem { Kenmerk = kenmerk, GestureRelay = Gesture });

            // FilteredItems and KenmerkList become the same instance, and the setter orders it.
            // The explicit notifications below still fire when the setter sees no change, for
            // example on a repeated load.
            FilteredItems = KenmerkList;

            NotifyOfPropertyChange(() => KenmerkList);
            NotifyOfPropertyChange(() => FilteredItems);

            // This must run after the list is filled, because favorites are resolved against
            // KenmerkList.
            LoadFavorites();

            NotifyOfPropertyChange(() => Favorites);
        }
        catch (Exception e)
        {
            Logger.WriteError(e);
        }
    }

    public void OnTap(StamtabelKeuringsObjectKenmerk item)
    {
        if (item == null)
            return;
        (Parent as KeuringsObjectKenmerkenConductorViewModel)?.Next(item);
    }

    public void Hold(StamtabelKeuringsObjectKenmerkListItem one)
    {
        // Nothing happens unless this screen is hosted by the conductor, which supplies Edit, Back
        // and Next.
        if (Parent is not KeuringsObjectKenmerkenConductorViewModel con) return;

        Selected = one;

        var item = one.Kenmerk;
        var list = new List<CustomActionSheetOption>();

        // The Edit option is offered only while BlockEditing is false.
        if (!BlockEditing)
            list.Add(new(AppResources.EditButton, new Command(async () => await con.Edit(item)), "far-edit"));


        list.Add(new(AppResources.Back, new Command(async () => await con.Back()), "fas-step-backward"));
        list.Add(new(AppResources.NextButton, new Command(async () => await con.Next(item)), "fas-step-forward"));

        // The option shown depends on whether the item's Id is already in Favorites: it offers
        // removal if so, adding if not.
        if (Favorites.Any(x => x.Kenmerk?.Id == item.Id))
            list.Add(new(AppResources.RemoveFavorite, new Command(() => RemoveFavorite(item)), "fas-star-half"));
        else
            list.Add(new(AppResources.AddFavorite, new Command(async () => await AddFavorite(item)), "fas-star"));

        // The title joins the step's enum name and the description, for example "Step:
        // Description".
        UserDialogs.ActionSheet(new()
        {
            Title = $"{CurrentStep.ToString()}: {item.Omschrijving}",
            Options = list
        });
    }

    /// <summary>
    /// FilteredItems may be the same instance as KenmerkList, so clearing it again does no harm.
    /// The filter callback checks KenmerkList for null, so a predicate that arrives before the
    /// subscription is disposed still does nothing.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (KenmerkList != null)
            {
                KenmerkList.Clear();
                KenmerkList = null;
            }

            if (FilteredItems != null)
            {
                FilteredItems.Clear();
                FilteredItems = null;
            }

            if (Favorites != null)
            {
                Favorites.Clear();
                Favorites = null;
            }

            Gesture = null;
            _preloadFilter = null;
            _kenListDisposable?.Dispose();
        }

        base.Dispose(disposing);
    }
}
