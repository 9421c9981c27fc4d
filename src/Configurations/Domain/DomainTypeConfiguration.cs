/*
 * Maps DomainType to its table in the core schema. The key is generated on insert, the string
 * lengths match the entity's attributes, and Code is unique. A query filter hides soft-deleted
 * types.
 */
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Constants;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.Domain
{
    internal sealed class DomainTypeConfiguration : IEntityTypeConfiguration<DomainType>
    {
        public void Configure(EntityTypeBuilder<DomainType> builder)
        {
            builder.ToTable(TableNames.DomainType, SchemaNames.Core);

            // Names the primary key constraint explicitly, where DomainValueConfiguration leaves
            // its key name to the EF convention.
            builder.HasKey(e => e.Id).HasName("PK_DomainTypes");

            builder.Property(e => e.Id)
                .ValueGeneratedOnAdd();

            builder.Property(e => e.Code)
                .IsRequired()
                .HasMaxLength(50);

            builder.Property(e => e.Name)
                .IsRequired()
                .HasMaxLength(100);

            builder.Property(e => e.Description)
                .HasMaxLength(500);

            builder.Property(e => e.CreatedBy)
                .IsRequired()
                .HasMaxLength(200);

            builder.Property(e => e.UpdatedBy)
                .HasMaxLength(200);

            builder.Property(e => e.DeletedBy)
                .HasMaxLength(200);

            // Indexes
            builder.HasIndex(e => e.Code)
                .IsUnique()
                .HasDatabaseName("IX_DomainTypes_Code");

            // Every query on this set adds the IsDeleted test unless filters are ignored, so this
            // index serves that predicate. The unique Code index also covers soft-deleted rows, so
            // a deleted type still holds its Code.
            builder.HasIndex(e => e.IsDeleted)
                .HasDatabaseName("IX_DomainTypes_IsDeleted");

            // Auditable Filter
            builder.HasQueryFilter(e => !e.IsDeleted);
        }
    }
}
