using System.Data.Entity;
using System.Linq.Expressions;
using Helpdesk.Domain.Abstract;


namespace Helpdesk.Domain.Concrete.Repository
{
  /// <summary>
  /// Represents an abstract base class for EntityFramework implementations of the IRepository interface.
  /// </summary>
  /// <typeparam name="TD">The type of entity for which the repository should be subclassed.</typeparam>
  public partial class SqlRepositoryBase<TD> : IRepository<TD>
    where TD : class, IEntity
  {
    #region Fields

    protected DbSet<TD> _dbSet;

    #endregion

    #region Methods

    /// <summary>
    /// Initializes a new instance of the SqlRepositoryBase class.
    /// </summary>
    /// <param name="context">The context this repository should use.</param>
    public SqlRepositoryBase(DbContext context)
    {
      _dbSet = context.Set<TD>();
    }

    #endregion
  }
}
