/*
 * Sets up the optional one-to-many link from a KeuringsCheckListExtraHandelingen entry to the
 * checklist results that use it. Each result's ExtraHandelingId refers to the entry's Id and may
 * be null.
 */
using Microsoft.EntityFrameworkCore;
using EvbeVo.v2.Client.Domain.Entities;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    internal static class KeuringsCheckListExtraHandelingenModelBuilder
    {
        internal static void BuildModel(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<KeuringsCheckListExtraHandelingen>()
                .HasMany(k => k.InspectionResultCheckLists)
                .WithOne(c => c.AdditionalAction)
                .HasForeignKey(c => c.ExtraHandelingId)
                .IsRequired(false)
                .HasPrincipalKey(c =>c.Id);
        }
    }
}
