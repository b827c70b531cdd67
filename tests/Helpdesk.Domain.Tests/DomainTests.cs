using System.Configuration;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using Helpdesk.Domain.Concrete.Repository;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using Xunit;

namespace Helpdesk.Domain.Tests
{
    public class DomainTests
    {
        [Fact]
        public void RepositoryFactoryWithoutDatabaseSettingKeepsEntitiesInMemory()
        {
            // Mono's System.Web takes over the configuration system when an HttpContext is made
            // outside a web host; the test keeps the application's own configuration.
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            var appConfig = configSystem.GetValue(null);
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            configSystem.SetValue(null, appConfig);
            var repository = new RepositoryFactory().GetRepository<Priority>();
            Assert.IsType<FakeRepository<Priority>>(repository);

            repository.Add(new Priority { ID = 1, codeDesc = "High" });
            repository.Add(new Priority { ID = 2, codeDesc = "Low" });

            Assert.Equal(2, repository.FindAll().Count());
            Assert.Equal("Low", repository.Find(p => p.codeDesc.StartsWith("L")).Single().codeDesc);
            Assert.Equal("High", repository.FindById(1).codeDesc);

            repository.Delete(repository.FindById(1));
            Assert.Equal(new[] { 2 }, repository.FindAll().Select(p => p.ID));
        }

        private class ModelOfMinoZoDB : MinoZoDB
        {
            public DbModel Build()
            {
                var builder = new DbModelBuilder();
                OnModelCreating(builder);
                foreach (var set in typeof(MinoZoDB).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
                    typeof(DbModelBuilder).GetMethod("Entity").MakeGenericMethod(set.PropertyType.GetGenericArguments()).Invoke(builder, null);
                return builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008"));
            }
        }

        [Fact]
        public void MinoZoDBModelBuildsWithEveryEntitySet()
        {
            var model = new ModelOfMinoZoDB().Build();
            var tables = model.StoreModel.Container.EntitySets.Select(s => s.Table).ToList();

            Assert.Contains("t_issues", tables);
            Assert.Contains("t_user", tables);
            Assert.Contains("webpages_UsersInRoles", tables);
            var userColumns = model.StoreModel.EntityTypes.Single(t => t.Name == "CalvivelUser").Properties.Select(p => p.Name).ToList();
            Assert.Contains("deptno", userColumns);
            Assert.DoesNotContain("Department_ID", userColumns);
        }
    }
}
