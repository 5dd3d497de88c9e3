/*
 * Links each KeuringsResultaatVervangenOnderdeel to its inspection result through
 * KeuringsResultaatId, and optionally to an Artikel through ArtikelId.
 */
using EvbeVo.v2.Client.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
	class KeuringsResultaatVervangenOnderdeelModelBuilder
	{
		internal static void BuildModel(ModelBuilder modelBuilder)
		{
			modelBuilder.Entity<KeuringsResultaatVervangenOnderdeel>()
				.HasOne(k => k.InspectionResult)
				.WithMany(k => k.KeuringsResultaatVervangenOnderdelen)
				.HasForeignKey(k => k.KeuringsResultaatId)
				.HasPrincipalKey(k => k.KeuringsResultaatId);

			// ArtikelId may be left unset, and Artikel has no navigation back to these rows.
			modelBuilder.Entity<KeuringsResultaatVervangenOnderdeel>().HasOne(k => k.Artikel).WithMany().
				HasForeignKey(k => k.ArtikelId).IsRequired(false).HasPrincipalKey(k => k.ArtikelId);
		}
	}
}
