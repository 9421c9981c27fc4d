using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.Auth;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.Domain;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Entities;
using Microsoft.EntityFrameworkCore;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Contexts
{
    /// <summary>
    /// Base Entity Framework context with multi-database support
    /// </summary>
    public abstract class BaseDbContext : DbContext
    {
        /// <summary>
        /// Queries are no-tracking by default, so returned entities are not saved unless they are
        /// attached or tracking is switched on. Contexts with the identity tables track queries, as
        /// the Identity stores save changes to the claims they load. With lazy loading off,
        /// navigations such as DomainValues stay empty unless they are included.
        /// </summary>
        protected BaseDbContext(DbContextOptions options) : base(options)
        {
            ChangeTracker.LazyLoadingEnabled = false;
            ChangeTracker.QueryTrackingBehavior = IsIdentityEntitiesEnabled() ? QueryTrackingBehavior.TrackAll : QueryTrackingBehavior.NoTracking;
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The base call runs first, then the built-in identity and domain mappings, then
            // ApplyConfigurations last, so a derived context can override anything set here.
            base.OnModelCreating(modelBuilder);

            // Each flag comes from an overridable method. The subclasses below set the flags to
            // true.
            if (IsIdentityEntitiesEnabled())
            {
                // Configure Identity entities with proper schema
                ConfigureIdentityUserEntities(modelBuilder);
                ConfigureIdentityAuthEntities(modelBuilder);

            }

            if (IsDomainEntitiesEnabled())
            {
                ConfigureDomainEntities(modelBuilder);
            }

            // Hook for derived contexts. It runs after the built-in configurations, so later
            // settings for the same entity take effect.
            ApplyConfigurations(modelBuilder);
        }

        protected virtual void ApplyConfigurations(ModelBuilder modelBuilder)
        {

        }

        protected virtual bool IsDomainEntitiesEnabled()
        {
            return false;
        }

        protected virtual bool IsIdentityEntitiesEnabled()
        {
            return false;
        }

        private static void ConfigureDomainEntities(ModelBuilder modelBuilder)
        {
            modelBuilder.ApplyConfiguration(new DomainTypeConfiguration());
            modelBuilder.ApplyConfiguration(new DomainValueConfiguration());
        }

        private static void ConfigureIdentityUserEntities(ModelBuilder modelBuilder)
        {
            modelBuilder.ApplyConfiguration(new IdentityUserAppConfiguration());
        }

        /// <summary>
        /// Maps tables only; no DbSet for users or roles is declared in these contexts.
        /// </summary>
        private static void ConfigureIdentityAuthEntities(ModelBuilder modelBuilder)
        {
            modelBuilder.ApplyConfiguration(new IdentityRoleConfiguration());
            modelBuilder.ApplyConfiguration(new IdentityUserRoleConfiguration());
            modelBuilder.ApplyConfiguration(new IdentityRoleClaimConfiguration());
            modelBuilder.ApplyConfiguration(new IdentityUserClaimConfiguration());
            modelBuilder.ApplyConfiguration(new IdentityUserLoginConfiguration());
            modelBuilder.ApplyConfiguration(new IdentityUserTokenConfiguration());
        }

        /// <summary>
        /// Whether repository queries apply the global query filters; on by default.
        /// </summary>
        public bool GlobalQueryFiltersEnabled { get; private set; } = true;

        /// <summary>
        /// Makes repository queries ignore the global query filters, so soft-deleted rows are found
        /// </summary>
        public virtual void DisableGlobalQueryFilters()
        {
            GlobalQueryFiltersEnabled = false;
        }

        /// <summary>
        /// Makes repository queries apply the global query filters again
        /// </summary>
        public virtual void EnableGlobalQueryFilters()
        {
            GlobalQueryFiltersEnabled = true;
        }
    }

    /// <summary>
    /// Base Entity Framework context with domain entities enabled
    /// </summary>
    public abstract class BaseDbContextWithDomainEntities : BaseDbContext
    {
        protected BaseDbContextWithDomainEntities(DbContextOptions options) : base(options)
        {
        }

        public DbSet<DomainType> DomainTypes { get; set; }
        public DbSet<DomainValue> DomainValues { get; set; }

        protected override bool IsDomainEntitiesEnabled()
        {
            return true;
        }
    }

    /// <summary>
    /// Base Entity Framework context with identity entities enabled
    /// </summary>
    public abstract class BaseDbContextWithIdentityEntities : BaseDbContext
    {
        protected BaseDbContextWithIdentityEntities(DbContextOptions options) : base(options)
        {
        }

        protected override bool IsIdentityEntitiesEnabled()
        {
            return true;
        }
    }

    /// <summary>
    /// Base Entity Framework context with domain and identity entities enabled
    /// </summary>
    public abstract class BaseDbContextWithDomainAndIdentity : BaseDbContext
    {
        protected BaseDbContextWithDomainAndIdentity(DbContextOptions options) : base(options)
        {
        }
        /// <summary>
        /// Declared again because this class derives directly from BaseDbContext.
        /// </summary>
        public DbSet<DomainType> DomainTypes { get; set; }
        public DbSet<DomainValue> DomainValues { get; set; }

        protected override bool IsIdentityEntitiesEnabled()
        {
            return true;
        }

        protected override bool IsDomainEntitiesEnabled()
        {
            return true;
        }
    }
}
