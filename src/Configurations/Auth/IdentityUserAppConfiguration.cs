using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Constants;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.Auth
{
    /// <summary>
    /// Configuration for the IdentityUserApp entity.
    /// Configures the table name, properties, indexes, and query filters.
    /// </summary>
    internal sealed class IdentityUserAppConfiguration : IEntityTypeConfiguration<IdentityUserApp>
    {
        /// <summary>
        /// Configures the entity type <see cref="IdentityUserApp"/>.
        /// Method to configure database schema for IdentityUserApp entity.
        /// </summary>
        /// <param name="modelBuilder">The EF model builder.</param>
        /// <remarks>
        /// This method configures the table name to use "Users".
        /// It also sets property constraints such as max lengths and Unicode settings for specific fields.
        /// Indexes for email, token, and soft delete status optimize query performance.
        /// A global query filter is applied to exclude soft-deleted users by default.
        /// </remarks>
        public void Configure(EntityTypeBuilder<IdentityUserApp> modelBuilder)
        {
            // Configure table name
            modelBuilder.ToTable(TableNames.User, SchemaNames.Auth);

            modelBuilder.Property(e => e.FullName)
                   .HasMaxLength(120)
                   .IsUnicode()
                   .IsRequired();

            // This column is separate from the PhoneNumber inherited from IdentityUser, and it is
            // optional here.
            modelBuilder.Property(e => e.Phone)
                   .HasMaxLength(20)
                   .IsUnicode();

            modelBuilder.Property(e => e.DocumentType)
                   .HasMaxLength(50)
                   .IsUnicode()
                   .IsRequired();

            modelBuilder.Property(e => e.DocumentNumber)
                   .HasMaxLength(20)
                   .IsUnicode()
                   .IsRequired();

            // No max length is set, so the provider's default unbounded string type applies.
            modelBuilder.Property(e => e.Token)
                   .IsUnicode()
                   .IsRequired();

            modelBuilder.Property(e => e.CreatedBy)
                .HasMaxLength(200)
                .IsRequired();

            modelBuilder.Property(e => e.UpdatedBy)
                .HasMaxLength(200);

            modelBuilder.Property(e => e.DeletedBy)
                .HasMaxLength(200);

            // Indexes for performance
            modelBuilder.HasIndex(e => e.Email)
                .IsUnique()
                .HasDatabaseName("IX_Users_Email");

            modelBuilder.HasIndex(e => e.Token)
                .HasDatabaseName("IX_Users_Token");

            modelBuilder.HasIndex(e => e.IsDeleted)
                .HasDatabaseName("IX_Users_IsDeleted");

            // Auditable Filter
            modelBuilder.HasQueryFilter(e => !e.IsDeleted);
        }
    }
}
