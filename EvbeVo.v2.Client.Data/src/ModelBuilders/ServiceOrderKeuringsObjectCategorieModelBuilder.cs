/*
 * Configures the service order inspection-object category entity with three relationships: a
 * composite key to its inspection objects, an optional link to a characteristic record, and its
 * parent service order. The service order link is also configured from the service order side with
 * the same keys.
 */
using EvbeVo.v2.Client.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    internal static class ServiceOrderKeuringsObjectCategorieModelBuilder
    {
        internal static void BuildModel(ModelBuilder modelBuilder)
        {
            // Foreign and principal key properties pair by position: KeuringsFrequentie with
            // KeuringsObjectFrequentie, RelatieId with RelatieId, and Categorieid with
            // KeuringsObjectCategorieId, so their order must stay aligned.
            modelBuilder.Entity<ServiceOrderKeuringsObjectCategorie>().
                HasMany(c => c.InspectionObjects)
                .WithOne(c => c.Categorie)
                .HasForeignKey(k => new { k.KeuringsFrequentie, k.RelatieId, k.Categorieid})
                .HasPrincipalKey(c => new { c.KeuringsObjectFrequentie, c.RelatieId, c.KeuringsObjectCategorieId });

            // The category id doubles as an optional foreign key to KenmerkId, so a category
            // without a matching characteristic still loads.
            modelBuilder.Entity<ServiceOrderKeuringsObjectCategorie>().
                HasOne(c => c.StamtabelKeuringsObjectKenmerk)
                .WithMany()
                .HasForeignKey(p => p.KeuringsObjectCategorieId)
                .IsRequired(false)
                .HasPrincipalKey(k => k.KenmerkId);

            modelBuilder.Entity<ServiceOrderKeuringsObjectCategorie>().
                HasOne(a => a.ServiceOrder)
                .WithMany(e=> e.InspectionObjectCategories)
                .HasPrincipalKey(s => s.ServiceOrderId)
                .HasForeignKey(c=> c.ServiceOrderId);
        }
    }
}
