/*
 * Checks registration and provider setup. Invalid settings must throw before anything is
 * registered. PostgreSQL options must reach the context. SQL Server must produce a schema script
 * without a server. Unsupported providers must fail when the context is resolved. A MariaDB round
 * trip must work, and a configure callback must shape the context that is handed out.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.DataBase;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Contexts;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Entities;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Interfaces;

namespace DataAccess.EntityFramework.Tests;

public class ConfigurationTests
{
    [Fact]
    public void Registration_rejects_a_blank_connection_string_and_a_timeout_below_one()
    {
        var services = new ServiceCollection();
        // A connection string made only of spaces counts as blank.
        Assert.Throws<InvalidOperationException>(() => services.AddDataAccessServices<DomainContext>(
            new DatabaseConfiguration { Provider = DatabaseProvider.PostgreSql, ConnectionString = "  " }));
        // A CommandTimeout of 0 is below the minimum of one.
        Assert.Throws<InvalidOperationException>(() => services.AddDataAccessServices<DomainContext>(
            new DatabaseConfiguration { Provider = DatabaseProvider.PostgreSql, ConnectionString = "Host=localhost", CommandTimeout = 0 }));
        // The collection is still empty, so validation happens before any service is added.
        Assert.Empty(services);
    }

    [Fact]
    public void PostgreSql_provider_applies_timeout_detailed_errors_and_sensitive_logging()
    {
        var config = TestDatabases.PostgreSql("provider");
        config.CommandTimeout = 42;
        config.EnableDetailedErrors = true;
        config.EnableSensitiveDataLogging = true;
        using var provider = new ServiceCollection().AddDataAccessServices<DomainContext>(config).BuildServiceProvider();
        using var scope = provider.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<DomainContext>();

        Assert.Equal("Npgsql.EntityFrameworkCore.PostgreSQL", context.Database.ProviderName);
        Assert.Equal(42, context.Database.GetCommandTimeout());
        // Detailed errors and sensitive data logging live on the core options extension of the
        // context's options, not on the Database facade.
        var core = context.GetService<IDbContextOptions>().FindExtension<CoreOptionsExtension>()!;
        Assert.True(core.DetailedErrorsEnabled);
        Assert.True(core.IsSensitiveDataLoggingEnabled);
        context.Database.EnsureDeleted();
        // Only after EnsureDeleted does EnsureCreated return true, because it reports whether it
        // created the database.
        Assert.True(context.Database.EnsureCreated());
    }

    [Fact]
    public void SqlServer_provider_generates_its_create_script_and_unsupported_providers_throw()
    {
        // The connection is never opened. GenerateCreateScript works from the model alone, so no
        // SQL Server is needed.
        var config = new DatabaseConfiguration { Provider = DatabaseProvider.SqlServer, ConnectionString = "Server=localhost;Database=none" };
        using (var provider = new ServiceCollection().AddDataAccessServices<FullContext>(config).BuildServiceProvider())
        using (var scope = provider.CreateScope())
        {
            var script = scope.ServiceProvider.GetRequiredService<FullContext>().Database.GenerateCreateScript();
            Assert.Contains("CREATE TABLE [Core].[DomainTypes]", script);
            // Code is limited to 50 characters, which SQL Server writes as nvarchar(50).
            Assert.Contains("[Code] nvarchar(50) NOT NULL", script);
            Assert.Contains("CREATE TABLE [Auth].[UserLogins]", script);
        }

        // The same config object is reused with a different Provider on each pass.
        foreach (var unsupported in new[] { DatabaseProvider.SQLite, DatabaseProvider.Oracle })
        {
            config.Provider = unsupported;
            using var provider = new ServiceCollection().AddDataAccessServices<DomainContext>(config).BuildServiceProvider();
            using var scope = provider.CreateScope();
            // Registration succeeds for these providers. The NotSupportedException only appears
            // when the context is built.
            Assert.Throws<NotSupportedException>(() => scope.ServiceProvider.GetRequiredService<DomainContext>());
        }
    }

    [Fact]
    public async Task MySql_provider_creates_the_tables_on_MariaDB_and_saves_lookup_values()
    {
        // Needs a reachable MySQL-compatible server, set by DATAACCESS_TEST_MYSQL.
        using var provider = TestDatabases.Fresh<FullContext>(TestDatabases.MySql("mysql"));
        int id;
        using (var scope = provider.CreateScope())
        {
            var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
            var type = new DomainType { Code = "STATUS", Name = "Status" };
            type.AddDomainValue(new DomainValue { Code = "ON", Name = "On" });
            type.AddDomainValue(new DomainValue { Code = "OFF", Name = "Off" });
            await unitOfWork.CreateRepository<DomainType, int>().AddAsync(type);
            await unitOfWork.SaveChangesAsync();
            // The id is kept so the next scope reads the row from the database instead of from
            // this tracker.
            id = type.Id;
        }

        using (var scope = provider.CreateScope())
        {
            var types = scope.ServiceProvider.GetRequiredService<IRepository<DomainType, int>>();
            var type = await types.Query().Include(t => t.DomainValues).SingleAsync(t => t.Id == id);
            // Sorting by DisplayOrder gives insertion order, ON before OFF.
            Assert.Equal(["ON", "OFF"], type.DomainValues.OrderBy(v => v.DisplayOrder).Select(v => v.Code));
        }
    }

    [Fact]
    public void Context_configuration_is_applied_to_the_context_handed_out()
    {
        var services = new ServiceCollection();
        // The callback receives the context the container creates.
        services.AddDataAccessServices<DomainContext>(TestDatabases.PostgreSql("configured"),
            context => context.Database.SetCommandTimeout(7));
        using var provider = services.BuildServiceProvider();
        using var scope = provider.CreateScope();

        Assert.NotNull(scope.ServiceProvider.GetRequiredService<IUnitOfWork>());
        var context = scope.ServiceProvider.GetRequiredService<BaseDbContext>();
        // Within a scope, BaseDbContext and DomainContext resolve to the same instance.
        Assert.Same(scope.ServiceProvider.GetRequiredService<DomainContext>(), context);
        Assert.Equal(7, context.Database.GetCommandTimeout());
    }
}
