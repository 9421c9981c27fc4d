/*
 * Base class for entities keyed by TKey. It carries audit stamps and a soft-delete flag, and
 * SoftDelete and Restore set them in UTC rather than removing rows.
 */
namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Abstractions;

public abstract class BaseEntity<TKey>
{
    public TKey Id { get; init; }

    public DateTime? UpdatedAt { get; set; }
    public DateTime? DeletedAt { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

    public string? UpdatedBy { get; set; }
    public string? DeletedBy { get; set; }
    public string CreatedBy { get; set; } = string.Empty;

    public bool IsDeleted { get; set; }

    protected BaseEntity()
    {
    }

    protected BaseEntity(TKey id)
    {
        Id = id;
    }

    public virtual void SoftDelete(string deletedBy)
    {
        IsDeleted = true;
        DeletedAt = DateTime.UtcNow;
        DeletedBy = deletedBy;
    }

    /// <summary>
    /// Clears every deletion field and records the restorer as the last updater. SoftDelete, by
    /// contrast, leaves UpdatedAt and UpdatedBy untouched.
    /// </summary>
    public virtual void Restore(string restoredBy)
    {
        IsDeleted = false;
        DeletedAt = null;
        DeletedBy = null;
        UpdatedBy = restoredBy;
        UpdatedAt = DateTime.UtcNow;
    }
}
