/*
 * Configures the characteristic entity's relationships from the principal side, keyed on
 * KenmerkId: the service orders that use it as ticket type, and its optional one-to-one
 * configuration record.
 */
using EvbeVo.v2.Client.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    internal static class StamtabelKeuringsObjectKenmerkModelBuilder
    {
        internal static void BuildModel(ModelBuilder modelBuilder)
        {
            // Mirrors the ticket type relationship in the service order builder; being optional,
            // service orders with no TypeBon are allowed.
            modelBuilder.Entity<StamtabelKeuringsObjectKenmerk>()
                .HasMany(s => s.ServiceOrders)
                .WithOne(s => s.TicketType)
                .HasForeignKey(s => s.TypeBon)
                .IsRequired(false)
                .HasPrincipalKey(s => s.KenmerkId);

            // An optional one-to-one, the config depending on the Kenmerk via KenmerkId; the
            // config's builder names the same pair.
            modelBuilder.Entity<StamtabelKeuringsObjectKenmerk>()
                .HasOne(s => s.StamtabelKeuringsObjectKenmerkConfig)
                        .WithOne(c => c.StamtabelKeuringsObjectKenmerk)
                        .HasForeignKey<StamtabelKeuringsObjectKenmerkConfig>(e => e.KenmerkId)
                        .HasPrincipalKey<StamtabelKeuringsObjectKenmerk>(s => s.KenmerkId)
                        .IsRequired(false);
        }
    }
}
