/*
 * Reads inspection object locations, which form a tree through ParentId, from the local PdaContext
 * database. Each query runs inside the mobile service client's CollisionLock with its own
 * short-lived context, keeps only rows whose Actief is null or true, and sorts by Omschrijving.
 * The root queries filter by relation, and the filtered variant matches a search text anywhere in
 * a root's subtree. The two tree walkers build on the single-level query and on the inherited
 * GetByIdAsync, one recursing downward and one looping upward.
 */
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Interfaces.MobileService;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services
{
    public class InspectionObjectLocationService : GenericDataService<KeuringsObjectLokatie>, IInspectionObjectLocationService
    {
        /// <summary>
        /// Kept so every query can reach CollisionLock; the same client is also handed to the base
        /// service.
        /// </summary>
        private readonly IPdaMobileServiceClient mMobileServiceClient;
        public InspectionObjectLocationService(IPdaMobileServiceClient mobileServiceClient, IActivityTracker activityTracker) : base(mobileServiceClient, activityTracker)
        {
            this.mMobileServiceClient = mobileServiceClient;
        }

        public async Task<List<KeuringsObjectLokatie>> GetRootLocationsForRelationAsync(Guid relationId)
        {
            // Running inside ExecuteLocked serializes this read with other work on the same lock,
            // and the context is created and disposed within that locked block.
            return await this.mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext(false))
                {

                    // A root is a location without ParentId; its direct SubLocations are loaded
                    // with it.
                    return await context.KeuringsObjectLokatie.Include(i => i.SubLocations)
                        .Where(i => i.RelatieId == relationId && (!i.Actief.HasValue || i.Actief.Value) && !i.ParentId.HasValue)
                        .OrderBy(i => i.Omschrijving).ToListAsync();
                }
            });
        }

        public async Task<List<KeuringsObjectLokatie>> GetFilteredRootLocationsForRelationAsync(Guid relationId, string searchText)
        {
            return await this.mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext(false))
                {
                    // The CTE seeds every root with its own id as RootId, then walks down the
                    // children, carrying that RootId along. The outer select returns each distinct
                    // root whose subtree, the root included, has a description containing the
                    // search text. For example, if root A has a child with description "Kitchen",
                    // then a search for "itch" returns A.
                    string query =
                        "SELECT * FROM (WITH RECURSIVE ParentCTE (LokatieId, Parentid, Omschrijving, RootId) AS\r\n(\r\n\tSelect LokatieId, Parentid, Omschrijving, LokatieId as RootId\r\n\tFROM KeuringsObjectLokatie\r\n\tWHERE Parentid IS NULL\r\n\t\r\n\tUNION ALL\r\n\t\r\n\tSELECT e.LokatieId, e.Parentid, e.Omschrijving, d.RootId\r\n\t\tFROM KeuringsObjectLokatie AS e\r\n\t\tINNER JOIN ParentCTE AS d\r\n\t\tON e.ParentId = d.LokatieId\r\n)\r\nSELECT DISTINCT loc.* FROM ParentCTE AS ids\r\n\t\tINNER JOIN KeuringsObjectLokatie AS loc\r\n\t\tON ids.RootId = loc.LokatieId\r\n\t\tWHERE ids.Omschrijving LIKE '%' || {0} || '%')";

                    // FromSqlRaw sends {0} as a parameter, and a null search text becomes empty,
                    // which turns the pattern into '%%' and matches every root with a non-null
                    // description. The relation and active filters are applied to the root rows
                    // only.
                    return await context.KeuringsObjectLokatie
                         .FromSqlRaw(query, searchText ?? string.Empty)
                         .Include(i => i.SubLocations)
                         .Where(i => i.RelatieId == relationId && (!i.Actief.HasValue || i.Actief.Value))
                         .OrderBy(i => i.Omschrijving).ToListAsync();
                }

            });
        }

        public async Task<List<KeuringsObjectLokatie>> GetFilteredRootLocationsForRelationByKeuringsobjectLokatiepad(Guid relationId, string[] searchText)
        {
            return await this.mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using(var context = new PdaContext(false))
                {           
                    // A three-element path means that element 0 is the root's description and
                    // element 1 is a sub-location's description; element 2 is not read. Any other
                    // length falls through to the unfiltered query.
                    if (3 == searchText.Length)
                    {
                        // The projection copies each column but replaces SubLocations with only
                        // the children whose Omschrijving equals searchText[1]. The roots
                        // themselves must match searchText[0] exactly.
                        return await context.KeuringsObjectLokatie
                             .Include(i => i.SubLocations)
                             .Select(a => new KeuringsObjectLokatie
                             {
                                 LokatieId = a.LokatieId,
                                 RelatieId = a.RelatieId,
                                 ParentId = a.ParentId,
                                 Omschrijving = a.Omschrijving,
                                 TagId = a.TagId,
                                 ContactpersoonId = a.ContactpersoonId,
                                 Actief = a.Actief,
                                 Parent = a.Parent,
                                 SubLocations = a.SubLocations.Where(x=>x.Omschrijving==searchText[1]).ToList(),
                                 Id = a.Id,
                                 Version = a.Version,
                                 CreatedAt = a.CreatedAt,
                                 UpdatedAt = a.UpdatedAt
                             })
                             .Where(i => i.RelatieId == relationId && (!i.Actief.HasValue || i.Actief.Value) 
                             && !i.ParentId.HasValue && i.Omschrijving == searchText[0])
                             .OrderBy(i => i.Omschrijving).ToListAsync();        
                    }
                    else
                    {
                        // This branch does not require ParentId to be empty, so it returns active
                        // locations at every level of the relation.
                        return await context.KeuringsObjectLokatie
                             .Include(i => i.SubLocations)
                             .Where(i => i.RelatieId == relationId && (!i.Actief.HasValue || i.Actief.Value))
                             .OrderBy(i => i.Omschrijving).ToListAsync();
                    }

                }
            });
        }



        public async Task<List<KeuringsObjectLokatie>> GetSubLocationsForLocationAsync(Guid parentId)
        {
            return await this.mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext(false))
                {

                    // Only direct children are returned here; deeper levels need
                    // GetAllSubLocationsAsync.
                    return await context.KeuringsObjectLokatie.Include(i => i.SubLocations)
                        .Where(i => i.ParentId == parentId && (!i.Actief.HasValue || i.Actief.Value))
                        .OrderBy(i => i.Omschrijving).ToListAsync();
                }
            });
        }

        /// <summary>
        /// Recurses depth first, with one locked query per visited node. Each level's children are
        /// added before their descendants, so if A has children B and C and B has child D, the
        /// result is [B, C, D]. The given location is not included.
        /// </summary>
        public async Task<List<KeuringsObjectLokatie>> GetAllSubLocationsAsync(KeuringsObjectLokatie location)
        {
            List<KeuringsObjectLokatie> allSubLocations = new List<KeuringsObjectLokatie>();

            var subLocations = await this.GetSubLocationsForLocationAsync(location.LokatieId);
            if (subLocations != null && subLocations.Any())
            {
                allSubLocations.AddRange(subLocations);

                foreach (var sub in subLocations)
                {
                    allSubLocations.AddRange(await this.GetAllSubLocationsAsync(sub));
                }
            }
            return allSubLocations;
        }

        /// <summary>
        /// Climbs from the parent to the root one GetByIdAsync call at a time, then reverses the
        /// list so the root comes first. For example, for D under B under A, the list is collected
        /// as [B, A] and returned as [A, B]. A root location yields an empty list.
        /// </summary>
        public async Task<List<KeuringsObjectLokatie>> GetParentLocations(KeuringsObjectLokatie location)
        {
            List<KeuringsObjectLokatie> parents = new List<KeuringsObjectLokatie>();

            if (location.ParentId.HasValue)
            {
                bool arrivedAtroot = false;
                // GetByIdAsync takes the id as a string, so the Guid is converted before each
                // lookup.
                string current = location.ParentId.ToString();

                do
                {
                    var parent = await this.GetByIdAsync(current);
                    parents.Add(parent);

                    if (!parent.ParentId.HasValue)
                    {
                        arrivedAtroot = true;
                    }
                    else
                    {
                        current = parent.ParentId.ToString();
                    }
                }
                while (!arrivedAtroot);

                parents.Reverse();
            }

            return parents;
        }
    }
}
