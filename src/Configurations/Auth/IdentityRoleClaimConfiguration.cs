using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Constants;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.Auth
{
    /// <summary>
    /// Configuration for the Identity Role Claim entity.
    /// Customizes the table name to "RoleClaims" instead of the default "AspNetRoleClaims".
    /// </summary>
    internal sealed class IdentityRoleClaimConfiguration : IEntityTypeConfiguration<IdentityRoleClaim<string>>
    {
        /// <summary>
        /// Configures the Role Claim entity.
        /// </summary>
        /// <param name="modelBuilder">The EF model builder.</param>
        public void Configure(EntityTypeBuilder<IdentityRoleClaim<string>> modelBuilder)
        {
            // Only the name and schema change, which puts the table in Auth alongside the other
            // Identity tables; the rest of the default Identity mapping is kept.
            modelBuilder.ToTable(TableNames.IdentityRoleClaim, SchemaNames.Auth);
        }
    }
}
