/*
 * Extends the Identity user with profile, document and token fields, plus the audit and
 * soft-delete columns that IdentityUserAppConfiguration limits, indexes and filters on.
 */
using Microsoft.AspNetCore.Identity;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Entities
{
    /// <summary>
    /// Identity entity User
    /// </summary>
    public class IdentityUserApp : IdentityUser
    {
        public string FullName { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public string DocumentType { get; set; } = string.Empty;
        public string DocumentNumber { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to an empty string. The column is required and indexed but not unique, so many
        /// users may share a value.
        /// </summary>
        public string Token { get; set; } = string.Empty;

        // Auditing and Soft Delete
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public string CreatedBy { get; set; } = string.Empty;
        public DateTime? UpdatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }
        public string? UpdatedBy { get; set; }
        public string? DeletedBy { get; set; }
        /// <summary>
        /// When true, the global query filter hides this user from queries that do not ignore
        /// filters.
        /// </summary>
        public bool IsDeleted { get; set; }
    }
}
