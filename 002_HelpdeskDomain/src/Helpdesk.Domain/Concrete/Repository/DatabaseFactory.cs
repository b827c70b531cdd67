using Helpdesk.Domain.Abstract;
using Helpdesk.Domain.Entities;

namespace Helpdesk.Domain.Concrete.Repository
{
    public class DatabaseFactory : Disposable, IDatabaseFactory
    {
        private MinoZoDB dataContext;

        public MinoZoDB Get()
        {
            return dataContext ?? (dataContext = HelpdeskDBContext.Context);
        }

        protected override void DisposeCore()
        {
            if (dataContext != null)
                dataContext.Dispose();
        }
    }
}
