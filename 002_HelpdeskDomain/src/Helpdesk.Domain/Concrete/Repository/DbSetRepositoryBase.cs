using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Helpdesk.Domain.Abstract;

namespace Helpdesk.Domain.Concrete.Repository
{
  /// <summary>
  /// Implements the IRepository interface over the DbSet of a database-specific repository.
  /// </summary>
  /// <typeparam name="TD">The entity type of the repository.</typeparam>
  public abstract class DbSetRepositoryBase<TD> where TD : class, IEntity
  {
    protected abstract DbSet<TD> EntitySet { get; }

    public IQueryable<TD> FindAll()
    {
      return EntitySet;
    }

    public IQueryable<TD> Find(Expression<Func<TD, bool>> predicate)
    {
      return EntitySet.Where(predicate);
    }

    public TD FindById(int id)
    {
      return EntitySet.Find(id);
    }

    public void Add(TD newEntity)
    {
      EntitySet.Add(newEntity);
    }

    public void Delete(TD entity)
    {
      EntitySet.Remove(entity);
    }
  }

  public partial class SqlRepositoryBase<TD> : DbSetRepositoryBase<TD>
  {
    protected override DbSet<TD> EntitySet { get { return _dbSet; } }
  }

  public partial class MySqlRepositoryBase<TD> : DbSetRepositoryBase<TD>
  {
    protected override DbSet<TD> EntitySet { get { return _dbSet; } }
  }

  public partial class OracleRepositoryBase<TD> : DbSetRepositoryBase<TD>
  {
    protected override DbSet<TD> EntitySet { get { return _dbSet; } }
  }
}
