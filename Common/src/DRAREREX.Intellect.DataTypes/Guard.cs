/*
 * Each check throws at the first failed condition and otherwise returns with no side effect, so
 * several checks can stand in a row at the top of a method.
 */
using System;

namespace DRAREREX.Intellect.DataTypes
{
    /// <summary>
    /// Argument and state checks: ArgumentNullException, ArgumentException for an empty string,
    /// ArgumentOutOfRangeException, InvalidOperationException (Verify); ArgumentNotNull returns
    /// the argument.
    /// </summary>
    public static class Guard
    {
        public static T ArgumentNotNull<T>(T argument, string name) where T : class
        {
            if (argument == null)
            {
                throw new ArgumentNullException(name);
            }
            return argument;
        }

        public static void ArgumentNotNullOrEmpty(string argument, string name)
        {
            // Null is checked first, so a null string gives ArgumentNullException rather than
            // ArgumentException.
            ArgumentNotNull(argument, name);
            if (argument.Length == 0)
            {
                throw new ArgumentException("The value must not be empty.", name);
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException unless min &lt;= value &lt;= max.
        /// </summary>
        public static void ArgumentInRangeInclusive<T>(T value, string name, T min, T max) where T : IComparable<T>
        {
            // Both bounds are allowed: with min 1 and max 10, the values 1 and 10 pass while 0 and
            // 11 throw, and the message shows the bounds through their ToString.
            if (value.CompareTo(min) < 0 || value.CompareTo(max) > 0)
            {
                throw new ArgumentOutOfRangeException(name, value, string.Format("The value must be from {0} to {1}.", min, max));
            }
        }

        public static void Verify(bool condition, string message)
        {
            if (!condition)
            {
                throw new InvalidOperationException(message);
            }
        }

        public static void ThrowException(Exception exception)
        {
            throw exception;
        }
    }
}
