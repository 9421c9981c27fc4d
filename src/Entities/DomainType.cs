using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Abstractions;
using System.ComponentModel.DataAnnotations;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Entities
{
    /// <summary>
    /// Domain Entity for DomainType
    /// </summary>
    public class DomainType : BaseEntity<int>
    {
        [StringLength(500)]
        public string? Description { get; set; }

        public bool IsSystem { get; set; }

        [Required]
        [StringLength(50)]
        public string Code { get; set; } = string.Empty;

        [Required]
        [StringLength(100)]
        public string Name { get; set; } = string.Empty;

        // Domain Methods embedded in the entity (DDD pattern)
        public virtual ICollection<DomainValue> DomainValues { get; set; } = new List<DomainValue>();

        /// <summary>
        /// Duplicate codes are rejected even when the existing value is soft-deleted, since this
        /// check does not filter on IsDeleted. Only values already loaded into DomainValues are
        /// checked.
        /// </summary>
        public void AddDomainValue(DomainValue domainValue)
        {
            ArgumentNullException.ThrowIfNull(domainValue);

            if (DomainValues.Any(dv => dv.Code == domainValue.Code))
            {
                throw new InvalidOperationException($"Domain value with code '{domainValue.Code}' already exists.");
            }

            domainValue.DomainTypeId = Id;
            // Runs before the add, so the new value is not counted in its own maximum.
            AssignSequentialOrder(domainValue);
            DomainValues.Add(domainValue);
        }

        /// <summary>
        /// An unknown id does nothing. A found value is only flagged and stays in the collection.
        /// </summary>
        public void RemoveDomainValue(int domainValueId, string deletedBy)
        {
            var domainValue = DomainValues.FirstOrDefault(d => d.Id == domainValueId);
            domainValue?.SoftDelete(deletedBy);
        }

        /// <summary>
        /// Assigns a sequential DisplayOrder to the specified DomainValue based on the maximum DisplayOrder
        /// among the active (non-deleted) values. If DisplayOrder is specified (not 0), validates that it's
        /// not already in use by an active value.
        /// </summary>
        /// <param name="domainValue">The DomainValue to assign DisplayOrder to. Cannot be null.</param>
        /// <exception cref="ArgumentNullException">Thrown when domainValue is null.</exception>
        /// <exception cref="InvalidOperationException">
        /// Thrown when a specific DisplayOrder is provided and it's already in use by an active DomainValue.
        /// </exception>
        public void AssignSequentialOrder(DomainValue domainValue)
        {
            ArgumentNullException.ThrowIfNull(domainValue);

            // Zero means unset. For example, active orders 1, 2 and 5 give 6, and no active values
            // give 1. Orders held only by deleted values can be reused.
            if (domainValue.DisplayOrder == 0)
            {
                // AUTO-COMPUTE: Assign next sequential order
                var maxOrder = DomainValues.Where(dv => !dv.IsDeleted).Max(dv => (int?)dv.DisplayOrder) ?? 0;
                domainValue.DisplayOrder = maxOrder + 1;
            }
            else
            {
                // SPECIFIC ORDER: Check for conflicts with active values only
                if (DomainValues.Any(dv => dv.DisplayOrder == domainValue.DisplayOrder && !dv.IsDeleted))
                {
                    throw new InvalidOperationException($"DisplayOrder {domainValue.DisplayOrder} is already in use for this DomainType.");
                }
            }
        }

        /// <summary>
        /// Reorders all active domain values sequentially starting from 1
        /// </summary>
        public void ReorderDomainValues()
        {
            // Id breaks ties so equal orders get a stable result. For example, orders 2, 2 and 7
            // become 1, 2 and 3, with the lower Id first.
            var activeValues = DomainValues.Where(dv => !dv.IsDeleted)
                                         .OrderBy(dv => dv.DisplayOrder)
                                         .ThenBy(dv => dv.Id)
                                         .ToList();

            for (int i = 0; i < activeValues.Count; i++)
            {
                activeValues[i].DisplayOrder = i + 1; // Start from 1, not 0
                activeValues[i].UpdatedAt = DateTime.UtcNow;
                activeValues[i].UpdatedBy = "System"; // Domain method for system operations
            }
        }
    }
}
