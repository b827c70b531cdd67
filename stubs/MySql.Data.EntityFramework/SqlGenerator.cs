// Stand-in for MySQL's EF6 provider (not served): turns Entity Framework's canonical command trees (query, insert,
// update, delete) into MariaDB SQL. Each relational node extends the SELECT of its input while the clauses allow it,
// else the input becomes a derived table; a row is kept as a tree of column expressions.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework
{
    internal sealed class SqlGenerator
    {
        // A row value: its fields in the order of its type, each a SQL expression (string) or a nested Row.
        private sealed class Row : List<KeyValuePair<string, object>>
        {
            public void Add(string name, object value) { Add(new KeyValuePair<string, object>(name, value)); }
            public object Get(string name) { return this.First(f => f.Key == name).Value; }
        }

        private sealed class Select
        {
            public string From;
            public object Row;
            public bool IsJoin;
            public List<string> Where = new List<string>();
            public List<string> GroupBy, OrderBy;
            public string Limit, Offset;
            public bool Distinct;
            /// <summary>Nothing but a FROM and a WHERE: another clause can be added without a subquery.</summary>
            public bool OnlyFiltered { get { return GroupBy == null && OrderBy == null && Limit == null && Offset == null && !Distinct; } }
            public bool Bare { get { return Where.Count == 0 && OnlyFiltered; } }
            /// <summary>The FROM as one join operand.</summary>
            public string Nested { get { return IsJoin ? "(" + From + ")" : From; } }
        }

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private readonly Dictionary<string, object> vars = new Dictionary<string, object>();
        private readonly MySqlParameterCollection parameters;
        private bool constantsAsParameters;
        private int aliases;

        private SqlGenerator(MySqlParameterCollection parameters)
        {
            this.parameters = parameters;
        }

        public static string Generate(DbCommandTree tree, MySqlParameterCollection parameters)
        {
            SqlGenerator g = new SqlGenerator(parameters);
            foreach (KeyValuePair<string, TypeUsage> p in tree.Parameters)
                g.AddParameter(p.Key, p.Value, null);
            DbQueryCommandTree query = tree as DbQueryCommandTree;
            if (query != null)
                return g.Sql(g.Rel(query.Query));
            DbModificationCommandTree dml = tree as DbModificationCommandTree;
            if (dml == null)
                throw new NotSupportedException("The MySql provider cannot translate a " + tree.CommandTreeKind + " command tree.");
            return g.Modification(dml);
        }

        // Insert, update and delete: values become parameters; a returning clause reads the row back by its key.
        private string Modification(DbModificationCommandTree tree)
        {
            constantsAsParameters = true;
            EntitySetBase set = ((DbScanExpression)tree.Target.Expression).Target;
            string table = Quote(Table(set));
            vars[tree.Target.VariableName] = EntityRow(set, null);
            if (tree is DbDeleteCommandTree)
                return "DELETE FROM " + table + " WHERE " + Val(((DbDeleteCommandTree)tree).Predicate);

            DbInsertCommandTree insert = tree as DbInsertCommandTree;
            DbUpdateCommandTree update = tree as DbUpdateCommandTree;
            var sets = (insert != null ? insert.SetClauses : update.SetClauses).Cast<DbSetClause>()
                .Select(c => new KeyValuePair<string, string>(((DbPropertyExpression)c.Property).Property.Name, (string)Val(c.Value))).ToList();
            string sql, where;
            if (insert != null)
            {
                sql = "INSERT INTO " + table + " (" + string.Join(", ", sets.Select(c => Quote(c.Key))) + ") VALUES (" + string.Join(", ", sets.Select(c => c.Value)) + ")";
                // The inserted row: its identity is LAST_INSERT_ID(), the other key columns as set.
                where = string.Join(" AND ", set.ElementType.KeyMembers.Select(k => Quote(k.Name) + " = " +
                    (sets.Where(c => c.Key == k.Name).Select(c => c.Value).FirstOrDefault() ?? "LAST_INSERT_ID()")));
            }
            else
            {
                where = (string)Val(update.Predicate);
                if (sets.Count == 0)
                    sets.Add(new KeyValuePair<string, string>(set.ElementType.KeyMembers[0].Name, Quote(set.ElementType.KeyMembers[0].Name)));
                sql = "UPDATE " + table + " SET " + string.Join(", ", sets.Select(c => Quote(c.Key) + " = " + c.Value)) + " WHERE " + where;
            }
            DbExpression returning = insert != null ? insert.Returning : update.Returning;
            if (returning == null)
                return sql;
            return sql + ";\nSELECT " + Columns(Val(returning), null) + " FROM " + table + " WHERE " + where;
        }

        // ---- relational expressions ----

        private Select Rel(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                {
                    EntitySetBase set = ((DbScanExpression)e).Target;
                    string alias = NewAlias();
                    return new Select { From = Quote(Table(set)) + " AS " + alias, Row = EntityRow(set, alias) };
                }
                case DbExpressionKind.Filter:
                {
                    DbFilterExpression f = (DbFilterExpression)e;
                    Select s = Input(f.Input, x => x.GroupBy == null && !x.Distinct && x.Limit == null && x.Offset == null);
                    s.Where.Add((string)Val(f.Predicate));
                    return s;
                }
                case DbExpressionKind.Project:
                {
                    DbProjectExpression p = (DbProjectExpression)e;
                    Select s = Input(p.Input, x => !x.Distinct);
                    s.Row = Val(p.Projection);
                    return s;
                }
                case DbExpressionKind.Sort:
                {
                    DbSortExpression o = (DbSortExpression)e;
                    return Sorted(o.Input, o.SortOrder);
                }
                case DbExpressionKind.Skip:
                {
                    DbSkipExpression k = (DbSkipExpression)e;
                    Select s = Sorted(k.Input, k.SortOrder);
                    s.Offset = (string)Val(k.Count);
                    return s;
                }
                case DbExpressionKind.Limit:
                {
                    DbLimitExpression l = (DbLimitExpression)e;
                    Select s = Rel(l.Argument);
                    if (s.Limit != null)
                        s = Wrap(s);
                    s.Limit = (string)Val(l.Limit);
                    return s;
                }
                case DbExpressionKind.Distinct:
                {
                    Select s = Rel(((DbDistinctExpression)e).Argument);
                    if (s.Limit != null || s.Offset != null)
                        s = Wrap(s);
                    s.Distinct = true;
                    s.OrderBy = null;
                    return s;
                }
                case DbExpressionKind.GroupBy:
                    return GroupBy((DbGroupByExpression)e);
                case DbExpressionKind.InnerJoin:
                case DbExpressionKind.LeftOuterJoin:
                case DbExpressionKind.FullOuterJoin:
                {
                    DbJoinExpression j = (DbJoinExpression)e;
                    if (e.ExpressionKind == DbExpressionKind.FullOuterJoin)
                        throw new NotSupportedException("MariaDB has no FULL OUTER JOIN.");
                    Row row = new Row();
                    string left = JoinInput(j.Left, row, false), right = JoinInput(j.Right, row, true);
                    string kind = e.ExpressionKind == DbExpressionKind.InnerJoin ? " INNER JOIN " : " LEFT OUTER JOIN ";
                    return new Select { From = left + kind + right + " ON " + Val(j.JoinCondition), Row = row, IsJoin = true };
                }
                case DbExpressionKind.CrossJoin:
                {
                    Row row = new Row();
                    var inputs = ((DbCrossJoinExpression)e).Inputs.Select((b, i) => JoinInput(b, row, i > 0)).ToList();
                    return new Select { From = string.Join(" CROSS JOIN ", inputs), Row = row, IsJoin = true };
                }
                case DbExpressionKind.CrossApply:
                case DbExpressionKind.OuterApply:
                    return Apply((DbApplyExpression)e);
                case DbExpressionKind.UnionAll:
                case DbExpressionKind.Intersect:
                case DbExpressionKind.Except:
                {
                    DbBinaryExpression b = (DbBinaryExpression)e;
                    string op = e.ExpressionKind == DbExpressionKind.UnionAll ? " UNION ALL " : e.ExpressionKind == DbExpressionKind.Intersect ? " INTERSECT " : " EXCEPT ";
                    Select left = Rel(b.Left);
                    var names = Flatten(left.Row).Select(c => c.Key).ToList();
                    return Derived("(" + Sql(left) + ")" + op + "(" + Sql(Rel(b.Right), names) + ")", left.Row, names);
                }
                case DbExpressionKind.NewInstance:
                {
                    // A collection constructor: one SELECT per element, joined by UNION ALL.
                    var elements = ((DbNewInstanceExpression)e).Arguments.Select(Val).ToList();
                    if (elements.Count == 0)
                        return Derived("SELECT NULL AS X FROM DUAL WHERE 1 = 0", "X", new List<string> { "X" });
                    var names = Flatten(elements[0]).Select(c => c.Key).ToList();
                    return Derived(string.Join(" UNION ALL ", elements.Select(v => "SELECT " + Columns(v, names))), elements[0], names);
                }
                default:
                    throw new NotSupportedException("The MySql provider cannot translate the relational expression " + e.ExpressionKind + ".");
            }
        }

        /// <summary>The input ordered by the sort clauses (of a Sort, or of a Skip before its offset).</summary>
        private Select Sorted(DbExpressionBinding input, IList<DbSortClause> order)
        {
            Select s = Input(input, x => !x.Distinct && x.Limit == null && x.Offset == null);
            s.OrderBy = order.Select(Order).ToList();
            return s;
        }

        private Select Input(DbExpressionBinding binding, Func<Select, bool> canExtend)
        {
            Select s = Rel(binding.Expression);
            if (!canExtend(s))
                s = Wrap(s);
            vars[binding.VariableName] = s.Row;
            return s;
        }

        private string JoinInput(DbExpressionBinding binding, Row row, bool right)
        {
            Select s = Rel(binding.Expression);
            if (!s.Bare)
                s = Wrap(s);
            vars[binding.VariableName] = s.Row;
            row.Add(binding.VariableName, s.Row);
            return right ? s.Nested : s.From;
        }

        // MariaDB has no LATERAL: an apply whose right side only filters becomes a join on that filter; one whose
        // right side gives at most one row (LIMIT 1, or an aggregate without keys) becomes a scalar subquery per column.
        private Select Apply(DbApplyExpression a)
        {
            Row row = new Row();
            bool outer = a.ExpressionKind == DbExpressionKind.OuterApply;
            Select s = new Select { From = JoinInput(a.Input, row, false), IsJoin = true };
            Select right = Rel(a.Apply.Expression);
            vars[a.Apply.VariableName] = right.Row;
            if (right.OnlyFiltered)
            {
                s.From += (outer ? " LEFT OUTER JOIN " : " INNER JOIN ") + right.Nested
                    + " ON " + (right.Where.Count > 0 ? string.Join(" AND ", right.Where) : "1 = 1");
                row.Add(a.Apply.VariableName, right.Row);
            }
            else if (right.Limit == "1" || (right.GroupBy != null && right.GroupBy.Count == 0 && right.Limit == null))
            {
                object shape = right.Row;
                int i = 0;
                var columns = Flatten(shape);
                row.Add(a.Apply.VariableName, Rebuild(shape, null, columns.Select(c => { right.Row = c.Value; return "(" + Sql(right) + ")"; }).ToList(), ref i));
                right.Row = "1";
                if (!outer)
                    s.Where.Add("EXISTS (" + Sql(right) + ")");
            }
            else
                throw new NotSupportedException("The MySql provider cannot translate an APPLY whose right side gives many rows.");
            s.Row = row;
            return s;
        }

        private Select GroupBy(DbGroupByExpression g)
        {
            Select s = Rel(g.Input.Expression);
            if (s.GroupBy != null || s.Distinct || s.Limit != null || s.Offset != null)
                s = Wrap(s);
            s.OrderBy = null;
            vars[g.Input.VariableName] = s.Row;
            vars[g.Input.GroupVariableName] = s.Row;
            var fields = ((RowType)((CollectionType)g.ResultType.EdmType).TypeUsage.EdmType).Properties;
            Row row = new Row();
            s.GroupBy = new List<string>();
            int i = 0;
            foreach (DbExpression key in g.Keys)
            {
                string k = (string)Val(key);
                if (key.ExpressionKind != DbExpressionKind.Constant)
                    s.GroupBy.Add(k);
                row.Add(fields[i++].Name, k);
            }
            foreach (DbAggregate a in g.Aggregates)
            {
                DbFunctionAggregate f = a as DbFunctionAggregate;
                if (f == null)
                    throw new NotSupportedException("The MySql provider cannot translate a group aggregate.");
                string args = (f.Distinct ? "DISTINCT " : "") + string.Join(", ", f.Arguments.Select(x => (string)Val(x)));
                row.Add(fields[i++].Name, Aggregate(f.Function.Name) + "(" + args + ")");
            }
            s.Row = row;
            return s;
        }

        private static string Aggregate(string name)
        {
            switch (name)
            {
                case "Count": case "BigCount": return "COUNT";
                case "Sum": return "SUM";
                case "Avg": return "AVG";
                case "Min": return "MIN";
                case "Max": return "MAX";
                case "StDev": return "STDDEV_SAMP";
                case "StDevP": return "STDDEV_POP";
                case "Var": return "VAR_SAMP";
                case "VarP": return "VAR_POP";
                default: throw new NotSupportedException("The MySql provider cannot translate the aggregate " + name + ".");
            }
        }

        private string Order(DbSortClause c)
        {
            return Val(c.Expression) + (c.Ascending ? "" : " DESC");
        }

        // ---- SELECT text and derived tables ----

        private string Sql(Select s, List<string> names = null)
        {
            StringBuilder sql = new StringBuilder("SELECT ");
            if (s.Distinct)
                sql.Append("DISTINCT ");
            sql.Append(Columns(s.Row, names)).Append(" FROM ").Append(s.From);
            if (s.Where.Count > 0)
                sql.Append(" WHERE ").Append(string.Join(" AND ", s.Where));
            if (s.GroupBy != null && s.GroupBy.Count > 0)
                sql.Append(" GROUP BY ").Append(string.Join(", ", s.GroupBy));
            if (s.OrderBy != null && s.OrderBy.Count > 0)
                sql.Append(" ORDER BY ").Append(string.Join(", ", s.OrderBy));
            if (s.Limit != null || s.Offset != null)
                sql.Append(" LIMIT ").Append(s.Limit ?? "18446744073709551615");
            if (s.Offset != null)
                sql.Append(" OFFSET ").Append(s.Offset);
            return sql.ToString();
        }

        private static string Columns(object row, List<string> names)
        {
            var columns = Flatten(row);
            return string.Join(", ", columns.Select((c, i) => c.Value + " AS " + Quote(names != null ? names[i] : c.Key)));
        }

        private Select Wrap(Select s)
        {
            var names = Flatten(s.Row).Select(c => c.Key).ToList();
            return Derived(Sql(s), s.Row, names);
        }

        private Select Derived(string sql, object shape, List<string> names)
        {
            string alias = NewAlias();
            int i = 0;
            return new Select { From = "(" + sql + ") AS " + alias, Row = Rebuild(shape, alias, names, ref i) };
        }

        private static object Rebuild(object shape, string alias, List<string> names, ref int i)
        {
            Row row = shape as Row;
            if (row == null)
                return alias == null ? names[i++] : alias + "." + Quote(names[i++]);
            Row copy = new Row();
            foreach (var f in row)
                copy.Add(f.Key, Rebuild(f.Value, alias, names, ref i));
            return copy;
        }

        // The leaves of a row, each with a unique column name made from its path.
        private static List<KeyValuePair<string, string>> Flatten(object value)
        {
            var columns = new List<KeyValuePair<string, string>>();
            Flatten(value, null, columns);
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < columns.Count; i++)
            {
                string name = columns[i].Key;
                if (name.Length > 60 || !seen.Add(name))
                {
                    name = "C" + (i + 1);
                    while (!seen.Add(name))
                        name += "_";
                }
                columns[i] = new KeyValuePair<string, string>(name, columns[i].Value);
            }
            return columns;
        }

        private static void Flatten(object value, string path, List<KeyValuePair<string, string>> columns)
        {
            Row row = value as Row;
            if (row == null)
                columns.Add(new KeyValuePair<string, string>(path ?? "X", (string)value));
            else
                foreach (var f in row)
                    Flatten(f.Value, path == null ? f.Key : path + "_" + f.Key, columns);
        }

        private string NewAlias()
        {
            return "t" + aliases++;
        }

        private static string Quote(string name)
        {
            return "`" + name.Replace("`", "``") + "`";
        }

        private static string Table(EntitySetBase set)
        {
            return set.Table ?? set.Name;
        }

        // ---- scalar and row expressions: a string of SQL, or a Row ----

        private object Val(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Constant:
                    return constantsAsParameters ? AddParameter(null, e.ResultType, ((DbConstantExpression)e).Value) : Literal(((DbConstantExpression)e).Value);
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.VariableReference:
                    return vars[((DbVariableReferenceExpression)e).VariableName];
                case DbExpressionKind.Property:
                {
                    DbPropertyExpression p = (DbPropertyExpression)e;
                    return ((Row)Val(p.Instance)).Get(p.Property.Name);
                }
                case DbExpressionKind.NewInstance:
                {
                    DbNewInstanceExpression n = (DbNewInstanceExpression)e;
                    if (n.ResultType.EdmType is CollectionType)
                        throw new NotSupportedException("The MySql provider cannot place a collection in a row.");
                    Row row = new Row();
                    var members = ((StructuralType)n.ResultType.EdmType).Members.Where(m => m is EdmProperty).ToList();
                    for (int i = 0; i < members.Count; i++)
                        row.Add(members[i].Name, Val(n.Arguments[i]));
                    return row;
                }
                case DbExpressionKind.Equals: return Binary(e, " = ");
                case DbExpressionKind.NotEquals: return Binary(e, " <> ");
                case DbExpressionKind.LessThan: return Binary(e, " < ");
                case DbExpressionKind.LessThanOrEquals: return Binary(e, " <= ");
                case DbExpressionKind.GreaterThan: return Binary(e, " > ");
                case DbExpressionKind.GreaterThanOrEquals: return Binary(e, " >= ");
                case DbExpressionKind.And: return Binary(e, " AND ");
                case DbExpressionKind.Or: return Binary(e, " OR ");
                case DbExpressionKind.Plus: return Binary(e, " + ");
                case DbExpressionKind.Minus: return Binary(e, " - ");
                case DbExpressionKind.Multiply: return Binary(e, " * ");
                case DbExpressionKind.Modulo: return Binary(e, " % ");
                case DbExpressionKind.Divide:
                    return Binary(e, IsInteger(e.ResultType) ? " DIV " : " / ");
                case DbExpressionKind.Not:
                {
                    DbExpression arg = ((DbNotExpression)e).Argument;
                    if (arg.ExpressionKind == DbExpressionKind.IsEmpty)
                        return "EXISTS (" + Sql(Rel(((DbIsEmptyExpression)arg).Argument)) + ")";
                    return "(NOT " + Val(arg) + ")";
                }
                case DbExpressionKind.UnaryMinus:
                    return "(-" + Val(((DbArithmeticExpression)e).Arguments[0]) + ")";
                case DbExpressionKind.IsNull:
                {
                    object v = Val(((DbIsNullExpression)e).Argument);
                    return "(" + (v is Row ? Flatten(v)[0].Value : v) + " IS NULL)";
                }
                case DbExpressionKind.Like:
                {
                    DbLikeExpression l = (DbLikeExpression)e;
                    string escape = l.Escape.ExpressionKind == DbExpressionKind.Null ? "" : " ESCAPE " + Val(l.Escape);
                    return "(" + Val(l.Argument) + " LIKE " + Val(l.Pattern) + escape + ")";
                }
                case DbExpressionKind.Case:
                {
                    DbCaseExpression c = (DbCaseExpression)e;
                    StringBuilder sql = new StringBuilder("CASE");
                    for (int i = 0; i < c.When.Count; i++)
                        sql.Append(" WHEN ").Append(Val(c.When[i])).Append(" THEN ").Append(Val(c.Then[i]));
                    return sql.Append(" ELSE ").Append(Val(c.Else)).Append(" END").ToString();
                }
                case DbExpressionKind.Cast:
                    return Cast((string)Val(((DbCastExpression)e).Argument), e.ResultType);
                case DbExpressionKind.Function:
                    return Function((DbFunctionExpression)e);
                case DbExpressionKind.IsEmpty:
                    return "(NOT EXISTS (" + Sql(Rel(((DbIsEmptyExpression)e).Argument)) + "))";
                case DbExpressionKind.Element:
                {
                    Select s = Rel(((DbElementExpression)e).Argument);
                    if (Flatten(s.Row).Count != 1)
                        throw new NotSupportedException("The MySql provider can take only a single column as an element.");
                    return "(" + Sql(s) + ")";
                }
                default:
                    throw new NotSupportedException("The MySql provider cannot translate the expression " + e.ExpressionKind + ".");
            }
        }

        private string Binary(DbExpression e, string op)
        {
            DbArithmeticExpression a = e as DbArithmeticExpression;
            if (a != null)
                return "(" + Val(a.Arguments[0]) + op + Val(a.Arguments[1]) + ")";
            DbBinaryExpression b = (DbBinaryExpression)e;
            return "(" + Val(b.Left) + op + Val(b.Right) + ")";
        }

        private static PrimitiveTypeKind Kind(TypeUsage type)
        {
            return ((PrimitiveType)type.EdmType).PrimitiveTypeKind;
        }

        private static bool IsInteger(TypeUsage type)
        {
            switch (Kind(type))
            {
                case PrimitiveTypeKind.Byte: case PrimitiveTypeKind.SByte: case PrimitiveTypeKind.Int16:
                case PrimitiveTypeKind.Int32: case PrimitiveTypeKind.Int64:
                    return true;
                default:
                    return false;
            }
        }

        private static string Cast(string value, TypeUsage type)
        {
            switch (Kind(type))
            {
                case PrimitiveTypeKind.Boolean:
                    return value;
                case PrimitiveTypeKind.Byte:
                    return "CAST(" + value + " AS UNSIGNED)";
                case PrimitiveTypeKind.SByte: case PrimitiveTypeKind.Int16: case PrimitiveTypeKind.Int32: case PrimitiveTypeKind.Int64:
                    return "CAST(" + value + " AS SIGNED)";
                case PrimitiveTypeKind.Decimal:
                    Facet p, s;
                    bool hasP = type.Facets.TryGetValue("Precision", false, out p) && p.Value != null;
                    bool hasS = type.Facets.TryGetValue("Scale", false, out s) && s.Value != null;
                    return "CAST(" + value + " AS DECIMAL(" + (hasP ? p.Value : 65) + ", " + (hasS ? s.Value : 10) + "))";
                case PrimitiveTypeKind.Single: case PrimitiveTypeKind.Double:
                    return "CAST(" + value + " AS DOUBLE)";
                case PrimitiveTypeKind.String: return "CAST(" + value + " AS CHAR)";
                case PrimitiveTypeKind.Guid: return "CAST(" + value + " AS CHAR(36))";
                case PrimitiveTypeKind.DateTime: return "CAST(" + value + " AS DATETIME(6))";
                case PrimitiveTypeKind.Time: return "CAST(" + value + " AS TIME(6))";
                case PrimitiveTypeKind.Binary: return "CAST(" + value + " AS BINARY)";
                default: throw new NotSupportedException("The MySql provider cannot cast to " + type.EdmType.Name + ".");
            }
        }

        private string Function(DbFunctionExpression f)
        {
            var a = f.Arguments.Select(x => (string)Val(x)).ToList();
            string name = f.Function.Name;
            if (f.Function.NamespaceName != "Edm")
                return name + "(" + string.Join(", ", a) + ")";
            switch (name)
            {
                case "Concat": return "CONCAT(" + a[0] + ", " + a[1] + ")";
                case "Contains": return "(LOCATE(" + a[1] + ", " + a[0] + ") > 0)";
                case "StartsWith": return "(LEFT(" + a[0] + ", CHAR_LENGTH(" + a[1] + ")) = " + a[1] + ")";
                case "EndsWith": return "(RIGHT(" + a[0] + ", CHAR_LENGTH(" + a[1] + ")) = " + a[1] + ")";
                case "IndexOf": return "LOCATE(" + a[0] + ", " + a[1] + ")";
                case "Length": return "CHAR_LENGTH(" + a[0] + ")";
                case "ToLower": return "LOWER(" + a[0] + ")";
                case "ToUpper": return "UPPER(" + a[0] + ")";
                // the MariaDB function of the same name, with the same arguments
                case "Substring": case "Left": case "Right": case "Replace": case "Reverse": case "Trim": case "LTrim": case "RTrim":
                case "Year": case "Month": case "Day": case "Hour": case "Minute": case "Second": case "DayOfYear":
                case "Abs": case "Floor": case "Ceiling": case "Round": case "Truncate": case "Power":
                    return name.ToUpperInvariant() + "(" + string.Join(", ", a) + ")";
                case "Millisecond": return "(MICROSECOND(" + a[0] + ") DIV 1000)";
                case "CurrentDateTime": return "NOW(6)";
                case "CurrentUtcDateTime": return "UTC_TIMESTAMP(6)";
                case "TruncateTime": return "CAST(DATE(" + a[0] + ") AS DATETIME)";
                case "CreateDateTime":
                    return "CAST(CONCAT(" + a[0] + ", '-', " + a[1] + ", '-', " + a[2] + ", ' ', " + a[3] + ", ':', " + a[4] + ", ':', " + a[5] + ") AS DATETIME(6))";
                // AddYears .. AddSeconds, DiffYears .. DiffSeconds: the unit is the name's plural noun
                case "AddYears": case "AddMonths": case "AddDays": case "AddHours": case "AddMinutes": case "AddSeconds":
                    return "DATE_ADD(" + a[0] + ", INTERVAL " + a[1] + " " + Unit(name, 3) + ")";
                case "DiffDays": return "DATEDIFF(" + a[1] + ", " + a[0] + ")";
                case "DiffYears": case "DiffMonths": case "DiffHours": case "DiffMinutes": case "DiffSeconds":
                    return "TIMESTAMPDIFF(" + Unit(name, 4) + ", " + a[0] + ", " + a[1] + ")";
                case "NewGuid": return "UUID()";
                default:
                    throw new NotSupportedException("The MySql provider cannot translate the function Edm." + f.Function.Name + ".");
            }
        }

        /// <summary>The entity's columns, each named by its property and qualified by the alias (none: bare).</summary>
        private static Row EntityRow(EntitySetBase set, string alias)
        {
            Row row = new Row();
            foreach (EdmProperty p in set.ElementType.Members.OfType<EdmProperty>())
                row.Add(p.Name, alias == null ? Quote(p.Name) : alias + "." + Quote(p.Name));
            return row;
        }

        private static string Unit(string name, int prefixLength)
        {
            return name.Substring(prefixLength, name.Length - prefixLength - 1).ToUpperInvariant();
        }

        private static string Literal(object v)
        {
            if (v == null) return "NULL";
            if (v is bool) return (bool)v ? "1" : "0";
            if (v is string) return "'" + ((string)v).Replace("\\", "\\\\").Replace("'", "''") + "'";
            if (v is DateTime) return "'" + ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.ffffff", Inv) + "'";
            if (v is TimeSpan)
            {
                TimeSpan t = (TimeSpan)v;
                return "'" + (t < TimeSpan.Zero ? "-" : "") + ((long)Math.Abs(t.TotalHours)).ToString(Inv) + t.ToString(@"\:mm\:ss\.ffffff", Inv) + "'";
            }
            if (v is Guid) return "'" + v + "'";
            if (v is byte[]) return "X'" + BitConverter.ToString((byte[])v).Replace("-", "") + "'";
            if (v is double) return ((double)v).ToString("R", Inv);
            if (v is float) return ((float)v).ToString("R", Inv);
            return Convert.ToString(v, Inv);
        }

        private string AddParameter(string name, TypeUsage type, object value)
        {
            MySqlParameter p = new MySqlParameter();
            p.ParameterName = name ?? "p" + parameters.Count;
            switch (Kind(type))
            {
                case PrimitiveTypeKind.Binary: p.MySqlDbType = MySqlDbType.LongBlob; break;
                case PrimitiveTypeKind.Time: p.MySqlDbType = MySqlDbType.Time; break;
                case PrimitiveTypeKind.Guid: p.MySqlDbType = MySqlDbType.Guid; break;
                case PrimitiveTypeKind.DateTime: p.MySqlDbType = MySqlDbType.DateTime; break;
                case PrimitiveTypeKind.Boolean: p.DbType = DbType.Boolean; break;
                case PrimitiveTypeKind.Byte: p.DbType = DbType.Byte; break;
                case PrimitiveTypeKind.SByte: p.DbType = DbType.SByte; break;
                case PrimitiveTypeKind.Int16: p.DbType = DbType.Int16; break;
                case PrimitiveTypeKind.Int32: p.DbType = DbType.Int32; break;
                case PrimitiveTypeKind.Int64: p.DbType = DbType.Int64; break;
                case PrimitiveTypeKind.Single: p.DbType = DbType.Single; break;
                case PrimitiveTypeKind.Double: p.DbType = DbType.Double; break;
                case PrimitiveTypeKind.Decimal: p.DbType = DbType.Decimal; break;
                default: p.DbType = DbType.String; break;
            }
            p.Value = value ?? DBNull.Value;
            parameters.Add(p);
            return "@" + p.ParameterName;
        }
    }
}
