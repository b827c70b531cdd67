using System.Collections.Generic;
using System.Linq;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.WebUI.Models.SearchGrid;
using Xunit;

namespace Helpdesk.WebUI.Tests
{
    // The admin, user and ticket grids post jqGrid's sidx, sord, _search and filters to GetData,
    // which narrows and sorts its entity set through LinqExtensions.SetWhereAndOrder.
    public class GridSearchTests
    {
        private static IQueryable<Project> Projects()
        {
            var acme = new Client { ID = 1, clientName = "Acme" };
            var zenith = new Client { ID = 2, clientName = "Zenith" };
            var bolt = new Client { ID = 3, clientName = "Bolt" };
            return new List<Project>
            {
                new Project { ID = 1, projectName = "Payroll", clientID = 2, client = zenith },
                new Project { ID = 2, projectName = "Website", clientID = 1, client = acme },
                new Project { ID = 3, projectName = "Payments", clientID = 3, client = bolt },
                new Project { ID = 4, projectName = "Intranet", clientID = 1, client = acme }
            }.AsQueryable();
        }

        private static string Filter(string groupOp, params string[] rules)
        {
            return "{\"groupOp\":\"" + groupOp + "\",\"rules\":[" + string.Join(",", rules) + "]}";
        }

        private static string Rule(string field, string op, string data)
        {
            return "{\"field\":\"" + field + "\",\"op\":\"" + op + "\",\"data\":\"" + data + "\"}";
        }

        private static int[] Ids(IQueryable<Project> result)
        {
            return result.Select(p => p.ID).ToArray();
        }

        [Theory]
        [InlineData("eq", "2", new[] { 2 })]
        [InlineData("ne", "2", new[] { 1, 3, 4 })]
        [InlineData("lt", "2", new[] { 1 })]
        [InlineData("le", "2", new[] { 1, 2 })]
        [InlineData("gt", "2", new[] { 3, 4 })]
        [InlineData("ge", "2", new[] { 2, 3, 4 })]
        public void EachComparisonOperatorFiltersOnTheColumn(string op, string data, int[] expected)
        {
            var result = Projects().SetWhereAndOrder(Filter("AND", Rule("ID", op, data)), true, "ID", "asc");

            Assert.Equal(expected, Ids(result));
        }

        [Fact]
        public void ComparisonOnANullableNumberColumn()
        {
            var groups = new List<PersonnelGroup>
            {
                new PersonnelGroup { ID = 1, costPerDay = 100m },
                new PersonnelGroup { ID = 2, costPerDay = 250m },
                new PersonnelGroup { ID = 3 }
            }.AsQueryable();

            var result = groups.SetWhereAndOrder(Filter("AND", Rule("costPerDay", "ge", "200")), true, "ID", "asc");

            Assert.Equal(new[] { 2 }, result.Select(g => g.ID).ToArray());
        }

        [Fact]
        public void ContainsMatchesPartOfTheText()
        {
            var result = Projects().SetWhereAndOrder(Filter("AND", Rule("projectName", "cn", "Pay")), true, "ID", "asc");

            Assert.Equal(new[] { 1, 3 }, Ids(result));
        }

        [Fact]
        public void RelatedEntityColumnIsSearchedByTheTextTheGridShows()
        {
            var result = Projects().SetWhereAndOrder(Filter("AND", Rule("client", "eq", "Acme")), true, "ID", "asc");

            Assert.Equal(new[] { 2, 4 }, Ids(result));
        }

        [Fact]
        public void AndGroupKeepsRowsMatchingEveryRule()
        {
            string filters = Filter("AND", Rule("projectName", "cn", "Pay"), Rule("ID", "gt", "1"));

            Assert.Equal(new[] { 3 }, Ids(Projects().SetWhereAndOrder(filters, true, "ID", "asc")));
        }

        [Fact]
        public void OrGroupKeepsRowsMatchingAnyRuleOnce()
        {
            string filters = Filter("OR", Rule("projectName", "cn", "Pay"), Rule("ID", "le", "3"));

            Assert.Equal(new[] { 1, 2, 3 }, Ids(Projects().SetWhereAndOrder(filters, true, "ID", "asc")));
        }

        [Fact]
        public void FiltersAreIgnoredWhenTheGridIsNotSearching()
        {
            var result = Projects().SetWhereAndOrder(Filter("AND", Rule("ID", "eq", "2")), false, "ID", "asc");

            Assert.Equal(new[] { 1, 2, 3, 4 }, Ids(result));
        }

        [Theory]
        [InlineData("asc", new[] { 4, 3, 1, 2 })]
        [InlineData("desc", new[] { 2, 1, 3, 4 })]
        public void SortsByAColumnInEitherDirection(string sord, int[] expected)
        {
            Assert.Equal(expected, Ids(Projects().SetWhereAndOrder(null, false, "projectName", sord)));
        }

        [Theory]
        [InlineData("asc", new[] { "Acme", "Acme", "Bolt", "Zenith" })]
        [InlineData("desc", new[] { "Zenith", "Bolt", "Acme", "Acme" })]
        public void RelatedEntityKeySortsByItsText(string sord, string[] expected)
        {
            var result = Projects().SetWhereAndOrder(null, false, "client", sord);

            Assert.Equal(expected, result.Select(p => p.client.clientName).ToArray());
        }
    }
}
