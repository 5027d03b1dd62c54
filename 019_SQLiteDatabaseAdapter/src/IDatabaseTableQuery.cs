/*
 * Describes a query on one mapped table that can be narrowed with Where and then read as a count,
 * a list or a single row. Members taking an Expression can be translated into SQL by an
 * implementation. Members taking a Func delegate cannot, so they can only test rows already loaded
 * into memory, which is what the Obsolete marks warn about.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace SQLite.DatabaseAdapter
{
    public interface IDatabaseTableQuery<T>
    {
        [Obsolete("Method uses LINQ extension. Implement and use method which filter on database level")]
        bool Any(Func<T, bool> func);
        int Count();
        IDatabaseTableQuery<T> Where(Expression<Func<T, bool>> predExpr);
        T FirstOrDefault();
        [Obsolete("Method uses LINQ extension. Implement and use method which filter on database level")]
        T FirstOrDefault(Expression<Func<T, bool>> predExpr);
        [Obsolete("Method uses LINQ extension. Implement and use method which filter on database level")]
        T Single();
        [Obsolete("Method uses LINQ extension. Implement and use method which filter on database level")]
        T Single(Func<T, bool> func);
        [Obsolete("Method uses LINQ extension. Implement and use method which filter on database level")]
        T SingleOrDefault(Func<T, bool> func);
        List<T> ToList();
        [Obsolete("Method uses LINQ extension. Implement and use method which filter on database level")]
        bool All(Func<T, bool> func);
        int Count(Expression<Func<T, bool>> predExpr);
    }
}
