/*
 * Maps DomainValue to its table in the core schema, with the same key, length and soft-delete
 * rules as DomainType. It links each value to its type through DomainTypeId, and deleting a type
 * row cascades to its values. A soft delete only sets IsDeleted, so it does not trigger the
 * cascade.
 */
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Constants;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.Domain
{
    internal sealed class DomainValueConfiguration : IEntityTypeConfiguration<DomainValue>
    {
        public void Configure(EntityTypeBuilder<DomainValue> builder)
        {
            builder.ToTable(TableNames.DomainValue, SchemaNames.Core);

            // The constraint name is left to the EF convention, unlike DomainType's explicit
            // PK_DomainTypes.
            builder.HasKey(e => e.Id);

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

            // Relationship with DomainType
            builder.HasOne(e => e.DomainType)
                .WithMany(dt => dt.DomainValues)
                .HasForeignKey(e => e.DomainTypeId)
                .OnDelete(DeleteBehavior.Cascade);

            // Indexes - Code is now unique per DomainType
            builder.HasIndex(e => new { e.DomainTypeId, e.Code })
                .IsUnique()
                .HasDatabaseName("IX_DomainValues_DomainTypeId_Code");

            // The composite unique index lets a Code repeat across types but not within one. For
            // example, code "A" may exist under type 1 and type 2, but not twice under type 1,
            // even when one of the two rows is soft-deleted.
            builder.HasIndex(e => e.DomainTypeId)
                .HasDatabaseName("IX_DomainValues_DomainTypeId");

            // Backs the query filter below, which adds this column to every query that does not
            // ignore filters.
            builder.HasIndex(e => e.IsDeleted)
                .HasDatabaseName("IX_DomainValues_IsDeleted");

            // Auditable Filter
            builder.HasQueryFilter(e => !e.IsDeleted);
        }
    }
}
