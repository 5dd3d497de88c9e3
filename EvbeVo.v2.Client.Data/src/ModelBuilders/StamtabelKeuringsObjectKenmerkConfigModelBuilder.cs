/*
 * Configures the Entity Framework Core relationship between a Kenmerk configuration entity and its
 * Kenmerk entity, keyed on KenmerkId.
 */
using EvbeVo.v2.Client.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    internal static class StamtabelKeuringsObjectKenmerkConfigModelBuilder
    {
        /// <summary>
        /// The Kenmerk model builder declares this same pair with the same keys and navigations, so
        /// a change on either side must be made on the other too, so both still describe one
        /// relationship.
        /// </summary>
        internal static void BuildModel(ModelBuilder modelBuilder)
        {
            // An optional one-to-one where the config row depends on the Kenmerk row via
            // KenmerkId.
            modelBuilder.Entity<StamtabelKeuringsObjectKenmerkConfig>()
                                .HasOne(s => s.StamtabelKeuringsObjectKenmerk)
                                .WithOne(k => k.StamtabelKeuringsObjectKenmerkConfig)
                                .HasForeignKey<StamtabelKeuringsObjectKenmerkConfig>(e => e.KenmerkId)
                                .HasPrincipalKey<StamtabelKeuringsObjectKenmerk>(s => s.KenmerkId)
                                .IsRequired(false);
        }
    }
}
