/*
 * Declares the unit of work for one context. Repositories it creates share that context, so one
 * SaveChangesAsync stores what any of them added, updated or deleted. The tracking and
 * query-filter switches change how those repositories read afterwards.
 */
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Abstractions;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Interfaces;

/// <summary>
/// Coordinates the repositories, saves and transactions of one context.
/// </summary>
public interface IUnitOfWork : IDisposable
{
    IRepository<T, TKey> CreateRepository<T, TKey>() where T : BaseEntity<TKey>;

    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);

    Task BeginTransactionAsync(CancellationToken cancellationToken = default);

    Task CommitTransactionAsync(CancellationToken cancellationToken = default);

    Task RollbackTransactionAsync(CancellationToken cancellationToken = default);

    void EnableTracking();

    void DisableTracking();

    void EnableGlobalQueryFilters();

    void DisableGlobalQueryFilters();
}
