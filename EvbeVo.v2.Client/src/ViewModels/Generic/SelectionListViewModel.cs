/*
 * Backs a popup list from which the user picks one item of type T and reports each pick to
 * subscribers. The constructor loads the optional source sequence into a DynamicData source list,
 * binds it into a read-only collection for display, and turns a private event into the
 * ItemSelection stream. Setting SelectedItem, or running SelectCommand, raises that event, and may
 * close the popup when AutoCloseOnSelect is set. CanCloseSelection gates both selecting and
 * closing.
 */
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Data;
using DynamicData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using EvbeVo.v2.Client.Localization;

namespace EvbeVo.v2.Client.ViewModels.Generic;

public abstract class SelectionListViewModel<T> : CYSANOScreen where T : class
{
    /// <summary>
    /// Subscription that keeps DisplayItems bound to SourceItems; it is released in Dispose.
    /// </summary>
    private readonly IDisposable _d;
    private string _pageTitle = AppResources.SelectionListViewModel_Selection_list;
    private SourceList<T> _sourceItems;
    private ReadOnlyObservableCollection<T> _displayItems;
    private T _selectedItem;
    private T _originalSelectedItem;
    private bool _autoCloseOnSelect;
    private DataTemplate _itemTemplate;
    /// <summary>
    /// Defaults to always allowing close; callers can swap in a check, for example for pending
    /// validation.
    /// </summary>
    private Func<bool> _canCloseSelection = () => true;
    private Command _closeCommand;
    private Command _selectCommand;
    /// <summary>
    /// The selected item travels as the event sender, not in the arguments, which is why
    /// ItemSelection reads it from Sender.
    /// </summary>
    private event EventHandler<EventArgs> OnItemSelect;

    public string PageTitle
    {
        get => _pageTitle;
        set
        {
            if (string.Equals(_pageTitle, value)) return;
            _pageTitle = value;
            // Title is computed from PageTitle, so both names are raised.
            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(PageTitle));
        }
    }

    public override string Title => PageTitle;

    public SourceList<T> SourceItems { get => _sourceItems; private set { if (Equals(_sourceItems, value)) return; _sourceItems = value; OnPropertyChanged(); } }
    public ReadOnlyObservableCollection<T> DisplayItems { get => _displayItems; set { if (Equals(_displayItems, value)) return; _displayItems = value; OnPropertyChanged(); } }
    public T SelectedItem
    {
        get => _selectedItem;
        set
        {
            if (Equals(_selectedItem, value)) return;
            _selectedItem = value;
            // Runs before the property-changed notification, so with auto-close the popup may
            // already be popping when bindings update.
            OnSelectedItemChanged();
            OnPropertyChanged();
        }
    }

    public T OriginalSelectedItem { get => _originalSelectedItem; set { if (Equals(_originalSelectedItem, value)) return; _originalSelectedItem = value; OnPropertyChanged(); } }

    public bool AutoCloseOnSelect
    {
        get => _autoCloseOnSelect;
        set
        {
            if (_autoCloseOnSelect == value) return;
            _autoCloseOnSelect = value;
            OnPropertyChanged();
        }
    }

    public DataTemplate ItemTemplate
    {
        get => _itemTemplate;
        set
        {
            if (Equals(_itemTemplate, value)) return;
            _itemTemplate = value;
            OnPropertyChanged();
        }
    }

    public IObservable<T> ItemSelection { get; }

    public Func<bool> CanCloseSelection
    {
        get => _canCloseSelection;
        set
        {
            if (Equals(_canCloseSelection, value)) return;
            _canCloseSelection = value;
            OnPropertyChanged();
        }
    }

    public Command CloseCommand
    {
        get => _closeCommand;
        set
        {
            if (Equals(_closeCommand, value)) return;
            _closeCommand = value;
            OnPropertyChanged();
        }
    }

    public Command SelectCommand
    {
        get => _selectCommand;
        set
        {
            if (Equals(_selectCommand, value)) return;
            _selectCommand = value;
            OnPropertyChanged();
        }
    }

    public SelectionListViewModel(string title, IEnumerable<T> source = null)
    {
        CloseCommand = new Command(Close);
        SelectCommand = new Command(Select);
        PageTitle = title;
        // DistinctUntilChanged drops repeats: with AutoCloseOnSelect off, picking item A emits A,
        // and a later SelectCommand on the same A is suppressed.
        ItemSelection = Observable.FromEventPattern<EventArgs>(h => OnItemSelect += h, h => OnItemSelect -= h)
            .Select(b => b.Sender as T)
            .DistinctUntilChanged();

        // With a null source the list simply starts empty.
        SourceItems = new (source?.AsObservableChangeSet());
        // DeferUntilLoaded waits for the first change set before binding, so the display
        // collection fills in a single batch.
        _d = SourceItems.Connect()
            .DeferUntilLoaded()
            .Bind(out var displayItems)
            .Subscribe();
        Disposables.Add(new (SourceItems));
        DisplayItems = displayItems;
    }

    private async void Close()
    {
        // Returns quietly when closing is vetoed; nothing is popped.
        if (!CanCloseSelection()) return;
        // Pops whatever popup is topmost on the Rg.Plugins navigation stack.
        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
    }

    private void Select()
    {
        // With no selection, or with closing vetoed, nothing is emitted.
        if (!CanCloseSelection() || SelectedItem == null) return;
        OnItemSelect?.Invoke(SelectedItem, null);
        Close();
    }

    public void OnSelectedItemChanged()
    {
        if (SelectedItem == null) return;
        // With auto-close on, Select emits and then closes; otherwise the pick is only reported
        // and the popup stays open.
        if (AutoCloseOnSelect)
            Select();
        else
            OnItemSelect?.Invoke(SelectedItem, null);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            SourceItems?.Dispose();
            SourceItems = null;
            ItemTemplate = null;
            DisplayItems = null;
            CloseCommand = null;
            SelectCommand = null;
            CanCloseSelection = null;
            // Disposed after SourceItems, ending the binding subscription last.
            _d?.Dispose();
        }

        base.Dispose(disposing);
    }
}
