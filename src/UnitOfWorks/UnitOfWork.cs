/*
 * Groups the work on one BaseDbContext into a single unit: it hands out repositories built over
 * that context, saves all tracked changes in one call, and can wrap that work in a database
 * transaction. Call BeginTransactionAsync, then SaveChangesAsync, then commit or roll back; commit
 * and rollback do nothing when no transaction is open. The tracking and query-filter switches
 * change the shared context, so they affect every repository created from this instance.
 */
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Abstractions;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Contexts;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Factories;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.UnitOfWorks;

/// <summary>
/// Unit of Work implementation for coordinating database operations and transactions
/// </summary>
public class UnitOfWork : IUnitOfWork
{
    private readonly BaseDbContext _context;
    private readonly IRepositoryFactory _repositoryFactory;
    /// <summary>
    /// Holds the open transaction; it is null before BeginTransactionAsync and after a commit or
    /// rollback.
    /// </summary>
    private IDbContextTransaction? _transaction;
    private bool _disposed;

    public UnitOfWork(BaseDbContext context)
    {
        _context = context;
        // Builds its own factory over the same context instead of asking the container, so every
        // repository it returns shares this context's change tracker and transaction.
        _repositoryFactory = new RepositoryFactory(_context);
    }

    public IRepository<T, TKey> CreateRepository<T, TKey>() where T : BaseEntity<TKey>
    {
        return _repositoryFactory.CreateRepository<T, TKey>();
    }

    public async Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
    {
        // Inside an open transaction the changes are sent to the database but stay pending until
        // the commit.
        return await _context.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
    }

    public async Task BeginTransactionAsync(CancellationToken cancellationToken = default)
    {
        _transaction = await _context.Database.BeginTransactionAsync(cancellationToken).ConfigureAwait(false);
    }

    public async Task CommitTransactionAsync(CancellationToken cancellationToken = default)
    {
        if (_transaction != null)
        {
            await _transaction.CommitAsync(cancellationToken).ConfigureAwait(false);
            await _transaction.DisposeAsync().ConfigureAwait(false);
            // Clearing the field lets a new transaction begin and stops Dispose from disposing it
            // again.
            _transaction = null;
        }
    }

    public async Task RollbackTransactionAsync(CancellationToken cancellationToken = default)
    {
        if (_transaction != null)
        {
            await _transaction.RollbackAsync(cancellationToken).ConfigureAwait(false);
            await _transaction.DisposeAsync().ConfigureAwait(false);
            _transaction = null;
        }
    }

    public void EnableTracking()
    {
        // Affects only queries run after this call; entities that are already tracked stay
        // tracked.
        _context.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.TrackAll;
    }

    public void DisableTracking()
    {
        _context.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;
    }

    public void EnableGlobalQueryFilters()
    {
        _context.EnableGlobalQueryFilters();
    }

    public void DisableGlobalQueryFilters()
    {
        _context.DisableGlobalQueryFilters();
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                // Disposing a transaction that was never committed ends it without committing its
                // changes.
                _transaction?.Dispose();
                // Disposes the context passed into the constructor, so it cannot be used after
                // this unit of work is disposed.
                _context.Dispose();
            }

            _disposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        // The class has no finalizer, so this call only keeps to the standard dispose pattern for
        // subclasses.
        GC.SuppressFinalize(this);
    }
}
