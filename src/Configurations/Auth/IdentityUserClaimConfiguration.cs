using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Constants;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.Auth
{
    /// <summary>
    /// Configuration for the Identity User Claim entity.
    /// Customizes the table name to "UserClaims" instead of the default "AspNetUserClaims".
    /// </summary>
    internal sealed class IdentityUserClaimConfiguration : IEntityTypeConfiguration<IdentityUserClaim<string>>
    {
        /// <summary>
        /// Configures the User Claim entity.
        /// </summary>
        /// <param name="modelBuilder">The EF model builder.</param>
        public void Configure(EntityTypeBuilder<IdentityUserClaim<string>> modelBuilder)
        {
            // Only the name and schema change, which puts the table in Auth alongside the other
            // Identity tables; the default mapping is kept.
            modelBuilder.ToTable(TableNames.IdentityUserClaim, SchemaNames.Auth);
        }
    }
}
