/*
 * Holds one entry of a DomainType, with its code, name, display order and default flag, linked to
 * its type by DomainTypeId.
 */
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Abstractions;
using System.ComponentModel.DataAnnotations;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Entities
{
    /// <summary>
    /// Domain Entity for DomainValue
    /// </summary>
    public class DomainValue : BaseEntity<int>
    {
        [StringLength(500)]
        public string? Description { get; set; }

        public int DomainTypeId { get; set; }

        /// <summary>
        /// 0 means unset. DomainType.AssignSequentialOrder then sets it to the highest active order
        /// plus 1, which gives 4 when the active values hold 1 to 3.
        /// </summary>
        public int DisplayOrder { get; set; }

        public bool IsDefault { get; set; }

        [Required]
        [StringLength(50)]
        public string Code { get; set; } = string.Empty;

        [Required]
        [StringLength(100)]
        public string Name { get; set; } = string.Empty;

        public virtual DomainType DomainType { get; set; } = null!;

        /// <summary>
        /// Sets the flag only on this value and does not clear IsDefault on other values of the
        /// same type.
        /// </summary>
        public void SetAsDefault(string updatedBy)
        {
            IsDefault = true;
            UpdatedBy = updatedBy;
            UpdatedAt = DateTime.UtcNow;
        }
    }
}
