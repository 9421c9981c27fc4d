/*
 * Implements the repository over the DbSet of T in the scope's BaseDbContext. Query honours the
 * context's GlobalQueryFiltersEnabled flag, and GetByIdAsync is built on Query, so a soft-deleted
 * row is found by id only while filters are off. AddAsync, Update and Delete only change the
 * change tracker; nothing reaches the database until the unit of work saves.
 */
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Abstractions;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Contexts;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Repositories;

/// <summary>
/// Repository over the scope's context; queries follow the context's tracking and query-filter
/// settings.
/// </summary>
public class Repository<T, TKey> : IRepository<T, TKey> where T : BaseEntity<TKey>
{
    private readonly BaseDbContext _context;

    public Repository(BaseDbContext context)
    {
        _context = context;
    }

    public IQueryable<T> Query()
    {
        return _context.GlobalQueryFiltersEnabled ? _context.Set<T>() : _context.Set<T>().IgnoreQueryFilters();
    }

    public Task<T?> GetByIdAsync(TKey id, CancellationToken cancellationToken = default)
    {
        // Returns null when no row has this id, or when an active query filter hides the row.
        return Query().FirstOrDefaultAsync(e => e.Id!.Equals(id), cancellationToken);
    }

    public async Task AddAsync(T entity, CancellationToken cancellationToken = default)
    {
        await _context.Set<T>().AddAsync(entity, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Attaches an untracked entity and marks it modified.
    /// </summary>
    public void Update(T entity)
    {
        _context.Set<T>().Update(entity);
    }

    public void Delete(T entity)
    {
        _context.Set<T>().Remove(entity);
    }
}
