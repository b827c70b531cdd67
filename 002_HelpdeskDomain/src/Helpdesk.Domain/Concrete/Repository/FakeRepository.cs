using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Helpdesk.Domain.Abstract;
using Helpdesk.Domain.Entities;

namespace Helpdesk.Domain.Concrete.Repository
{
  /// <summary>
  /// Represents a fake implementation of the IRespository interface.
  /// </summary>
  /// <typeparam name="TD">The entity type of the repository.</typeparam>
  public class FakeRepository<TD> : IRepository<TD> where TD : class, IEntity
  {
    #region Fields

    protected HashSet<TD> _set;

    protected IQueryable<TD> _queryableSet;

    #endregion


    #region Methods

    ///<summary>
    ///Initializes a new instance of the FakeRepository class. This instance is empty.
    ///</summary>
    public FakeRepository() : this(Enumerable.Empty<TD>())
    {
    }

    ///<summary>
    ///Initializes a new instance of the FakeRepository class.
    ///</summary>
    ///<param name="entities">A sequence of entities that will reside in the repository.</param>
    public FakeRepository(IEnumerable<TD> entities)
    {
      _set = new HashSet<TD>();
      foreach (var element in entities)
        _set.Add(element);
      _queryableSet = _set.AsQueryable<TD>();
    }

    #endregion

    #region IRepository<TD> Methods

    public IQueryable<TD> FindAll()
    {
      return _queryableSet;
    }

    public IQueryable<TD> Find(Expression<Func<TD, bool>> predicate)
    {
      return _queryableSet.Where(predicate);
    }


    public TD FindById(int id)
    {
      return _queryableSet.Single(o => o.ID == id);
    }

    public void Add(TD newEntity)
    {
      _set.Add(newEntity);
    }

    public void Delete(TD entity)
    {
      _set.Remove(entity);
    }


    #region IRepository<TD> Members

    IQueryable<TD> IRepository<TD>.FindAll()
    {
      return _set.AsQueryable<TD>();
    }

    IQueryable<TD> IRepository<TD>.Find(Expression<Func<TD, bool>> predicate)
    {
      return _set.AsQueryable<TD>().Where(predicate);
    }

    void IRepository<TD>.Add(TD newEntity)
    {
      _set.Add(newEntity);
    }

    #endregion

    #endregion
  }
}
