/*
 * Looks up the descriptions (Omschrijving) for one characteristic path of category, soort, merk
 * and type in a tree of master-table rows. Root rows have an empty ParentId, and each deeper level
 * hangs under a row of the level above. For each path element that is set, Load stores an
 * AsyncLazy that walks down to that element's level and matches its id there. No query runs inside
 * Load itself: each lookup runs the first time its lazy is awaited or started, and then keeps its
 * result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Nito.AsyncEx;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;

namespace EvbeVo.v2.Client.ViewModels.Conductors
{
  public class KermerkActivity : INotifyPropertyChanged
  {
    /// <summary>
    /// One lazy lookup per path level. Each stays null when the matching Item field is null, so
    /// callers must check it before awaiting.
    /// </summary>
    private AsyncLazy<string> _loadCategory;
    private AsyncLazy<string> _loadSoort;
    private AsyncLazy<string> _loadMerk;
    private AsyncLazy<string> _loadType;

    private bool _loaded;

    public event PropertyChangedEventHandler PropertyChanged;

    public int UseCount { get; set; }

    public KeuringsObjectKenmerkenConductorViewModel.KenmerkPath Item { get; set; }

    public string CategorieName { get; set; }
    public string SoortName { get; set; }
    public string MerkName { get; set; }
    public string TypeName { get; set; }

    public KermerkActivity(int UseCount, KeuringsObjectKenmerkenConductorViewModel.KenmerkPath Item)
    {
      this.UseCount = UseCount;
      this.Item = Item;
    }

    /// <summary>
    /// Item must be non-null here, since every step reads its fields. The lambdas capture the
    /// service, so it has to stay usable until the last lazy has run.
    /// </summary>
    public async Task Load(IGenericDataService<StamtabelKeuringsObjectKenmerk> rootTableInspectionObjectPropertyService)
    {
      if (Item.Categorie != null)
      {        
        _loadCategory = new AsyncLazy<string>(async () =>
        {
          IEnumerable<StamtabelKeuringsObjectKenmerk> characteristics = await rootTableInspectionObjectPropertyService.GetAllAsync(x =>
                  x.ParentId == Guid.Empty);

          // A null or empty result gives "" rather than an exception.
          if ((characteristics?.Count() ?? 0) > 0)
          {            
            // Ids are compared case-insensitively via ToLower. SingleOrDefault throws if two rows
            // share the id, and a missing row or a null Omschrijving gives "".
            return characteristics.SingleOrDefault(x => x.Id.ToLower() == Item.Categorie?.ToLower())?.Omschrijving ?? "";
          }
          
          return "";
        });
      }

      if (Item.Soort != null)
      {
        _loadSoort = new AsyncLazy<string>(async () =>
        {
          // Root ids are parsed as Guids, so a root Id that is not a valid Guid makes Guid.Parse
          // throw. Empty Guids are dropped.
          IEnumerable<Guid> ids = await rootTableInspectionObjectPropertyService.GetAllAsync(x =>
                  x.ParentId == Guid.Empty)
            .ContinueWith(t => t.Result.Select(x => x.Id).Select(x => Guid.Parse(x)).Where(x => x != Guid.Empty));

          if ((ids?.Count() ?? 0) > 0)
          {
            // Soort rows are searched under the first and last root only. With roots A, B and C
            // this returns the children of A and C; with one root, both tests name the same row.
            IEnumerable<StamtabelKeuringsObjectKenmerk> characteristics = await rootTableInspectionObjectPropertyService.GetAllAsync(x =>
                    x.ParentId != null
                && (x.ParentId == ids.First() || x.ParentId == ids.Last()));

            if ((characteristics?.Count() ?? 0) > 0)
            {              
              return characteristics.SingleOrDefault(x => x.Id.ToLower() == Item.Soort?.ToLower())?.Omschrijving ?? "";
            }
          }

          return "";
        });
      }

      if (Item.Merk != null)
      {
        // Merk is the third level, reached by always taking the first root and then the first
        // non-empty child id below it. Other branches are never searched.
        _loadMerk = new AsyncLazy<string>(async () =>
        {
          IEnumerable<Guid> ids = await rootTableInspectionObjectPropertyService.GetAllAsync(x =>
                  x.ParentId == Guid.Empty)
            .ContinueWith(t => t.Result.Select(x => x.Id).Select(x => Guid.Parse(x)).Where(x => x != Guid.Empty));

          if ((ids?.Count() ?? 0) > 0)
          {
            IEnumerable<StamtabelKeuringsObjectKenmerk> characteristics1 = await rootTableInspectionObjectPropertyService.GetAllAsync(x =>
                  x.ParentId != null
              && x.ParentId == ids.First());

            if ((characteristics1?.Count() ?? 0) > 0)
            {
              // ids2 is a deferred query, so Count and First each enumerate characteristics1
              // again.
              IEnumerable<Guid> ids2 = characteristics1.Select(x => x.Id).Select(x => Guid.Parse(x)).Where(x => x != Guid.Empty);
              if ((ids2?.Count() ?? 0) > 0)
              {
                IEnumerable<StamtabelKeuringsObjectKenmerk> characteristics2 = await rootTableInspectionObjectPropertyService.GetAllAsync(x => 
                        x.ParentId == ids2.First());

                if ((characteristics2?.Count() ?? 0) > 0)
                {                  
                  return characteristics2.SingleOrDefault(x => x.Id.ToLower() == Item.Merk?.ToLower())?.Omschrijving ?? "";
                }
              }
            }
          }

          return "";
        });
      }

      if (Item.Type != null)
      {
        // Type is the fourth level. It follows the same first-entry chain as Merk one step deeper:
        // first root, its first child, that child's first child, and then the children of that
        // row.
        _loadType = new AsyncLazy<string>(async () =>
        {
          IEnumerable<Guid> ids = await rootTableInspectionObjectPropertyService.GetAllAsync(x =>
                  x.ParentId == Guid.Empty)
            .ContinueWith(t => t.Result.Select(x => x.Id).Select(x => Guid.Parse(x)).Where(x => x != Guid.Empty));

          if ((ids?.Count() ?? 0) > 0)
          {
            IEnumerable<StamtabelKeuringsObjectKenmerk> characteristics1 = await rootTableInspectionObjectPropertyService.GetAllAsync(x =>
                  x.ParentId != null
              && x.ParentId == ids.First());

            if ((characteristics1?.Count() ?? 0) > 0)
            {
              IEnumerable<Guid> ids2 = characteristics1.Select(x => x.Id).Select(x => Guid.Parse(x)).Where(x => x != Guid.Empty);
              if ((ids2?.Count() ?? 0) > 0)
              {
                IEnumerable<StamtabelKeuringsObjectKenmerk> characteristics2 = await rootTableInspectionObjectPropertyService.GetAllAsync(x => 
                        x.ParentId == ids2.First());

                if ((characteristics2?.Count() ?? 0) > 0)
                {
                  IEnumerable<Guid> ids3 = characteristics2.Select(x => x.Id).Select(x => Guid.Parse(x)).Where(x => x != Guid.Empty);
                  if ((ids3?.Count() ?? 0) > 0)
                  {
                    IEnumerable<StamtabelKeuringsObjectKenmerk> characteristics3 = await rootTableInspectionObjectPropertyService.GetAllAsync(x => 
                          x.ParentId == ids3.First());

                    if ((characteristics3?.Count() ?? 0) > 0)
                    {                      
                      return characteristics3.SingleOrDefault(x => x.Id.ToLower() == Item.Type?.ToLower())?.Omschrijving ?? "";
                    }
                  }
                }
              }
            }
          }

          return "";
        });
      }

      // Set without awaiting any lazy, so true does not mean the descriptions are known yet.
      _loaded = true;
    }
  }
}
