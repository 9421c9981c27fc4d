// A caller's part: its own context, the registration, and a little work through the library.
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.DataBase;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.Identity;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Contexts;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Entities;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Interfaces;

// If DATAACCESS_EXAMPLE_CONNECTION is unset, the example falls back to a local PostgreSQL
// database.
var connectionString = Environment.GetEnvironmentVariable("DATAACCESS_EXAMPLE_CONNECTION")
    ?? "Host=localhost;Username=postgres;Password=postgres;Database=dataaccess_example";

var services = new ServiceCollection().AddLogging();
// A plain IdentityConfiguration keeps the defaults: at least six characters, plus a digit, an
// upper-case letter, a lower-case letter and a symbol. The password "Example#2026" below meets all
// of them.
services.AddDataAccessWithIdentityServices<IdentityUserApp, IdentityRole, ExampleContext>(
    new DatabaseConfiguration { Provider = DatabaseProvider.PostgreSql, ConnectionString = connectionString },
    new IdentityConfiguration());

using var provider = services.BuildServiceProvider();
// The unit of work and the user manager below are resolved from this one scope, so they work over
// the same ExampleContext.
using var scope = provider.CreateScope();

// The example's own database starts empty on every run.
var database = scope.ServiceProvider.GetRequiredService<ExampleContext>().Database;
database.EnsureDeleted();
// EnsureCreated builds the tables from the model, without migrations.
database.EnsureCreated();

var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
var types = unitOfWork.CreateRepository<DomainType, int>();
var status = new DomainType { Code = "STATUS", Name = "Status", CreatedBy = "example" };
// AddDomainValue numbers values in insertion order, so ACTIVE gets DisplayOrder 1 and INACTIVE
// gets 2.
status.AddDomainValue(new DomainValue { Code = "ACTIVE", Name = "Active", CreatedBy = "example" });
status.AddDomainValue(new DomainValue { Code = "INACTIVE", Name = "Inactive", CreatedBy = "example" });
await types.AddAsync(status);
// AddAsync only tracks the type. This save writes the type and both of its values, and sets
// status.Id.
await unitOfWork.SaveChangesAsync();

// Without Include the DomainValues collection would come back empty.
var saved = await types.Query().Include(t => t.DomainValues).SingleAsync(t => t.Id == status.Id);
Console.WriteLine($"DomainType {saved.Code} ({saved.Name})");
foreach (var value in saved.DomainValues.OrderBy(v => v.DisplayOrder))
    Console.WriteLine($"  {value.DisplayOrder}. {value.Code} ({value.Name})");

var users = scope.ServiceProvider.GetRequiredService<UserManager<IdentityUserApp>>();
var user = new IdentityUserApp { UserName = "ana", Email = "ana@example.com", FullName = "Ana Example", DocumentType = "ID", DocumentNumber = "12345" };
// CreateAsync checks the password rules first and reports any failures in result.Errors rather
// than throwing.
var result = await users.CreateAsync(user, "Example#2026");
Console.WriteLine(result.Succeeded
    ? $"User {user.UserName} <{user.Email}> created with id {user.Id}"
    : "User not created: " + string.Join("; ", result.Errors.Select(e => e.Description)));

/// <summary>
/// The caller's concrete context. The options are typed to it so the container can build it.
/// </summary>
public class ExampleContext(DbContextOptions<ExampleContext> options) : BaseDbContextWithDomainAndIdentityEntities(options);
