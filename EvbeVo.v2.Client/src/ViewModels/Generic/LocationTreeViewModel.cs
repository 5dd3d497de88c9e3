/*
 * Loads the active KeuringsObjectLokatie records for the current relatie when the screen
 * initializes, and turns them into a tree of KeuringsObjectLokatieViewModel nodes for binding.
 * Records without a ParentId become the roots. GetChildren then recursively places each record
 * under the node whose LokatieId matches its ParentId, and every level is sorted by Omschrijving.
 * GenerateSource fills the shared baseList field that GetChildren reads, so GetChildren is only
 * valid after that load.
 */
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Extensions.Collections;
using EvbeVo.v2.Client.Localization;
using Syncfusion.DataSource.Extensions;
using System;
using System.Linq;
using Caliburn.Micro;
using System.Collections.ObjectModel;
using System.ComponentModel;

using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using EvbeVo.v2.Client.BusinessLogic;

namespace EvbeVo.v2.Client.ViewModels.Generic
{
    public class LocationTreeViewModel : CYSANOScreen
    {
        private ObservableCollection<KeuringsObjectLokatieViewModel> keuringsObjectLokatieNodeInfo;
        /// <summary>
        /// Flat list of the loaded locations. GenerateSource sets it, and GetChildren searches it
        /// again at every level of the tree.
        /// </summary>
        private List<KeuringsObjectLokatie> baseList;
        public ObservableCollection<KeuringsObjectLokatieViewModel> KeuringsObjectLokatieNodeInfo
        {
            get => keuringsObjectLokatieNodeInfo;
            set
            {
                if (Equals(keuringsObjectLokatieNodeInfo, value)) return;
                keuringsObjectLokatieNodeInfo = value;
                OnPropertyChanged(nameof(KeuringsObjectLokatieNodeInfo));
            }
        }

        private KeuringsObjectLokatieViewModel selectedItem;
        public async Task GenerateSource()
        {
            // The collection is swapped for an empty one before the query is awaited, so bound
            // views show an empty tree while loading.
            KeuringsObjectLokatieNodeInfo = new AsyncObservableCollection<KeuringsObjectLokatieViewModel>();

            // A null Actief counts as active, so only records marked false are left out. For
            // example, Actief values true, null and false keep the first two.
            baseList = await DataService.GetList<KeuringsObjectLokatie>(x =>
                                                                        x.RelatieId == StateManager.CurrentRelatie &&
                                                                        (x.Actief==true || x.Actief==null));

            // Roots are records with no ParentId, whatever their LokatieId.
            KeuringsObjectLokatie[] parentLoc = baseList.Where(c => c.ParentId.HasValue == false).ToArray();

            KeuringsObjectLokatieNodeInfo = parentLoc.Select(c => new KeuringsObjectLokatieViewModel
            {
				KeuringsObjectLocatie = c,
				SubItems = GetChildren(c)
            }).OrderBy(c => c.Omschrijving).ToObservableCollection();

			// The setter has already raised OnPropertyChanged; this raises the change again
			// through Caliburn's NotifyOfPropertyChange.
			NotifyOfPropertyChange(() => KeuringsObjectLokatieNodeInfo);
        }

        /// <summary>
        /// Builds the sorted child nodes of ParentLoc, recursing into each child. A location with
        /// no children gets an empty collection. ParentId links must form a tree: a record that
        /// leads back to itself through ParentId makes the recursion never end.
        /// </summary>
        private ObservableCollection<KeuringsObjectLokatieViewModel> GetChildren(KeuringsObjectLokatie ParentLoc)
        {
            return baseList.Any(c => c.ParentId == ParentLoc.LokatieId) ? baseList.Where(c => c.ParentId == ParentLoc.LokatieId).Select(c => new KeuringsObjectLokatieViewModel
            {
				KeuringsObjectLocatie=c,
                SubItems = GetChildren(c)
            }).OrderBy(c => c.Omschrijving).ToObservableCollection() : new AsyncObservableCollection<KeuringsObjectLokatieViewModel>();
        }

        public KeuringsObjectLokatieViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                if (Equals(selectedItem, value)) return;
                selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// The tree is built before the base initialization runs.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await GenerateSource();
            await base.OnInitializeAsync(cancellationToken);
        }

        public override string Title { get; } = "";
    }

	/// <summary>
	/// Tree node wrapping one location. Views read Omschrijving for its label and SubItems for its
	/// children.
	/// </summary>
	public class KeuringsObjectLokatieViewModel:INotifyPropertyChanged
	{
		private ObservableCollection<KeuringsObjectLokatieViewModel> _subItems = new AsyncObservableCollection<KeuringsObjectLokatieViewModel>();
		private KeuringsObjectLokatie keuringsObjectLocatie;

		public KeuringsObjectLokatieViewModel()
		{
			
		}

		public KeuringsObjectLokatie KeuringsObjectLocatie
		{
			get => keuringsObjectLocatie;
			set
			{
				if (Equals(keuringsObjectLocatie, value)) return;
				keuringsObjectLocatie = value;
				// Omschrijving is derived from the location, so its change is announced as well.
				OnPropertyChanged(nameof(Omschrijving));
				OnPropertyChanged(nameof(KeuringsObjectLocatie));
			}
		}
		/// <summary>
		/// Null while no location is set.
		/// </summary>
		public string Omschrijving => KeuringsObjectLocatie?.Omschrijving;

		public ObservableCollection<KeuringsObjectLokatieViewModel> SubItems
		{
			get => _subItems;
			set
			{
				if (Equals(_subItems, value)) return;
				_subItems = value;
				OnPropertyChanged(nameof(SubItems));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
