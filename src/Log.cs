/*
 * Writes caught exceptions to the trace listeners, optionally with caller-formatted context text.
 */
using System;
using System.Diagnostics;

namespace EDEKDLL
{
    static class Log
    {
        public static void Exception(Exception exception)
        {
            Trace.WriteLine(exception);
        }

        public static void Exception(Exception exception, string format, params object[] args)
        {
            // In this two-string Trace.WriteLine overload, the formatted context is the category,
            // printed before the exception text.
            Trace.WriteLine(helper.Substitute("{0}{1}", exception), helper.Substitute(format, args));
        }
    }
}
