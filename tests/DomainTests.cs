/*
 * Covers DomainType's rules in memory and then against PostgreSQL. Codes stay unique, display
 * orders are checked and assigned, and reordering skips deleted values. Removal, reordering and
 * the default flag then persist through the unit of work and read back through a repository.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Entities;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Interfaces;

namespace DataAccess.EntityFramework.Tests;

public class DomainTests
{
    [Fact]
    public void Domain_type_rules_for_codes_orders_and_reordering()
    {
        var type = new DomainType { Code = "SIZE", Name = "Size" };
        type.AddDomainValue(new DomainValue { Id = 1, Code = "S" });
        type.AddDomainValue(new DomainValue { Id = 2, Code = "M" });
        type.AddDomainValue(new DomainValue { Id = 3, Code = "L" });
        // RemoveDomainValue marks M as deleted but leaves it in the collection, as the final list
        // shows.
        type.RemoveDomainValue(2, "test");

        // A new value cannot reuse M's code, even though M is deleted.
        Assert.Throws<InvalidOperationException>(() => type.AddDomainValue(new DomainValue { Code = "M" }));
        // Order 3 is held by the live value L, so it is rejected.
        Assert.Throws<InvalidOperationException>(() => type.AssignSequentialOrder(new DomainValue { DisplayOrder = 3 }));
        // Order 2 belongs only to the deleted M and is accepted. This call only checks; it does
        // not add the value.
        type.AssignSequentialOrder(new DomainValue { DisplayOrder = 2 });
        type.AddDomainValue(new DomainValue { Id = 4, Code = "XL" });
        // XL gets 4, one past L's 3.
        Assert.Equal(4, type.DomainValues.Single(v => v.Code == "XL").DisplayOrder);

        type.ReorderDomainValues();
        // Reordering renumbers live values 1, 2, 3 in their current order. Deleted M keeps 2, so
        // it now shares that number with L.
        Assert.Equal(["S:1", "M:2:deleted", "L:2", "XL:3"],
            type.DomainValues.Select(v => $"{v.Code}:{v.DisplayOrder}" + (v.IsDeleted ? ":deleted" : "")));
    }

    [Fact]
    public async Task Lookup_values_are_saved_through_the_unit_of_work_and_read_back()
    {
        using var provider = TestDatabases.Fresh<FullContext>(TestDatabases.PostgreSql("lookup_values"));
        int id;
        using (var scope = provider.CreateScope())
        {
            var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
            var type = new DomainType { Code = "PRIORITY", Name = "Priority", CreatedBy = "test" };
            foreach (var code in new[] { "LOW", "MID", "HIGH" })
                type.AddDomainValue(new DomainValue { Code = code, Name = code, CreatedBy = "test" });
            await unitOfWork.CreateRepository<DomainType, int>().AddAsync(type);
            await unitOfWork.SaveChangesAsync();
            id = type.Id;
        }

        using (var scope = provider.CreateScope())
        {
            var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
            // Tracking must be on for the edits below to be saved; with tracking off they are
            // lost.
            unitOfWork.EnableTracking();
            var type = await unitOfWork.CreateRepository<DomainType, int>().Query().Include(t => t.DomainValues).SingleAsync(t => t.Id == id);
            type.RemoveDomainValue(type.DomainValues.Single(v => v.Code == "MID").Id, "test");
            type.ReorderDomainValues();
            type.DomainValues.Single(v => v.Code == "HIGH").SetAsDefault("test");
            await unitOfWork.SaveChangesAsync();
        }

        using (var scope = provider.CreateScope())
        {
            var values = scope.ServiceProvider.GetRequiredService<IUnitOfWork>().CreateRepository<DomainValue, int>();
            // MID is hidden by the soft-delete filter. HIGH moved from 3 to 2 by reordering and is
            // the default. AsEnumerable runs the string formatting in memory.
            Assert.Equal(["LOW:1:False", "HIGH:2:True"], values.Query().Where(v => v.DomainTypeId == id).OrderBy(v => v.DisplayOrder)
                .AsEnumerable().Select(v => $"{v.Code}:{v.DisplayOrder}:{v.IsDefault}"));
        }
    }
}
