/*
 * Configures three many-to-one links from KeuringsCheckListExtraHandelingenPerSoortCategorie:
 * Category through CategorieId, Kind through SoortId, and AdditionalAction through
 * ExtraHandelingId. None of the targets has a navigation back.
 */
using Microsoft.EntityFrameworkCore;
using EvbeVo.v2.Client.Domain.Entities;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    class KeuringsCheckListExtraHandelingenPerSoortCategorieModelBuilder
    {
        internal static void BuildModel(ModelBuilder modelBuilder)
        {
            // Category and Kind both join on the target's KenmerkId and both are optional, so a
            // row can name a category, a kind, both, or neither.
            modelBuilder.Entity<KeuringsCheckListExtraHandelingenPerSoortCategorie>()
                .HasOne(k => k.Category).WithMany()
                .HasForeignKey(k => k.CategorieId)
                .IsRequired(false).HasPrincipalKey(k => k.KenmerkId);
            modelBuilder.Entity<KeuringsCheckListExtraHandelingenPerSoortCategorie>()
                .HasOne(k => k.Kind)
                .WithMany()
                .HasForeignKey(k => k.SoortId)
                .IsRequired(false).HasPrincipalKey(k => k.KenmerkId);
            // Unlike the two links above, this one is not marked optional, so IsRequired keeps its
            // default for ExtraHandelingId.
            modelBuilder.Entity<KeuringsCheckListExtraHandelingenPerSoortCategorie>()
                .HasOne(k => k.AdditionalAction)
                .WithMany()
                .HasForeignKey(k => k.ExtraHandelingId).HasPrincipalKey(k => k.Id);
        }
    }
}
