using System;
using System.Linq;
using System.Linq.Expressions;

namespace Helpdesk.Domain.Abstract
{
  /// <summary>
  /// Represents a repository of entities of one type.
  /// </summary>
  /// <typeparam name="TD">The entity type of the repository.</typeparam>
  public interface IRepository<TD> where TD : class, IEntity
  {
    IQueryable<TD> FindAll();

    IQueryable<TD> Find(Expression<Func<TD, bool>> predicate);

    TD FindById(int id);

    void Add(TD newEntity);

    void Delete(TD entity);
  }

  public interface IRepositoryFactory
  {
    IRepository<T> GetRepository<T>() where T : class, IEntity;
  }

  public interface IUnitOfWork
  {
    void Commit();
  }

  public interface IDatabaseFactory : IDisposable
  {
    Helpdesk.Domain.Entities.MinoZoDB Get();
  }
}
