/*
 * Configures the relationships that hang off a Relatie: service orders, inspection objects,
 * appointments, RelatieSoortNummers and a HoofdRelatie, each joined on RelatieId.
 */
using EvbeVo.v2.Client.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    static class RelatieModelBuilder
    {
		internal static void BuildModel(ModelBuilder modelBuilder)
		{
			modelBuilder.Entity<Relatie>().
				HasMany(r => r.ServiceOrders).
				WithOne(s => s.Relatie).
				HasForeignKey(r => r.RelatieId).
				IsRequired(false).
				HasPrincipalKey(r => r.RelatieId);

			// Same relationship as the Relatie configuration in KeuringsObjectModelBuilder, so the
			// two must agree.
			modelBuilder.Entity<Relatie>().HasMany(r => r.InspectionObjects).
				WithOne(i => i.Relatie).
				HasForeignKey(i => i.RelatieId).
				HasPrincipalKey(r => r.RelatieId);

			modelBuilder.Entity<Relatie>().
				HasMany(r => r.Appointments).WithOne(a => a.Relatie).
				HasForeignKey(a => a.RelatieId).IsRequired(false).
				HasPrincipalKey(r => r.RelatieId);

			modelBuilder.Entity<Relatie>().HasMany(r => r.RelatieSoortNummers).WithOne().
				HasForeignKey(x => x.RelatieId).HasPrincipalKey(x => x.RelatieId);

			// Self-reference: HoofdRelatieId points at another Relatie's RelatieId, and the parent
			// keeps no collection of its sub-relations.
			modelBuilder.Entity<Relatie>().HasOne(r => r.HoofdRelatie).WithMany().
				HasForeignKey(r => r.HoofdRelatieId).HasPrincipalKey(r => r.RelatieId);
		}
    }
}
