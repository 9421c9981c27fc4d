/*
 * Checks repositories and the unit of work against PostgreSQL. Repositories from the container,
 * the factory and the unit of work all save through the scope's one context. Transactions roll
 * back and commit, and tracking decides whether edits to queried entities are written.
 * Soft-deleted rows stay hidden until query filters are switched off, and a context registered by
 * the host works as well.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Contexts;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Entities;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Interfaces;

namespace DataAccess.EntityFramework.Tests;

public class RepositoryTests
{
    /// <summary>
    /// Saves in a scope of its own, so the row is committed before the caller continues, and
    /// returns the generated id.
    /// </summary>
    private static async Task<int> AddTypeAsync(IServiceProvider provider, string code)
    {
        using var scope = provider.CreateScope();
        var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
        var type = new DomainType { Code = code, Name = code, CreatedBy = "test" };
        await unitOfWork.CreateRepository<DomainType, int>().AddAsync(type);
        await unitOfWork.SaveChangesAsync();
        return type.Id;
    }

    [Fact]
    public async Task Repositories_from_container_factory_and_unit_of_work_share_the_scope_context()
    {
        using var provider = TestDatabases.Fresh<DomainContext>(TestDatabases.PostgreSql("repositories"));
        int id;
        using (var scope = provider.CreateScope())
        {
            var type = new DomainType { Code = "COLOR", Name = "Colour", CreatedBy = "test" };
            type.AddDomainValue(new DomainValue { Code = "RED", Name = "Red", CreatedBy = "test" });
            await scope.ServiceProvider.GetRequiredService<IRepository<DomainType, int>>().AddAsync(type);
            // SaveChangesAsync counts written rows: the type plus its one value make 2.
            Assert.Equal(2, await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().SaveChangesAsync());
            id = type.Id;
        }

        using (var scope = provider.CreateScope())
        {
            var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
            var types = unitOfWork.CreateRepository<DomainType, int>();
            var type = await types.GetByIdAsync(id);
            Assert.Equal("Colour", type!.Name);
            // GetByIdAsync loads no navigations, so the values only appear with Include on the
            // next line.
            Assert.Empty(type.DomainValues);
            Assert.Equal("RED", types.Query().Include(t => t.DomainValues).Single(t => t.Id == id).DomainValues.Single().Code);

            type.Name = "Color";
            // The entity came from an untracked read, so Update attaches it and marks it modified.
            // The save then writes one row.
            types.Update(type);
            Assert.Equal(1, await unitOfWork.SaveChangesAsync());
        }

        using (var scope = provider.CreateScope())
        {
            // A factory-made repository also uses the scope's context, which is why the unit of
            // work's save removes the row.
            var types = scope.ServiceProvider.GetRequiredService<IRepositoryFactory>().CreateRepository<DomainType, int>();
            var type = await types.GetByIdAsync(id);
            Assert.Equal("Color", type!.Name);
            types.Delete(type);
            await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().SaveChangesAsync();
            Assert.Null(await types.GetByIdAsync(id));
            // No DomainValue of the deleted type is visible any more.
            Assert.False(scope.ServiceProvider.GetRequiredService<DomainContext>().DomainValues.Any());
        }
    }

    [Fact]
    public async Task Unit_of_work_commits_rolls_back_and_switches_tracking()
    {
        using var provider = TestDatabases.Fresh<DomainContext>(TestDatabases.PostgreSql("unit_of_work"));
        using (var scope = provider.CreateScope())
        {
            var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
            var types = unitOfWork.CreateRepository<DomainType, int>();
            await unitOfWork.BeginTransactionAsync();
            await types.AddAsync(new DomainType { Code = "ROLLED_BACK", Name = "Rolled back" });
            await unitOfWork.SaveChangesAsync();
            // The row was saved inside the transaction, so rolling back removes it again.
            await unitOfWork.RollbackTransactionAsync();

            await unitOfWork.BeginTransactionAsync();
            await types.AddAsync(new DomainType { Code = "COMMITTED", Name = "Committed" });
            await unitOfWork.SaveChangesAsync();
            await unitOfWork.CommitTransactionAsync();
        }

        using (var scope = provider.CreateScope())
        {
            var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
            var types = unitOfWork.CreateRepository<DomainType, int>();
            // Only the committed row survives.
            Assert.Equal(["COMMITTED"], types.Query().Select(t => t.Code));

            unitOfWork.EnableTracking();
            types.Query().Single().Name = "Tracked";
            // With tracking on, the queried entity's change is detected and written as one row.
            Assert.Equal(1, await unitOfWork.SaveChangesAsync());

            unitOfWork.DisableTracking();
            types.Query().Single().Name = "Untracked";
            // With tracking off, the change to the queried entity is unknown to the context, so
            // nothing is saved.
            Assert.Equal(0, await unitOfWork.SaveChangesAsync());
            // The stored name is still "Tracked".
            Assert.Equal("Tracked", types.Query().Single().Name);
        }
    }

    [Fact]
    public async Task Soft_deleted_rows_are_hidden_until_global_query_filters_are_disabled()
    {
        using var provider = TestDatabases.Fresh<DomainContext>(TestDatabases.PostgreSql("soft_delete"));
        var restored = await AddTypeAsync(provider, "RESTORED");
        var deleted = await AddTypeAsync(provider, "DELETED");
        using (var scope = provider.CreateScope())
        {
            var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
            var types = unitOfWork.CreateRepository<DomainType, int>();
            // ToList loads every row before any of them is changed.
            foreach (var type in types.Query().ToList())
            {
                type.SoftDelete("test");
                // Reads are untracked here, so Update is needed for the soft delete to be saved.
                types.Update(type);
            }
            await unitOfWork.SaveChangesAsync();
            // Once the rows are soft deleted, the filter hides them even from a lookup by id.
            Assert.Null(await types.GetByIdAsync(restored));
            Assert.Empty(types.Query());
        }

        using (var scope = provider.CreateScope())
        {
            var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
            var types = unitOfWork.CreateRepository<DomainType, int>();
            unitOfWork.DisableGlobalQueryFilters();
            // With filters off, Query also returns both soft-deleted rows.
            Assert.Equal(2, types.Query().Count());
            var type = await types.GetByIdAsync(restored);
            type!.Restore("test");
            types.Update(type);
            await unitOfWork.SaveChangesAsync();

            unitOfWork.EnableGlobalQueryFilters();
            // After the filters are switched back on, only the restored row shows.
            Assert.Equal([restored], types.Query().Select(t => t.Id));
            Assert.Null(await types.GetByIdAsync(deleted));
        }
    }

    [Fact]
    public async Task Repositories_work_over_a_context_the_host_registered()
    {
        var connectionString = TestDatabases.PostgreSql("host_context").ConnectionString;
        // The host registers its own context and maps BaseDbContext to it. The parameterless
        // AddDataAccessServices then works over that mapping.
        using var provider = TestDatabases.Fresh<DomainContext>(services => services
            .AddDbContext<DomainContext>(options => options.UseNpgsql(connectionString))
            .AddScoped<BaseDbContext>(p => p.GetRequiredService<DomainContext>())
            .AddDataAccessServices());
        var id = await AddTypeAsync(provider, "HOSTED");

        using var scope = provider.CreateScope();
        Assert.Equal("HOSTED", (await scope.ServiceProvider.GetRequiredService<IRepository<DomainType, int>>().GetByIdAsync(id))!.Code);
    }
}
