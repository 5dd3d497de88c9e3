/*
 * Configures the relationships of KeuringsResultaat: KeuringsResultaatVervangenOnderdelen, the
 * inspected object, a one-to-one checklist and an optional follow-up action, plus the ChangeHash
 * column mapping. Most of these pairs are also configured from the other entity's builder, and
 * both must agree.
 */
using EvbeVo.v2.Client.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    static class KeuringsResultaatModelBuilder
    {
        internal static void BuildModel(ModelBuilder modelBuilder)
        {
            // No foreign key is named here; KeuringsResultaatVervangenOnderdeelModelBuilder names
            // KeuringsResultaatId for this same navigation pair.
            modelBuilder.Entity<KeuringsResultaat>()
                .HasMany(k => k.KeuringsResultaatVervangenOnderdelen)
                .WithOne(k => k.InspectionResult).IsRequired(false)
                .HasPrincipalKey(k => k.KeuringsResultaatId);

            // Mirrors the InspectionResults configuration in KeuringsObjectModelBuilder.
            modelBuilder.Entity<KeuringsResultaat>().
                HasOne(k => k.InspectionObject).WithMany(k => k.InspectionResults).
                HasPrincipalKey(k => k.KeuringsObjectId).
                HasForeignKey(k => k.KeuringsObjectId);

            // The dependent is the checklist, as in KeuringsResultaatCheckListModelBuilder; both name
            // the same one-to-one relationship.
            modelBuilder.Entity<KeuringsResultaat>().
                HasOne(k => k.InspectionResultCheckList).WithOne(c => c.InspectionResult).
                HasForeignKey<KeuringsResultaatCheckList>(c => c.KeuringsResultaatId).
                HasPrincipalKey<KeuringsResultaat>(k => k.KeuringsResultaatId);

			// A result may have no follow-up action, and the action keeps no list of results.
			modelBuilder.Entity<KeuringsResultaat>().HasOne(k => k.FollowupAction).WithMany().
				HasForeignKey(k => k.VervolgAktieId).IsRequired(false).
				HasPrincipalKey(f => f.VervolgAktieId);

			modelBuilder.Entity<KeuringsResultaat>().Property(x => x.ChangeHash).HasColumnName("ChangeHash");
		}
    }
}
