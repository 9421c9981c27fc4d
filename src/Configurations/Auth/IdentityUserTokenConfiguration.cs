using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Constants;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.Auth;

/// <summary>
/// Puts the per-user token table into the Auth schema alongside the other identity tables.
/// </summary>
internal sealed class IdentityUserTokenConfiguration : IEntityTypeConfiguration<IdentityUserToken<string>>
{
    /// <summary>
    /// Sets the table name and schema, and Identity's composite key (UserId, LoginProvider, Name);
    /// the columns keep Identity's mapping.
    /// </summary>
    public void Configure(EntityTypeBuilder<IdentityUserToken<string>> modelBuilder) =>
        modelBuilder.ToTable(TableNames.IdentityUserToken, SchemaNames.Auth).HasKey(t => new { t.UserId, t.LoginProvider, t.Name });
}
