/*
 * Builds LINQ queries at run time from a PageSettingModel. Search adds an OR of string Contains
 * tests over named columns, Sort adds OrderBy or OrderByDescending on a named property, and
 * ToPageResponse counts the rows and then fetches one page. Search and Sort only compose
 * expression trees, so a query provider can translate them. Applying them before ToPageResponse
 * makes both the count and the page reflect them.
 */
using Shared.Models;
using System.Linq.Expressions;
using System.Reflection;

namespace Shared.Extensions
{
    public static class SharedExtensions
    {
        public static string Format(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// Keeps the rows where any of the named string properties contains the search text; with
        /// no search text the query is left as it is.
        /// </summary>
        public static IQueryable<T> Search<T>(this IQueryable<T> query, PageSettingModel pageSetting, List<string> columns)
        {
            if (string.IsNullOrWhiteSpace(pageSetting.SearchText))
            {
                return query;
            }

            // Trimmed once, so a search for " ali " matches on "ali".
            var text = Expression.Constant(pageSetting.SearchText.Trim());
            var contains = typeof(string).GetMethod(nameof(string.Contains), new[] { typeof(string) })!;
            var row = Expression.Parameter(typeof(T), "x");
            Expression? filter = null;
            foreach (var column in columns)
            {
                // This lookup is case-sensitive, unlike the one in Sort. A column that is missing
                // or not a string is skipped rather than failing.
                var property = typeof(T).GetProperty(column);
                if (property?.PropertyType != typeof(string))
                {
                    continue;
                }

                var value = Expression.Property(row, property);
                // The null test guards Contains. With columns Name and Position the filter reads
                // x.Name != null && x.Name.Contains(text) || x.Position != null &&
                // x.Position.Contains(text).
                var match = Expression.AndAlso(
                    Expression.NotEqual(value, Expression.Constant(null, typeof(string))),
                    Expression.Call(value, contains, text));
                filter = filter == null ? match : Expression.OrElse(filter, match);
            }

            // When no column was usable, filter stays null and the query is left unfiltered.
            return filter == null ? query : query.Where(Expression.Lambda<Func<T, bool>>(filter, row));
        }

        /// <summary>
        /// Orders by the property that SortColumn names; a blank or unknown column leaves the
        /// query as it is.
        /// </summary>
        public static IQueryable<T> Sort<T>(this IQueryable<T> query, PageSettingModel pageSetting)
        {
            var property = string.IsNullOrWhiteSpace(pageSetting.SortColumn)
                ? null
                : typeof(T).GetProperty(pageSetting.SortColumn.Trim(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null)
            {
                return query;
            }

            var row = Expression.Parameter(typeof(T), "x");
            // Any direction other than desc, in any letter case, orders ascending.
            var method = string.Equals(pageSetting.SortDirection, "desc", StringComparison.OrdinalIgnoreCase)
                ? nameof(Queryable.OrderByDescending)
                : nameof(Queryable.OrderBy);
            // The key type is only known at run time, so the OrderBy call is built with T and the
            // property's own type as its generic arguments.
            var call = Expression.Call(typeof(Queryable), method, new[] { typeof(T), property.PropertyType },
                query.Expression, Expression.Quote(Expression.Lambda(Expression.Property(row, property), row)));
            return query.Provider.CreateQuery<T>(call);
        }

        public static Result<PagingResponse<T>> ToPageResponse<T>(this IQueryable<T> query, PageSettingModel pageSetting)
        {
            // Counted before paging, so TotalCount covers every matching row. The count and the
            // page fetch are two separate queries.
            var totalCount = query.Count();
            // PageNo is 1-based: PageNo 3 with PageSize 10 skips 20 rows and takes the next 10.
            var dataList = query
                .Skip((pageSetting.PageNo - 1) * pageSetting.PageSize)
                .Take(pageSetting.PageSize)
                .ToList();
            return Result<PagingResponse<T>>.Success(new PagingResponse<T> { DataList = dataList, TotalCount = totalCount });
        }
    }
}
