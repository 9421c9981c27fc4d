using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Constants;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.Auth;

/// <summary>
/// Maps the external sign-in records into the Auth schema so every identity table sits apart from
/// business tables.
/// </summary>
internal sealed class IdentityUserLoginConfiguration : IEntityTypeConfiguration<IdentityUserLogin<string>>
{
    /// <summary>
    /// Sets the table and schema, and Identity's composite key (LoginProvider, ProviderKey), which
    /// no IdentityDbContext defines here; the columns stay as Identity defines them.
    /// </summary>
    public void Configure(EntityTypeBuilder<IdentityUserLogin<string>> modelBuilder) =>
        modelBuilder.ToTable(TableNames.IdentityUserLogin, SchemaNames.Auth).HasKey(l => new { l.LoginProvider, l.ProviderKey });
}
