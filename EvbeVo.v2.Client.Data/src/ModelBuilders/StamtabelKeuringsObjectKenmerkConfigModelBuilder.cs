using EvbeVo.v2.Client.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Data.ModelBuilders
{
    internal static class StamtabelKeuringsObjectKenmerkConfigModelBuilder
    {
        internal static void BuildModel(ModelBuilder modelBuilder)
        {
            // An optional one-to-one where the Kenmerk row depends on the config row via
            // KenmerkId.
            modelBuilder.Entity<StamtabelKeuringsObjectKenmerkConfig>()
                                .HasOne(s => s.StamtabelKeuringsObjectKenmerk)
                                .WithOne()
                                .HasForeignKey<StamtabelKeuringsObjectKenmerk>(e => e.KenmerkId)
                                .HasPrincipalKey<StamtabelKeuringsObjectKenmerkConfig>(s => s.KenmerkId)
                                .IsRequired(false);
        }
    }
}
