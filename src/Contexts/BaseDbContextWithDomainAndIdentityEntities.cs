/*
 * Abstract EF Core context that exposes DomainType and DomainValue sets and returns true from both
 * of BaseDbContext's identity and domain enablement checks for every context deriving from it.
 */
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Entities;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Contexts;

public abstract class BaseDbContextWithDomainAndIdentityEntities : BaseDbContext
{
    protected BaseDbContextWithDomainAndIdentityEntities(DbContextOptions options) : base(options)
    {
    }

    public DbSet<DomainType> DomainTypes { get; set; }
    public DbSet<DomainValue> DomainValues { get; set; }

    /// <summary>
    /// Constant results; a subclass must override again to switch either group off.
    /// </summary>
    protected override bool IsIdentityEntitiesEnabled()
    {
        return true;
    }

    protected override bool IsDomainEntitiesEnabled()
    {
        return true;
    }
}
