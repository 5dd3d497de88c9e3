/*
 * Maps each AfspraakDatum to a single Afspraak through AfspraakId, so that one appointment holds
 * many entries in AppointmentDates, matched on AfspraakId on both sides.
 */
using Microsoft.EntityFrameworkCore;
using EvbeVo.v2.Client.Domain.Entities;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    internal static class AfspraakDatumModelBuilder
    {
        internal static void BuildModel(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<AfspraakDatum>()
                .HasOne(a => a.Afspraak)
                .WithMany(a => a.AppointmentDates)
                .HasForeignKey(a => a.AfspraakId).HasPrincipalKey(a=>a.AfspraakId);
        }
    }
}
