using EvbeVo.v2.Client.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    static class KeuringsResultaatCheckListModelBuilder
    {
        internal static void BuildModel(ModelBuilder modelBuilder)
        {
			// The dependent is KeuringsResultaat, whose KeuringsResultaatId refers to the
			// checklist's KeuringsResultaatId. This must agree with KeuringsResultaatModelBuilder.
			modelBuilder.Entity<KeuringsResultaatCheckList>().HasOne(c => c.InspectionResult)
				.WithOne(k => k.InspectionResultCheckList)
				.HasForeignKey<KeuringsResultaat>(k => k.KeuringsResultaatId)
				.HasPrincipalKey<KeuringsResultaatCheckList>(c => c.KeuringsResultaatId);
		}
    }
}
