using System.Configuration;
using Helpdesk.Domain.Abstract;
using Helpdesk.Domain.Entities;

namespace Helpdesk.Domain.Concrete.Repository
{
  public class RepositoryFactory : IRepositoryFactory
  {
    #region IRepositoryFactory Members

    public IRepository<T> GetRepository<T>() where T : class, IEntity
    {
      var selectedDB = ConfigurationManager.AppSettings["database"];
      var context = new DatabaseFactory().Get();

      switch (selectedDB)
      {
        case "sqlserver":
          return new SqlRepositoryBase<T>(context);
        case "oracle":
          return new OracleRepositoryBase<T>(context);
        case "mysql":
          return new MySqlRepositoryBase<T>(context);
        default:
          return new FakeRepository<T>();
      }
    }

    #endregion

  }
}
