using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Constants;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.Auth;

/// <summary>
/// Places the user-to-role link table in the Auth schema under the shared table name.
/// </summary>
internal sealed class IdentityUserRoleConfiguration : IEntityTypeConfiguration<IdentityUserRole<string>>
{
    /// <summary>
    /// The table name comes from TableNames, so renaming it there renames the table in the next
    /// migration. The key is Identity's composite (UserId, RoleId).
    /// </summary>
    public void Configure(EntityTypeBuilder<IdentityUserRole<string>> modelBuilder) =>
        modelBuilder.ToTable(TableNames.IdentityUserRole, SchemaNames.Auth).HasKey(r => new { r.UserId, r.RoleId });
}
