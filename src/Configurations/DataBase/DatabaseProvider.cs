/*
 * Names five database engines as enum values, starting with SqlServer at zero.
 */
namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.DataBase;

public enum DatabaseProvider
{
    SqlServer,
    PostgreSql,
    MySql,
    Oracle,
    SQLite
}
