/*
 * Builds LINQ queries at run time from string property paths, sort directions and filter rules.
 * OrderBy and Where walk a dot-separated path into a member-access expression and wrap it in a
 * lambda. They then append the matching Queryable call through the query's own provider, so the
 * query stays deferred and translatable. SetWhereAndOrder ties the pieces together: when
 * searching, it parses the filter string into rules, then filters either by chaining one Where per
 * rule (AND) or by running each rule separately and merging the results. Last, it sorts, mapping
 * known related-entity columns to a display property before handing a sort string to
 * OrderByHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.WebUI.Helpers;

namespace Helpdesk.WebUI.Models.SearchGrid
{
    public static class LinqExtensions
    {
        /// <summary>
        /// Builds a call to OrderBy or OrderByDescending from a property path; for example,
        /// sortColumn "client.clientName" with direction "DESC" yields p =&gt; p.client.clientName
        /// passed to OrderByDescending.
        /// </summary>
        public static IQueryable<T> OrderBy<T>(this IQueryable<T> query, string sortColumn, string direction)
        {
            // Any direction other than "asc", compared case-insensitively, selects the descending
            // method.
            string methodName = string.Format("OrderBy{0}",
                direction.ToLower() == "asc" ? "" : "Descending");

            ParameterExpression parameter = Expression.Parameter(query.ElementType, "p");

            MemberExpression memberAccess = null;
            // Each segment becomes a property access on the previous result, starting from the
            // parameter; a name that does not exist on the current type makes Expression.Property
            // throw.
            foreach (var property in sortColumn.Split('.'))
                memberAccess = Expression.Property
                   (memberAccess ?? (parameter as Expression), property);

            LambdaExpression orderByLambda = Expression.Lambda(memberAccess, parameter);

            // Both type arguments are needed because OrderBy is generic in the element and key
            // types; Quote keeps the lambda as an expression tree that the provider can translate.
            MethodCallExpression result = Expression.Call(
                  typeof(Queryable),
                  methodName,
                  new[] { query.ElementType, memberAccess.Type },
                  query.Expression,
                  Expression.Quote(orderByLambda));

            // Nothing runs here; the provider only wraps the extended expression in a new query.
            return query.Provider.CreateQuery<T>(result);
        }

        /// <summary>
        /// Builds a single comparison filter of the form p =&gt; p.path op constant; a null or
        /// empty column returns the query unchanged.
        /// </summary>
        public static IQueryable<T> Where<T>(this IQueryable<T> query, string column, object value, WhereOperation operation)
        {
            if (string.IsNullOrEmpty(column))
            {
                return query;
            }

            ParameterExpression parameter = Expression.Parameter(query.ElementType, "p");

            MemberExpression memberAccess = null;
            foreach (var property in column.Split('.'))
                memberAccess = Expression.Property
                   (memberAccess ?? (parameter as Expression), property);

            // The constant's type must match the member's type exactly, because Expression.Equal
            // and the other comparisons reject mismatched operand types.
            ConstantExpression constant;
            //check if the member type is a nullable DateTime?
            if (memberAccess.Type.FullName.Contains("DateTime") && memberAccess.Type.FullName.Contains("Nullable"))
            {
                DateTime d;
                Boolean isAValidDate = DateTime.TryParse(value.ToString(), out d);
                d = d.Date; //make sure its at the same time of day
                DateTime? nDate = null;
                if (isAValidDate)
                {
                    nDate = d;
                }
                constant = Expression.Constant(nDate, typeof(DateTime?));
            }
            else if (memberAccess.Member.Name.Contains("slaPeriodType")) //special check for the SLA period enum
            {
                Int32 sla = 0;
                SlaPeriodType period;
                Enum.TryParse(value.ToString(), true, out period);
                sla = (Int32)period;
                constant = Expression.Constant(sla, typeof(Int32));
            }
            else
            {
                // Otherwise the value is converted to the non-nullable underlying type but typed
                // as the member's type; for example, "5" against an int? member becomes 5 typed as
                // int?.
                constant = Expression.Constant(Convert.ChangeType(value, Nullable.GetUnderlyingType(memberAccess.Type) ?? memberAccess.Type), memberAccess.Type);
            }

            Expression myConstraint = null;
            LambdaExpression lambda = null;
            switch (operation)
            {
                case WhereOperation.Equal:
                    myConstraint = Expression.Equal(memberAccess, constant);
                    lambda = Expression.Lambda(myConstraint, parameter);
                    break;
                case WhereOperation.NotEqual:
                    myConstraint = Expression.NotEqual(memberAccess, constant);
                    lambda = Expression.Lambda(myConstraint, parameter);
                    break;
                case WhereOperation.Contains:
                    // Contains calls string.Contains on the member with the raw value, so it needs
                    // a string member, and the constant built above is not used in this case.
                    myConstraint = Expression.Call(memberAccess, typeof(string).GetMethod("Contains", new[] { typeof(string) }), Expression.Constant(value));
                    lambda = Expression.Lambda(myConstraint, parameter);

                    break;
                case WhereOperation.LessThan:
                    myConstraint = Expression.LessThan(memberAccess, constant);
                    lambda = Expression.Lambda(myConstraint, parameter);
                    break;
                case WhereOperation.LessThanOrEqual:
                    myConstraint = Expression.LessThanOrEqual(memberAccess, constant);
                    lambda = Expression.Lambda(myConstraint, parameter);
                    break;
                case WhereOperation.GreaterThan:
                    myConstraint = Expression.GreaterThan(memberAccess, constant);
                    lambda = Expression.Lambda(myConstraint, parameter);
                    break;
                case WhereOperation.GreaterThanOrEqual:
                    myConstraint = Expression.GreaterThanOrEqual(memberAccess, constant);
                    lambda = Expression.Lambda(myConstraint, parameter);
                    break;
            }

            // Where has one type argument, the element type, and is appended to the existing
            // expression just as in OrderBy.
            MethodCallExpression result = Expression.Call(
                  typeof(Queryable),
                  "Where",
                  new[] { query.ElementType },
                  query.Expression,
                  lambda);

            return query.Provider.CreateQuery<T>(result);
        }

        /// <summary>
        /// Applies filters only when _search is true, then sorts by sidx in direction sord when
        /// sidx is present.
        /// </summary>
        public static IQueryable<T> SetWhereAndOrder<T>(this IQueryable<T> query, string filters, Boolean _search, string sidx, string sord)
        {

            if (_search)
            {
                // Each rule's field goes through WebUtils.GetSearchField, and its op string
                // becomes a WhereOperation through StringEnum.
                Filters f = Filters.Create(filters);
                // With AND, each chained Where narrows the results left by the previous one.
                if (f.groupOp == "AND")
                {
                    foreach (Rule r in f.rules)
                    {
                        query = query.Where(WebUtils.GetSearchField(r.field), r.data, (WhereOperation)StringEnum.Parse(typeof(WhereOperation), r.op));
                    }
                }
                else
                {
                    // For any other group operation, each rule runs on its own against the
                    // original query, and ToList executes it at once. The results are concatenated
                    // onto an empty in-memory list, and Distinct removes rows matched by more than
                    // one rule; for example, rules matching rows {1,2} and {2,3} give {1,2,3}.
                    // From here on the query runs in memory.
                    IQueryable<T> allResults = (new List<T>()).AsQueryable();
                    foreach (Rule r in f.rules)
                    {
                        IQueryable<T> thisResult = query.Where(WebUtils.GetSearchField(r.field), r.data, (WhereOperation)StringEnum.Parse(typeof(WhereOperation), r.op));
                        allResults = allResults.Concat(thisResult.ToList());
                    }
                    query = allResults.Distinct();
                }
            }


            if (!string.IsNullOrEmpty(sidx))
            {
                // These columns are related entities, so they are sorted by a display property;
                // for example, sidx "client" with sord "desc" becomes "client.clientName desc",
                // and any sord other than "asc" sorts descending.
                switch (sidx)
                {
                    case "category":
                        query = sord == "asc" ? OrderByHelper.OrderBy(query, "category.codeDesc") : OrderByHelper.OrderBy(query, "category.codeDesc desc");
                        break;
                    case "subCategory":
                        query = sord == "asc" ? OrderByHelper.OrderBy(query, "subCategory.codeDesc") : OrderByHelper.OrderBy(query, "subCategory.codeDesc desc");
                        break;
                    case "priority":
                        query = sord == "asc" ? OrderByHelper.OrderBy(query, "priority.codeDesc") : OrderByHelper.OrderBy(query, "priority.codeDesc desc");
                        break;
                    case "impact":
                        query = sord == "asc" ? OrderByHelper.OrderBy(query, "impact.codeDesc") : OrderByHelper.OrderBy(query, "impact.codeDesc desc");
                        break;
                    case "ticketType":
                        query = sord == "asc" ? OrderByHelper.OrderBy(query, "ticketType.codeDesc") : OrderByHelper.OrderBy(query, "ticketType.codeDesc desc");
                        break;
                    case "urgency":
                        query = sord == "asc" ? OrderByHelper.OrderBy(query, "urgency.codeDesc") : OrderByHelper.OrderBy(query, "urgency.codeDesc desc");
                        break;
                    case "status":
                        query = sord == "asc" ? OrderByHelper.OrderBy(query, "status.codeDesc") : OrderByHelper.OrderBy(query, "status.codeDesc desc");
                        break;
                    case "serviceType":
                        query = sord == "asc" ? OrderByHelper.OrderBy(query, "serviceType.codeDesc") : OrderByHelper.OrderBy(query, "serviceType.codeDesc desc");
                        break;
                    case "client":
                        query = sord == "asc" ? OrderByHelper.OrderBy(query, "client.clientName") : OrderByHelper.OrderBy(query, "client.clientName desc");
                        break;
                    case "project":
                        query = sord == "asc" ? OrderByHelper.OrderBy(query, "project.projectName") : OrderByHelper.OrderBy(query, "project.projectName desc");
                        break;
                    case "assignedToUser":
                        query = sord == "asc" ? OrderByHelper.OrderBy(query, "assignedToUser.userName") : OrderByHelper.OrderBy(query, "assignedToUser.userName desc");
                        break;
                    case "identifiedByUser":
                        query = sord == "asc" ? OrderByHelper.OrderBy(query, "identifiedByUser.userName") : OrderByHelper.OrderBy(query, "identifiedByUser.userName desc");
                        break;
                    case "parentCategory":
                        query = sord == "asc" ? OrderByHelper.OrderBy(query, "parentCategory.codeDesc") : OrderByHelper.OrderBy(query, "parentCategory.codeDesc desc");
                        break;
                    case "notification":
                        query = sord == "asc" ? OrderByHelper.OrderBy(query, "notification.summary") : OrderByHelper.OrderBy(query, "notification.summary desc");
                        break;
                    case "optionType":
                        query = sord == "asc" ? OrderByHelper.OrderBy(query, "optionType.codeDesc") : OrderByHelper.OrderBy(query, "optionType.codeDesc desc");
                        break;
                    default:
                        // Other columns are passed as "column direction" unchanged, so sord is
                        // used exactly as given.
                        query = OrderByHelper.OrderBy(query, sidx + " " + sord);
                        break;

                }


            }


            return query;
        }
    }
}
