/*
 * Registers the data-access layer in a service collection: an EF Core context bound to SQL Server,
 * PostgreSQL or MySQL from a DatabaseConfiguration, a BaseDbContext registration that hands out
 * that context, and scoped repository, repository factory and unit-of-work services. The Identity
 * overload first runs the custom-context overload, then adds ASP.NET Core Identity stored in the
 * same context, with options copied from an IdentityConfiguration. Every public path ends by
 * registering the repository services, and the private helpers only turn configuration values into
 * provider and Identity options when the container builds those options.
 */
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.DataBase;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.Identity;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Contexts;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Factories;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Interfaces;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Repositories;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.UnitOfWorks;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Pomelo.EntityFrameworkCore.MySql.Infrastructure;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework;

/// <summary>
/// Extension methods for configuring data access services in the dependency injection container.
/// </summary>
public static class DependencyInjection
{
    /// <summary>
    /// Adds data access services with default context (BaseDbContext).
    /// Note: This method expects DbContext to be registered by the host application.
    /// </summary>
    public static IServiceCollection AddDataAccessServices(this IServiceCollection services)
    {
        // Registers only the repository services, so resolving the unit of work fails unless the
        // host has already made BaseDbContext resolvable.
        return AddDataAccessRepositoryServices(services);
    }

    /// <summary>
    /// Adds data access services with custom database context.
    /// </summary>
    public static IServiceCollection AddDataAccessServices<TContext>(
        this IServiceCollection services,
        DatabaseConfiguration databaseConfig,
        Action<TContext>? contextConfiguration = null)
        where TContext : BaseDbContext
    {
        // Configure database configuration with validation
        databaseConfig.Validate();

        // Configure database context
        services.AddDbContext<TContext>((_, options) =>
        {
            // Runs whenever the container builds options for a new TContext, so provider choice
            // and timeouts are read from databaseConfig each time.
            ConfigureDatabase(options, databaseConfig);
        }, ServiceLifetime.Scoped, ServiceLifetime.Scoped);

        // Register BaseDbContext as scoped service
        services.AddScoped<BaseDbContext>(provider =>
        {
            // TContext was registered just above in this method, so the lookup is expected to
            // succeed.
            var context = provider.GetService<TContext>()!;
            // The callback runs only when the context is reached through BaseDbContext, and only
            // once per scope; resolving TContext directly skips it.
            contextConfiguration?.Invoke(context);
            return context;
        });

        // Adds the repository services last, so they share the scoped context registered above.
        return AddDataAccessRepositoryServices(services);
    }

    /// <summary>
    /// Adds data access services with Identity framework support.
    /// </summary>
    public static IServiceCollection AddDataAccessWithIdentityServices<TUser, TRole, TContext>(
        this IServiceCollection services,
        DatabaseConfiguration databaseConfig,
        IdentityConfiguration identityConfig)
        where TUser : IdentityUser
        where TRole : IdentityRole
        where TContext : BaseDbContext
    {
        // Add base data access services
        AddDataAccessServices<TContext>(services, databaseConfig);

        // Configure Identity
        services.AddIdentity<TUser, TRole>(options =>
        {
            // Identity copies these values when it builds its options, so a later change to
            // identityConfig can still show up.
            ConfigureIdentityOptions(options, identityConfig);
        })
        .AddEntityFrameworkStores<TContext>()
        .AddDefaultTokenProviders();

        // Configure password hasher
        services.Configure<PasswordHasherOptions>(option =>
        {
            // Sets how many hashing iterations the password hasher uses; a higher count makes each
            // hash and each verification slower.
            option.IterationCount = identityConfig.IterationCount;
        });

        // Returns the same collection so further registrations can be chained.
        return services;
    }

    private static IServiceCollection AddDataAccessRepositoryServices(IServiceCollection services)
    {
        services.AddScoped<IRepositoryFactory, RepositoryFactory>();
        services.AddScoped<IUnitOfWork, UnitOfWork>();
        // Open generic registration: any closed IRepository<T, TKey> resolves to Repository<T,
        // TKey> with the same type arguments.
        services.AddScoped(typeof(IRepository<,>), typeof(Repository<,>));

        return services;
    }

    private static void ConfigureDatabase(DbContextOptionsBuilder options, DatabaseConfiguration config)
    {
        switch (config.Provider)
        {
            case DatabaseProvider.SqlServer:
                options.UseSqlServer(config.ConnectionString, sqlOptions =>
                {
                    sqlOptions.CommandTimeout(config.CommandTimeout);
                });
                break;

            case DatabaseProvider.PostgreSql:
                options.UseNpgsql(config.ConnectionString, pgOptions =>
                {
                    pgOptions.CommandTimeout(config.CommandTimeout);
                });
                break;

            case DatabaseProvider.MySql:
                // AutoDetect connects to the server named in the connection string to read its
                // version, so the database must be reachable when options are built.
                options.UseMySql(config.ConnectionString, ServerVersion.AutoDetect(config.ConnectionString), mysqlOptions =>
                {
                    mysqlOptions.CommandTimeout(config.CommandTimeout);
                    // Schema names in the model are ignored, because MySQL treats a schema as a
                    // separate database.
                    mysqlOptions.SchemaBehavior(MySqlSchemaBehavior.Ignore);
                });
                break;

            // SQLite is listed but shares the throwing path with unknown providers.
            case DatabaseProvider.SQLite:
            default:
                throw new NotSupportedException($"Database provider {config.Provider} is not supported");
        }

        options.EnableDetailedErrors(config.EnableDetailedErrors);
        options.EnableSensitiveDataLogging(config.EnableSensitiveDataLogging);

        // Console logging is switched on together with sensitive data logging, so parameter values
        // appear in the console output.
        if (config.EnableSensitiveDataLogging)
        {
            options.LogTo(Console.WriteLine, LogLevel.Information);
        }
    }

    private static void ConfigureIdentityOptions(IdentityOptions options, IdentityConfiguration config)
    {
        // Password settings
        options.Password.RequireDigit = config.RequiredDigit;
        options.Password.RequiredLength = config.RequiredLength;
        options.Password.RequireLowercase = config.RequireLowercase;
        options.Password.RequiredUniqueChars = config.RequiredUniqueChars;
        options.Password.RequireUppercase = config.RequireUppercase;
        options.Password.RequireNonAlphanumeric = config.RequireNonAlphanumeric;

        // Lockout settings
        options.Lockout.MaxFailedAccessAttempts = config.MaxFailedAttempts;
        // A value of 1 gives a lockout of 24 hours; 0.5 gives 12 hours.
        options.Lockout.DefaultLockoutTimeSpan = TimeSpan.FromDays(config.LockoutTimeSpanInDays);
        options.Lockout.AllowedForNewUsers = config.AllowedForNewUsers;

        // User settings
        options.SignIn.RequireConfirmedEmail = config.RequireConfirmedEmail;
        options.User.RequireUniqueEmail = true; // Enforce unique email addresses
    }
}
