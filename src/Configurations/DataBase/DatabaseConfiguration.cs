/*
 * Holds the provider, connection string and Entity Framework options for one database. Validate
 * throws InvalidOperationException on the first rule broken, checking the connection string before
 * the timeout.
 */
namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.DataBase;

/// <summary>
/// Database Configuration
/// </summary>
public class DatabaseConfiguration
{
    public DatabaseProvider Provider { get; set; }

    public string ConnectionString { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to 120; Validate rejects zero or any negative value.
    /// </summary>
    public int CommandTimeout { get; set; } = 120;

    public bool EnableSensitiveDataLogging { get; set; } = false;

    public bool EnableDetailedErrors { get; set; } = false;

    public bool EnableMigration { get; set; } = false;

    public void Validate()
    {
        // A string of only spaces counts as missing, the same as null or empty.
        if (string.IsNullOrWhiteSpace(ConnectionString))
            throw new InvalidOperationException("ConnectionString is required");
        if (CommandTimeout <= 0)
            throw new InvalidOperationException("CommandTimeout must be greater than 0");
    }
}
