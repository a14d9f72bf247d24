/*
 * Builds SQL WHERE text as immutable values: the static factories make one comparison, And and Or
 * join two conditions into a new one, and ToString returns the text that DbTable.Where places
 * after WHERE.
 */
using System;

namespace Lorleno.BizTalk.Agent.Common.Database
{
	public class DbCondition
	{
		private readonly string _condition;

		private DbCondition(string condition)
		{
			_condition = condition;
		}

		public static DbCondition Equals(string field, long value)
		{
			return new DbCondition($"[{field}] = {value}");
		}

		public static DbCondition Equals(string field, string value)
		{
			// Single quotes are doubled, so the value it's becomes the literal 'it''s'.
			return new DbCondition($"[{field}] = '{value?.Replace("'", "''")}'");
		}

		public static DbCondition Equals(string field, Guid value)
		{
			return new DbCondition($"[{field}] = '{value}'");
		}

		public static DbCondition IsNotNull(string field)
		{
			return new DbCondition($"[{field}] IS NOT NULL");
		}

		public DbCondition And(DbCondition condition)
		{
		    return new DbCondition($"{_condition} AND {condition}");
		}

		public DbCondition Or(DbCondition condition)
		{
		    // Or adds parentheses and And does not, so a.Or(b).And(c) gives (a OR b) AND c.
		    return new DbCondition($"({_condition} OR {condition})");
		}

	    public override string ToString()
	    {
	        return _condition;
	    }
	}
}
