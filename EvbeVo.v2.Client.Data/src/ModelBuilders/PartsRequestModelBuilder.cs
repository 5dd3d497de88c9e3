/*
 * Ties each PartsRequest to its inspection object, its Article and its ServiceOrder, each through
 * a single foreign key on the request.
 */
using EvbeVo.v2.Client.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    public class PartsRequestModelBuilder
    {
	    public static void BuildModel(ModelBuilder modelBuilder)
	    {
		    // KoId holds the object's KeuringsObjectId; the object keeps no collection of
		    // requests, and whether KoId is required follows from its nullability.
		    modelBuilder.Entity<PartsRequest>()
			    .HasOne(p => p.InspectionObject).WithMany()
			    .HasPrincipalKey(p => p.KeuringsObjectId)
			    .HasForeignKey(p => p.KoId);

            modelBuilder.Entity<PartsRequest>()
			    .HasOne(p => p.Article).WithMany(a => a.PartsRequests)
			    .HasPrincipalKey(a => a.ArtikelId)
			    .HasForeignKey(p => p.ArtikelId);

		    #region ToOne

		    modelBuilder.Entity<PartsRequest>()
				.HasOne(p => p.ServiceOrder)
				.WithMany(s => s.PartsRequests)
				.HasPrincipalKey(s => s.ServiceOrderId)
				.HasForeignKey(p => p.SoId);

			#endregion
		}
    }
}
