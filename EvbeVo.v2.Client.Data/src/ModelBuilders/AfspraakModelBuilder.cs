/*
 * Declares the relationships of Afspraak: an optional one-to-one link to ServiceOrder, and
 * optional many-to-one links to Relatie, AfspraakActiviteit and AfspraakStatus. Each link names
 * its foreign key and its principal key explicitly, and IsRequired(false) lets the foreign key
 * stay empty.
 */
using Microsoft.EntityFrameworkCore;
using EvbeVo.v2.Client.Domain.Entities;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    internal static class AfspraakModelBuilder
    {
        internal static void BuildModel(ModelBuilder modelBuilder)
        {
            // In a one-to-one link, the generic HasForeignKey<Afspraak> places the key on
            // Afspraak, so ServiceOrderId lives there and a ServiceOrder has at most one Afspraak.
            modelBuilder.Entity<Domain.Entities.Afspraak>()
                .HasOne(a => a.ServiceOrder)
                .WithOne(s => s.Afspraak)
                .HasForeignKey<Domain.Entities.Afspraak>(a => a.ServiceOrderId).IsRequired(false).HasPrincipalKey<ServiceOrder>(s => s.ServiceOrderId);

            modelBuilder.Entity<Domain.Entities.Afspraak>().HasOne(a => a.Relatie).WithMany(r=>r.Appointments).HasForeignKey(a => a.RelatieId).IsRequired(false).HasPrincipalKey(r => r.RelatieId);
            //een relatie kan meerdere afspraken hebben

            modelBuilder.Entity<Afspraak>().HasOne(a => a.Activity).WithMany(a => a.Appointments)
                .HasForeignKey(a => a.ActiviteitId).IsRequired(false).HasPrincipalKey(s=>s.AfspraakActiviteitId);
            //Een activiteit kan meerdere afspraken hebben

            modelBuilder.Entity<Afspraak>().HasOne(a => a.State).WithMany(a => a.Appointments)
                .HasForeignKey(a => a.StatusId).IsRequired(false).HasPrincipalKey(s=>s.AfspraakStatusId);
            //Een status kan meerdere afspraken hebben
        }
    }
}
