/*
 * Wraps one table for queries: each read builds a SELECT * statement, optionally with TOP n and a
 * DbCondition as WHERE, and passes it to the SqlContext's Execute for rows of T.
 */
using InoSoft.Tools.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorleno.BizTalk.Agent.Common.Database
{
    public class DbTable<T> : IEnumerable<T>
    {
        private const string SelectFormat = "SELECT {0}* FROM {1};";

        private readonly SqlContext _context;
        private readonly string _name;
        private readonly string _select;
        private readonly string _where;

        public DbTable(SqlContext context, string name)
        {
            _context = context;
            _name = name;
            // Format leaves a literal {0} for a later TOP prefix, so for adm_Group _select is
            // SELECT {0}* FROM adm_Group; and _where ends FROM adm_Group WHERE {1};.
            _select = string.Format(SelectFormat, "{0}", _name);
            _where = string.Format(SelectFormat, "{0}", _name + " WHERE {1}");
        }

        public string Name => _name;

        public T First(DbCondition condition = null)
        {
            return Where(condition, top: 1).First();
        }

        public T FirstOrDefault(DbCondition condition = null)
        {
            return Where(condition, top: 1).FirstOrDefault();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _context.Execute<T>(string.Format(_select, string.Empty)).AsEnumerable().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Single asks for TOP 2 so that a second matching row is still read and makes Single
        /// throw, while First needs only TOP 1.
        /// </summary>
        public T Single(DbCondition condition = null)
        {
            return Where(condition, top: 2).Single();
        }

        public T SingleOrDefault(DbCondition condition = null)
        {
            return Where(condition, top: 2).SingleOrDefault();
        }

        public IEnumerable<T> Where(DbCondition condition, int top = 0)
        {
            // Zero means no limit; top 1 yields "TOP 1 " with the trailing space before *.
            var topStr = top == 0 ? string.Empty : $"TOP {top} ";
            return condition == null
                ? _context.Execute<T>(string.Format(_select, topStr))
                : _context.Execute<T>(string.Format(_where, topStr, condition));
        }
    }
}
