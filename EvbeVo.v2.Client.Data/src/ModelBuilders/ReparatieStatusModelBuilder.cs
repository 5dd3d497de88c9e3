/*
 * Gives each ReparatieStatus its KeuringsObjects through an optional ReparatieStatusId foreign
 * key.
 */
using EvbeVo.v2.Client.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    static class ReparatieStatusModelBuilder
    {
        internal static void BuildModel(ModelBuilder modelBuilder)
        {
            #region ToMany
            // KeuringsObjectModelBuilder configures this same relationship from the object side,
            // so a change must be made in both.
            modelBuilder.Entity<ReparatieStatus>()
                .HasMany(x => x.KeuringsObjects)
                .WithOne(x => x.ReparatieStatus)
                .HasForeignKey(x => x.ReparatieStatusId)
                .IsRequired(false)
                .HasPrincipalKey(x => x.ReparatieStatusId);
            #endregion
        }
    }
}
