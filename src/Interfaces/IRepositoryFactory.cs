/*
 * Creates a repository for any BaseEntity subtype, with TKey matching that entity's key type.
 */
using QUAMENIX.Infrastructure.DataAccess.EntityFramework.Abstractions;

namespace QUAMENIX.Infrastructure.DataAccess.EntityFramework.Interfaces;

public interface IRepositoryFactory
{
    IRepository<T, TKey> CreateRepository<T, TKey>() where T : BaseEntity<TKey>;
}
