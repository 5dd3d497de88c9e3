/*
 * Configures the service order entity's relationships: an optional one-to-one appointment, its
 * relation, an optional ticket type, its inspection-object categories and its parts requests.
 * Every relationship with a named principal key uses ServiceOrderId, except the relation and the
 * ticket type. The ticket type and category relationships are also configured from their other
 * ends, so both sides must name matching keys.
 */
using EvbeVo.v2.Client.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    internal static class ServiceOrderModelBuilder
    {
        internal static void BuildModel(ModelBuilder modelBuilder)
        {
            //appointment id is altijd 1-op-1 gebruikt in servceorder
            modelBuilder.Entity<ServiceOrder>()
                .HasOne(s => s.Afspraak)
                .WithOne(a => a.ServiceOrder)
                .HasForeignKey<Afspraak>(a => a.ServiceOrderId)
                .IsRequired(false)
                .HasPrincipalKey<ServiceOrder>(s => s.ServiceOrderId);

            // No foreign key is named here, so EF Core conventions choose it.
            modelBuilder.Entity<ServiceOrder>().
                HasOne(s => s.Relatie).
                WithMany(r => r.ServiceOrders).
                HasPrincipalKey(r => r.RelatieId);

            // The foreign key is named by string; the characteristic builder names the same
            // TypeBon property, so a rename must change both.
            modelBuilder.Entity<ServiceOrder>().
                HasOne(s => s.TicketType)
                .WithMany()
                .HasForeignKey("TypeBon")
                .IsRequired(false)
                .HasPrincipalKey(s => s.KenmerkId);


            modelBuilder.Entity<ServiceOrder>().
                HasMany(s => s.InspectionObjectCategories).
                WithOne(i => i.ServiceOrder)
                .HasForeignKey(i => i.ServiceOrderId).
                HasPrincipalKey(s => s.ServiceOrderId);

            // Parts requests point back through SoId, not a property named ServiceOrderId.
            modelBuilder.Entity<ServiceOrder>().
                HasMany(s => s.PartsRequests).
                WithOne(p => p.ServiceOrder).
                HasForeignKey(p => p.SoId)
                .HasPrincipalKey(s => s.ServiceOrderId);
        }
    }
}
