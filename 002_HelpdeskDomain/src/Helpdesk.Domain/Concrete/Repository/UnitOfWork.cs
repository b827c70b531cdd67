using Helpdesk.Domain.Abstract;
using Helpdesk.Domain.Entities;

namespace Helpdesk.Domain.Concrete.Repository
{
  public class UnitOfWork : Disposable, IUnitOfWork
  {
    private readonly IDatabaseFactory databaseFactory;
    private MinoZoDB dataContext;

    public UnitOfWork(IDatabaseFactory databaseFactory)
    {
      this.databaseFactory = databaseFactory;
    }

    protected MinoZoDB DataContext
    {
      get { return dataContext ?? (dataContext = databaseFactory.Get()); }
    }

    public void Commit()
    {
      DataContext.Commit();
    }
    
  }
}
