/*
 * Schema names for entity configurations; the Identity user tables map to Auth.
 */
namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Constants;

public static class SchemaNames
{
    public const string Auth = "Auth";
    public const string Core = "Core";
}
