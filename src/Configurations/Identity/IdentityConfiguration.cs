namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Configurations.Identity;

/// <summary>
/// Identity Configuration: password, lockout, sign-in and hashing settings. The defaults are
/// Identity's own.
/// </summary>
public class IdentityConfiguration
{
    public bool RequiredDigit { get; set; } = true;

    public int RequiredLength { get; set; } = 6;

    public bool RequireLowercase { get; set; } = true;

    public int RequiredUniqueChars { get; set; } = 1;

    public bool RequireUppercase { get; set; } = true;

    public bool RequireNonAlphanumeric { get; set; } = true;

    public int MaxFailedAttempts { get; set; } = 5;

    /// <summary>
    /// Lockout duration in days; the default is five minutes.
    /// </summary>
    public double LockoutTimeSpanInDays { get; set; } = 5.0 / (24 * 60);

    public bool AllowedForNewUsers { get; set; } = true;

    public bool RequireConfirmedEmail { get; set; } = false;

    public int IterationCount { get; set; } = 100_000;
}
