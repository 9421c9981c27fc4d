using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Abstractions;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Interfaces;

/// <summary>
/// Reads and writes one entity type; changes are stored by the unit of work's SaveChangesAsync.
/// </summary>
public interface IRepository<T, TKey> where T : BaseEntity<TKey>
{
    IQueryable<T> Query();

    Task<T?> GetByIdAsync(TKey id, CancellationToken cancellationToken = default);

    Task AddAsync(T entity, CancellationToken cancellationToken = default);

    void Update(T entity);

    void Delete(T entity);
}
