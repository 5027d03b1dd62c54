/*
 * Adapts a sqlite-net TableQuery to IDatabaseTableQuery. Where and the Expression overloads of
 * Count and FirstOrDefault stay on TableQuery, which can turn the predicate into SQL. The Func
 * overloads and Single bind to LINQ to Objects through System.Linq, so they read the table's rows
 * and test them in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SQLite.DatabaseAdapter
{
    public class SQLiteNetDatabaseTableQuery<T> : IDatabaseTableQuery<T>
    {
        internal TableQuery<T> Instance { get; }
        
        internal SQLiteNetDatabaseTableQuery(TableQuery<T> instance)
        {
            Instance = instance;
        }
    
        public bool Any(Func<T, bool> func)
        {
            return Instance.Any(func);
        }

        public int Count()
        {
            return Instance.Count();
        }

        public IDatabaseTableQuery<T> Where(Expression<Func<T, bool>> predExpr)
        {
            // Returns a new wrapper, so chained Where calls keep building one query and leave this
            // one unchanged.
            return new SQLiteNetDatabaseTableQuery<T>(Instance.Where(predExpr));
        }

        public T FirstOrDefault()
        {
            return Instance.FirstOrDefault();
        }

        public T FirstOrDefault(Expression<Func<T, bool>> predExpr)
        {
            return Instance.Where(predExpr).FirstOrDefault();
        }

        public T Single()
        {
            return Instance.Single();
        }

        public T Single(Func<T, bool> func)
        {
            // Throws unless exactly one row passes func; SingleOrDefault below returns default for
            // none but still throws for several.
            return Instance.Single(func);
        }

        public T SingleOrDefault(Func<T, bool> func)
        {
            return Instance.SingleOrDefault(func);
        }
        
        public List<T> ToList()
        {
            return Instance.ToList();
        }

        public bool All(Func<T, bool> func)
        {
            return Instance.All(func);
        }

        public int Count(Expression<Func<T, bool>> predExpr)
        {
            return Instance.Count(predExpr);
        }
    }
}
