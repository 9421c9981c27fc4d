/*
 * Provides the contexts the tests use, one for each abstract context in the library, and the
 * settings for the local test servers. Fresh registers the library, then deletes and recreates one
 * context's database, so every test starts from empty tables. The returned provider belongs to the
 * caller, who must dispose it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
using Npgsql;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.DataBase;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Contexts;

namespace DataAccess.EntityFramework.Tests;

// The callers' contexts: one for each abstract context of the library.
public class DomainContext(DbContextOptions<DomainContext> options) : BaseDbContextWithDomainEntities(options);

public class IdentityContext(DbContextOptions<IdentityContext> options) : BaseDbContextWithIdentityEntities(options);

public class FullContext(DbContextOptions<FullContext> options) : BaseDbContextWithDomainAndIdentityEntities(options);

/// <summary>
/// This derives from BaseDbContextWithDomainAndIdentity, a second combined base. SchemaTests
/// expects the same tables from it as from FullContext.
/// </summary>
public class OtherFullContext(DbContextOptions<OtherFullContext> options) : BaseDbContextWithDomainAndIdentity(options);

/// <summary>
/// Connection settings for the local servers (DATAACCESS_TEST_POSTGRESQL, DATAACCESS_TEST_MYSQL
/// change them); each test works in a database of its own.
/// </summary>
internal static class TestDatabases
{
    /// <summary>
    /// The Database property is set after the variable's string is parsed, so "dataaccess_" plus
    /// the test's name replaces any database named in DATAACCESS_TEST_POSTGRESQL.
    /// </summary>
    public static DatabaseConfiguration PostgreSql(string database) => new()
    {
        Provider = DatabaseProvider.PostgreSql,
        ConnectionString = new NpgsqlConnectionStringBuilder(
            Environment.GetEnvironmentVariable("DATAACCESS_TEST_POSTGRESQL") ?? "Host=localhost;Username=postgres;Password=postgres")
        { Database = "dataaccess_" + database }.ConnectionString,
    };

    /// <summary>
    /// Built the same way as for PostgreSQL, but for the MySQL server named by
    /// DATAACCESS_TEST_MYSQL.
    /// </summary>
    public static DatabaseConfiguration MySql(string database) => new()
    {
        Provider = DatabaseProvider.MySql,
        ConnectionString = new MySqlConnectionStringBuilder(
            Environment.GetEnvironmentVariable("DATAACCESS_TEST_MYSQL") ?? "Server=localhost;User ID=dataaccess;Password=dataaccess")
        { Database = "dataaccess_" + database }.ConnectionString,
    };

    /// <summary>Registers the library for TContext and creates its tables in an empty database.</summary>
    public static ServiceProvider Fresh<TContext>(DatabaseConfiguration config) where TContext : BaseDbContext =>
        Fresh<TContext>(services => services.AddDataAccessServices<TContext>(config));

    /// <summary>
    /// Lets a test register services its own way. The tables are built from a scope that is
    /// disposed before the provider is returned.
    /// </summary>
    public static ServiceProvider Fresh<TContext>(Action<IServiceCollection> register) where TContext : BaseDbContext
    {
        var services = new ServiceCollection().AddLogging();
        register(services);
        var provider = services.BuildServiceProvider();
        using var scope = provider.CreateScope();
        var database = scope.ServiceProvider.GetRequiredService<TContext>().Database;
        // Deleting first drops rows left by an earlier run, because EnsureCreated does nothing to
        // a database that already exists.
        database.EnsureDeleted();
        database.EnsureCreated();
        return provider;
    }
}
