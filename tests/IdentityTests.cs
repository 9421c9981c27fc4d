/*
 * Registers Identity over FullContext with custom settings and checks that users and roles work
 * over it. The test covers the password length rule, hashing with the configured iteration count,
 * lockout after the configured number of failures, and a claim replacement that a fresh scope
 * reads back.
 */
using System.Buffers.Binary;
using System.Security.Claims;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.Identity;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Contexts;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Entities;

namespace DataAccess.EntityFramework.Tests;

public class IdentityTests
{
    [Fact]
    public async Task User_and_role_managers_work_over_the_registered_context()
    {
        var identity = new IdentityConfiguration { RequiredLength = 10, MaxFailedAttempts = 2, IterationCount = 1234 };
        using var provider = TestDatabases.Fresh<FullContext>(services => services
            .AddDataAccessWithIdentityServices<IdentityUserApp, IdentityRole, FullContext>(TestDatabases.PostgreSql("identity"), identity));
        using var scope = provider.CreateScope();
        var users = scope.ServiceProvider.GetRequiredService<UserManager<IdentityUserApp>>();
        var roles = scope.ServiceProvider.GetRequiredService<RoleManager<IdentityRole>>();

        var weak = await users.CreateAsync(new IdentityUserApp { UserName = "weak", Email = "weak@example.com" }, "Sh0rt!");
        // "Sh0rt!" has a digit, an upper-case letter, a lower-case letter and a symbol, but only 6
        // of the required 10 characters. So the length rule is the only failure.
        Assert.Equal(["PasswordTooShort"], weak.Errors.Select(e => e.Code));

        var user = new IdentityUserApp { UserName = "ana", Email = "ana@example.com", FullName = "Ana", DocumentType = "ID", DocumentNumber = "1" };
        Assert.True((await users.CreateAsync(user, "Str0ng!Password")).Succeeded);
        Assert.True((await roles.CreateAsync(new IdentityRole("Admin"))).Succeeded);
        Assert.True((await users.AddToRoleAsync(user, "Admin")).Succeeded);
        Assert.True(await users.IsInRoleAsync(user, "Admin"));
        Assert.True(await users.CheckPasswordAsync(user, "Str0ng!Password"));
        Assert.False(await users.CheckPasswordAsync(user, "Wr0ng!Password"));
        // In Identity's version 3 hash, bytes 5 to 8 hold the iteration count as a big-endian
        // integer. This shows IterationCount reaches the hasher.
        Assert.Equal(1234, BinaryPrimitives.ReadInt32BigEndian(Convert.FromBase64String(user.PasswordHash!).AsSpan(5, 4)));

        await users.AccessFailedAsync(user);
        // MaxFailedAttempts is 2, so one failure does not lock the account.
        Assert.False(await users.IsLockedOutAsync(user));
        await users.AccessFailedAsync(user);
        Assert.True(await users.IsLockedOutAsync(user));

        // A replaced claim is a row that the store loads and changes.
        await users.AddClaimAsync(user, new Claim("level", "1"));
        await users.ReplaceClaimAsync(user, new Claim("level", "1"), new Claim("level", "2"));
        // A new scope has its own context, so the claim must come from the database, not from this
        // tracker.
        using (var reader = provider.CreateScope())
        {
            var readUsers = reader.ServiceProvider.GetRequiredService<UserManager<IdentityUserApp>>();
            var readUser = (await readUsers.FindByNameAsync("ana"))!;
            Assert.Equal(["2"], (await readUsers.GetClaimsAsync(readUser)).Select(c => c.Value));
        }

        var context = scope.ServiceProvider.GetRequiredService<BaseDbContext>();
        Assert.Same(scope.ServiceProvider.GetRequiredService<FullContext>(), context);
        // The rejected user was never stored, so only one row exists.
        Assert.Equal(["ana"], context.Set<IdentityUserApp>().Select(u => u.UserName));
    }
}
