/*
 * Configures the optional one-to-many link from AfspraakStatus to Appointments, matching StatusId
 * on each appointment to AfspraakStatusId. It mirrors the State link declared on Afspraak.
 */
using Microsoft.EntityFrameworkCore;
using EvbeVo.v2.Client.Domain.Entities;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    internal static class AfspraakStatusModelBuilder
    {
        internal static void BuildModel(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<AfspraakStatus>()
                .HasMany(s => s.Appointments)
                .WithOne(s => s.State)
                .HasForeignKey(s => s.StatusId).IsRequired(false).HasPrincipalKey(s=>s.AfspraakStatusId);
        }
    }
}
