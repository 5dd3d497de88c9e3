/*
 * Builds the location tree: a KeuringsObjectLokatie has SubLocations whose ParentId points to its
 * LokatieId. ParentId is optional, so a location can exist with no parent.
 */
using Microsoft.EntityFrameworkCore;
using EvbeVo.v2.Client.Domain.Entities;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    internal class KeuringsObjectLokatieModelBuilder
    {
        internal static void BuildModel(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<KeuringsObjectLokatie>()
                .HasMany(k => k.SubLocations)
                .WithOne(k => k.Parent)
                .HasForeignKey(k => k.ParentId)
                .IsRequired(false)
                .HasPrincipalKey(k => k.LokatieId);
        }
    }
}
