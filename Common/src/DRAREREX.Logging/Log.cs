using System;
using System.Diagnostics;

namespace DRAREREX.Logging
{
    /// <summary>
    /// The application log. It writes through System.Diagnostics.Trace, so the listeners in each
    /// program's config decide where the lines go.
    /// </summary>
    public static class Log
    {
        public static void Info(string format, params object[] args)
        {
            Trace.TraceInformation(Format(format, args));
        }

        public static void Info(Exception exception, string format, params object[] args)
        {
            Trace.TraceInformation(Format(exception, format, args));
        }

        public static void Debug(string format, params object[] args)
        {
            Trace.WriteLine(Format(format, args), "Debug");
        }

        public static void Debug(Exception exception, string format, params object[] args)
        {
            Trace.WriteLine(Format(exception, format, args), "Debug");
        }

        public static void Error(string format, params object[] args)
        {
            Trace.TraceError(Format(format, args));
        }

        public static void Error(Exception exception, string format, params object[] args)
        {
            Trace.TraceError(Format(exception, format, args));
        }

        /// <summary>
        /// A message without arguments is written as it is, so braces in it need no escaping.
        /// </summary>
        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }

        private static string Format(Exception exception, string format, object[] args)
        {
            return Format(format, args) + Environment.NewLine + exception;
        }
    }
}
