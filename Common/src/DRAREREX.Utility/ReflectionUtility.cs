using System;
using System.Linq.Expressions;

namespace DRAREREX.Utility
{
    /// <summary>
    /// Member names taken from lambda expressions, so renames reach every use.
    /// </summary>
    public static class ReflectionUtility
    {
        /// <summary>
        /// The name of the member in <c>() => Member</c>.
        /// </summary>
        public static string GetMemberName<T>(Expression<Func<T>> expression)
        {
            return ((MemberExpression)expression.Body).Member.Name;
        }

        /// <summary>
        /// The name of the member in <c>(Type x) => x.Member</c>.
        /// </summary>
        public static string GetMemberName<TSource, T>(Expression<Func<TSource, T>> expression)
        {
            return ((MemberExpression)expression.Body).Member.Name;
        }
    }
}
