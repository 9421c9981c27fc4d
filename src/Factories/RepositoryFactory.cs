/*
 * Returns one repository per entity type, each built on the context passed to the constructor.
 * Repositories are cached, so repeated calls for the same entity type on one factory return the
 * same instance.
 */
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Abstractions;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Contexts;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Interfaces;
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Repositories;
using System.Collections.Concurrent;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Factories
{
    public class RepositoryFactory : IRepositoryFactory
    {
        private BaseDbContext _context;
        /// <summary>
        /// When two threads call GetOrAdd at once, the stored Lazy ensures that only one Repository
        /// is constructed.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Lazy<object>> _repositories;

        public RepositoryFactory(BaseDbContext context)
        {
            _context = context;
            _repositories = new ConcurrentDictionary<Type, Lazy<object>>();
        }

        public IRepository<T, TKey> CreateRepository<T, TKey>() where T : BaseEntity<TKey>
        {
            // The cache key is typeof(T) alone. A later call with the same T but a different TKey
            // gets the first repository, and the cast throws InvalidCastException.
            return (IRepository<T, TKey>)_repositories.GetOrAdd(typeof(T), _ =>
                new Lazy<object>(() => new Repository<T, TKey>(_context))).Value;
        }
    }
}
