/*
 * Counts, per object kind, the inspection objects of one relation whose categories are linked to a
 * service order, and how many inspection results for that order were executed on them. One EF Core
 * query filters the objects, projects each with its qualifying result count, groups them by kind
 * name and returns planned and executed totals per kind.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Domain.Services
{
    public partial class ServiceOrderService : GenericDataService<ServiceOrder>, IServiceOrderService
    {
        public async Task<List<ServiceOrderCount>> GetObjectCountAsync( Guid id, Guid relatieId, Guid? subObjectCategorieId = null, bool showSubcategories = true, CancellationToken cancellationToken = default )
        {
            // Results whose status is in this list are not counted as executed; results without
            // any status are still counted.
            var inspectionResultStatesToExlude = new List<short> { 30,
                                                                    40,
                                                                    41,
                                                                    0
                                                                  };

            using var context                        = new PdaContext( false );
            // An object is planned only if it is active, not deleted, has a KeuringsObjectId,
            // belongs to relatieId, has a category linked to order id, and has no NietMeetellen
            // category option whose KenmerkId equals its category.
            IQueryable<KeuringsObject> keuringsObject = context.KeuringsObject.Where( k => k.Actief && context.ServiceOrderKeuringsObjectCategorie.Any( c => c.ServiceOrderId == id && c.KeuringsObjectCategorieId == k.Categorieid ) && k.Deleted != true && k.KeuringsObjectId != null && k.RelatieId == relatieId &&
                                                                                            !context.StamtabelkenmerkCategorieOpties.Any( s => s.NietMeetellen && s.KenmerkId == k.Categorieid ) );

            // When false, objects whose category is also a sub-object category are dropped from
            // both totals.
            if ( showSubcategories == false )
                keuringsObject = keuringsObject.Where( x => !context.SubObjectCategorie.Any( s => s.SubObjectCategorieId == x.Categorieid ) );

            // Soort falls back to Omschrijving when the third-language text is null. Only results
            // of this order with KeuringsTypeId 1 or null count. Example: two objects of one kind
            // with 1 and 0 qualifying results give Planned 2, NumberExecuted 1.
            var count = await keuringsObject.Select( k => new ServiceOrderCount
                                                          {
                                                              Soort = !Globals.UseThirdLanguage ? k.ObjectKind.Omschrijving : k.ObjectKind.ThirdLanguageDescription ?? k.ObjectKind.Omschrijving,
                                                              NumberExecuted =
                                                                  k.InspectionResults.Where( i => i.ServiceOrderId == id && ( i.KeuringsTypeId == 1 || i.KeuringsTypeId == null ) && ( !i.StatusId.HasValue || !inspectionResultStatesToExlude.Contains( i.StatusId.Value ) ) )
                                                                      .Count()
                                                          } )
                                           .GroupBy( k => k.Soort )
                                           .Select( g => new ServiceOrderCount { Soort = g.Key, NumberExecuted = g.Sum( s => s.NumberExecuted ), Planned = g.Count() } ).ToListAsync( cancellationToken );

            // The list is empty when no object passes the filters.
            return count;
        }
    }
}
