/*
 * Configures the one-to-many link from AfspraakActiviteit to its Appointments. Each appointment's
 * ActiviteitId is matched to AfspraakActiviteitId, which is named explicitly as the principal key.
 */
using Microsoft.EntityFrameworkCore;
using EvbeVo.v2.Client.Domain.Entities;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    internal static class AfspraakActiviteitModelBuilder
    {
        internal static void BuildModel(ModelBuilder modelBuilder)
        {
            // AfspraakModelBuilder declares this same relationship from the appointment side and
            // also makes ActiviteitId optional there.
            modelBuilder.Entity<AfspraakActiviteit>()
                .HasMany(s => s.Appointments)
                .WithOne(s => s.Activity)
                .HasForeignKey(s => s.ActiviteitId).HasPrincipalKey(s=>s.AfspraakActiviteitId);
        }
    }
}
