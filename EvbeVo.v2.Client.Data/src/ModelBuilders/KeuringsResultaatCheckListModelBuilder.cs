using EvbeVo.v2.Client.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    static class KeuringsResultaatCheckListModelBuilder
    {
        internal static void BuildModel(ModelBuilder modelBuilder)
        {
			// The dependent is KeuringsResultaatCheckList, whose KeuringsResultaatId refers to the
			// result's KeuringsResultaatId. This must agree with KeuringsResultaatModelBuilder.
			modelBuilder.Entity<KeuringsResultaatCheckList>().HasOne(c => c.InspectionResult)
				.WithOne(k => k.InspectionResultCheckList)
				.HasForeignKey<KeuringsResultaatCheckList>(c => c.KeuringsResultaatId)
				.HasPrincipalKey<KeuringsResultaat>(k => k.KeuringsResultaatId);
		}
    }
}
