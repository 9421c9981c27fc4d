using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Constants;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.Auth
{
    /// <summary>
    /// Configuration for the Identity Role entity.
    /// Customizes the table name to "Roles" instead of the default "AspNetRoles".
    /// </summary>
    internal sealed class IdentityRoleConfiguration : IEntityTypeConfiguration<IdentityRole>
    {
        /// <summary>
        /// Configures the Role entity.
        /// </summary>
        /// <param name="modelBuilder">The EF model builder.</param>
        public void Configure(EntityTypeBuilder<IdentityRole> modelBuilder)
        {
            // Only the name and schema change; the default Identity mapping for roles is kept.
            modelBuilder.ToTable(TableNames.IdentityRole, SchemaNames.Auth);
        }
    }
}
