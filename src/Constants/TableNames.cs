/*
 * Table name constants for the entity configurations. Values are plural with no Identity prefix,
 * so IdentityUserLogin maps to UserLogins, and each ToTable call pairs one with a SchemaNames
 * schema.
 */
namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Constants;

public static class TableNames
{
    public const string DomainType = "DomainTypes";
    public const string DomainValue = "DomainValues";
    public const string User = "Users";
    public const string IdentityRole = "Roles";
    public const string IdentityUserRole = "UserRoles";
    public const string IdentityRoleClaim = "RoleClaims";
    public const string IdentityUserClaim = "UserClaims";
    public const string IdentityUserLogin = "UserLogins";
    public const string IdentityUserToken = "UserTokens";
}
