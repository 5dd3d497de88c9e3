/*
 * Configures how Entity Framework Core relates KeuringsObject to its Relatie, a Categorie found
 * through a three-part composite key, four optional KenmerkId lookups, inspection results,
 * checklist actions, parent and child objects, and a ReparatieStatus. Several of these
 * relationships are also described from the other entity's builder and must agree with it.
 */
using EvbeVo.v2.Client.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    static class KeuringsObjectModelBuilder
	{
		internal static void BuildModel(ModelBuilder modelBuilder)
		{
			// The parts pair by position with the principal key, so their order must match on both
			// sides; Categorieid also serves as the ObjectCategory foreign key below.
			modelBuilder.Entity<KeuringsObject>().
				HasOne(k => k.Categorie)
				.WithMany(k => k.InspectionObjects)
				.HasForeignKey(k => new { KeuringsFrequentie = k.KeuringsFrequentie, RelatieId = k.RelatieId, Categorieid = k.Categorieid })
				.HasPrincipalKey(s => new
				{
					KeuringsObjectFrequentie = s.KeuringsObjectFrequentie,
					RelatieId = s.RelatieId,
					KeuringsObjectCategorieId = s.KeuringsObjectCategorieId
				});
			modelBuilder.Entity<KeuringsObject>().HasOne(k => k.Relatie).WithMany(k => k.InspectionObjects).
				HasForeignKey(k => k.RelatieId).HasPrincipalKey(k => k.RelatieId);

			modelBuilder.Entity<KeuringsObject>().
				HasMany(k => k.InspectionResults).
				WithOne(k => k.InspectionObject).
				HasPrincipalKey(k => k.KeuringsObjectId).
				HasForeignKey(k => k.KeuringsObjectId);

			// This lookup and the next three are optional and keep no collection on the lookup
			// side.
			modelBuilder.Entity<KeuringsObject>()
				.HasOne(k => k.ObjectKind)
				.WithMany()
				.HasForeignKey(k => k.Soortid)
			    .IsRequired(false)
				.HasPrincipalKey(s => s.KenmerkId);


			modelBuilder.Entity<KeuringsObject>()
				.HasOne(k => k.ObjectType)
				.WithMany()
				.HasForeignKey(k => k.Typeid)
				.IsRequired(false)
				.HasPrincipalKey(s => s.KenmerkId);



			modelBuilder.Entity<KeuringsObject>()
				.HasOne(k => k.ObjectCategory)
				.WithMany()
				.HasForeignKey(k => k.Categorieid)
				.IsRequired(false)
				.HasPrincipalKey(s => s.KenmerkId);


			modelBuilder.Entity<KeuringsObject>()
				.HasOne(k => k.ObjectBrand)
				.WithMany()
				.HasForeignKey(k => k.Merkid)
				.IsRequired(false)
				.HasPrincipalKey(s => s.KenmerkId);

			// Actions are matched on Soortid and Categorieid, not KeuringsObjectId; unless that
			// pair is the primary key, EF Core makes it an alternate key, which needs unique
			// pairs.
			modelBuilder.Entity<KeuringsObject>()
				.HasMany(k => k.CheckListAdditionalActions)
				.WithOne()
				.HasForeignKey(k => new
				{
					SoortId = k.SoortId,
					CategorieId = k.CategorieId,
				})
				.HasPrincipalKey(k => new { Soortid = k.Soortid, Categorieid = k.Categorieid });

			// This call and the next set up one self-reference from both ends.
			modelBuilder.Entity<KeuringsObject>()
				.HasOne(k => k.Parent)
				.WithMany(k => k.Children)
				.HasForeignKey(k => k.Parentid)
				.HasPrincipalKey(k => k.KeuringsObjectId);

			modelBuilder.Entity<KeuringsObject>()
				.HasMany(k => k.Children)
				.WithOne(k => k.Parent)
				.HasPrincipalKey(k => k.KeuringsObjectId)
				.HasForeignKey(k => k.Parentid);

			modelBuilder.Entity<KeuringsObject>()
				.HasOne(x => x.ReparatieStatus)
				.WithMany(x => x.KeuringsObjects)
				.HasForeignKey(x => x.ReparatieStatusId)
				.IsRequired(false)
				.HasPrincipalKey(x => x.ReparatieStatusId);
		}
	}
}
