/*
 * Checks the schema that EnsureCreated builds in PostgreSQL by reading the catalog. The test looks
 * at tables in the Core and Auth schemas, string column lengths, unique indexes, primary key
 * columns, and the table sets of the identity and combined contexts.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Contexts;

namespace DataAccess.EntityFramework.Tests;

public class SchemaTests
{
    /// <summary>
    /// Names are schema-qualified and sorted the way Tables returns them.
    /// </summary>
    private static readonly string[] CoreTables = ["Core.DomainTypes", "Core.DomainValues"];
    private static readonly string[] AuthTables =
        ["Auth.RoleClaims", "Auth.Roles", "Auth.UserClaims", "Auth.UserLogins", "Auth.UserRoles", "Auth.UserTokens", "Auth.Users"];

    private static DatabaseFacade Create<TContext>(IServiceScope scope) where TContext : BaseDbContext =>
        scope.ServiceProvider.GetRequiredService<TContext>().Database;

    /// <summary>
    /// EF Core turns the interpolated values into SQL parameters. The alias "Value" is the column
    /// name SqlQuery&lt;string&gt; reads.
    /// </summary>
    private static List<string> Tables(DatabaseFacade database) => database.SqlQuery<string>(
        $"SELECT table_schema || '.' || table_name AS \"Value\" FROM information_schema.tables WHERE table_schema IN ({"Core"}, {"Auth"}) ORDER BY 1").ToList();

    private static List<string> Query(DatabaseFacade database, FormattableString sql) => database.SqlQuery<string>(sql).ToList();

    [Fact]
    public void Domain_context_creates_the_Core_tables_with_their_lengths_keys_and_indexes()
    {
        using var provider = TestDatabases.Fresh<DomainContext>(TestDatabases.PostgreSql("schema_core"));
        using var scope = provider.CreateScope();
        var database = Create<DomainContext>(scope);

        Assert.Equal(CoreTables, Tables(database));
        // Only columns with a length limit are listed, as name:length, for example Code:50.
        Assert.Equal(["Code:50", "CreatedBy:200", "DeletedBy:200", "Description:500", "Name:100", "UpdatedBy:200"], Query(database,
            $"SELECT column_name || ':' || character_maximum_length AS \"Value\" FROM information_schema.columns WHERE table_name = {"DomainTypes"} AND character_maximum_length IS NOT NULL ORDER BY 1"));
        // "U" marks a unique index; the primary keys are included and are unique too.
        Assert.Equal(["IX_DomainTypes_Code:U", "IX_DomainTypes_IsDeleted:", "IX_DomainValues_DomainTypeId:", "IX_DomainValues_DomainTypeId_Code:U", "IX_DomainValues_IsDeleted:", "PK_DomainTypes:U", "PK_DomainValues:U"], Query(database,
            $"SELECT c.relname || ':' || CASE WHEN i.indisunique THEN 'U' ELSE '' END AS \"Value\" FROM pg_index i JOIN pg_class c ON c.oid = i.indexrelid JOIN pg_namespace n ON n.oid = c.relnamespace WHERE n.nspname = {"Core"} ORDER BY 1"));
    }

    [Fact]
    public void Identity_contexts_create_the_Auth_tables_with_Identity_keys()
    {
        using (var provider = TestDatabases.Fresh<IdentityContext>(TestDatabases.PostgreSql("schema_auth")))
        using (var scope = provider.CreateScope())
        {
            var database = Create<IdentityContext>(scope);
            Assert.Equal(AuthTables, Tables(database));
            // Key columns are joined in key order, so UserTokens reads UserId, LoginProvider,
            // Name.
            Assert.Equal(["UserLogins:LoginProvider,ProviderKey", "UserRoles:UserId,RoleId", "UserTokens:UserId,LoginProvider,Name", "Users:Id"], Query(database,
                $"SELECT k.table_name || ':' || string_agg(k.column_name, ',' ORDER BY k.ordinal_position) AS \"Value\" FROM information_schema.key_column_usage k JOIN information_schema.table_constraints t ON t.constraint_name = k.constraint_name AND t.table_schema = k.table_schema WHERE t.constraint_type = {"PRIMARY KEY"} AND k.table_name IN ({"Users"}, {"UserLogins"}, {"UserRoles"}, {"UserTokens"}) GROUP BY k.table_name ORDER BY 1"));
            Assert.Equal(["FullName:120", "Phone:20"], Query(database,
                $"SELECT column_name || ':' || character_maximum_length AS \"Value\" FROM information_schema.columns WHERE table_name = {"Users"} AND column_name IN ({"FullName"}, {"Phone"}) ORDER BY 1"));
        }

        using (var provider = TestDatabases.Fresh<FullContext>(TestDatabases.PostgreSql("schema_full")))
        using (var scope = provider.CreateScope())
            Assert.Equal(AuthTables.Concat(CoreTables), Tables(Create<FullContext>(scope)));

        using (var provider = TestDatabases.Fresh<OtherFullContext>(TestDatabases.PostgreSql("schema_other_full")))
        using (var scope = provider.CreateScope())
            Assert.Equal(AuthTables.Concat(CoreTables), Tables(Create<OtherFullContext>(scope)));
    }
}
