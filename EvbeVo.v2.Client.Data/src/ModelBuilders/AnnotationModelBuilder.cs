/*
 * Wires up the annotation entities: an AnnotationMaps row owns many Annotations through
 * AnnotationMapId, and each annotation belongs to one inspection object through KeuringsobjectId.
 * It also links StamtabelKeuringsObjectKenmerk to an AnnotationIcon.
 */
using Microsoft.EntityFrameworkCore;
using EvbeVo.v2.Client.Domain.Entities;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    internal static class AnnotationModelBuilder
    {
        internal static void BuildModel(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<AnnotationMaps>()
                .HasMany(q => q.Annotations)
                .WithOne(x => x.AnnotationMap)
                .HasForeignKey(q => q.AnnotationMapId).HasPrincipalKey(q => q.AnnotationMapId);

            // The inspection object's Annotations list is the other side of this join, which
            // matches KeuringsobjectId to KeuringsObjectId.
            modelBuilder.Entity<Annotations>()
                .HasOne(x => x.KeuringsObject)
                .WithMany(k => k.Annotations)
                .HasForeignKey(x => x.KeuringsobjectId).HasPrincipalKey(q => q.KeuringsObjectId);

            // WithMany() without an argument leaves the icon with no navigation back. Both ends
            // join on KenmerkId, so a kenmerk row points to the icon that shares its KenmerkId.
            modelBuilder.Entity<StamtabelKeuringsObjectKenmerk>()
                .HasOne(x=>x.AnnotationIcon)
                .WithMany()
                .HasForeignKey(x => x.KenmerkId).HasPrincipalKey(q => q.KenmerkId);
        }
    }
}
