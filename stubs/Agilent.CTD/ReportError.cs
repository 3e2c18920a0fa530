// Stand-in for the calibration library's error reporting: an error condition is an exception
// with a severity and the name of its source, and a reporter keeps the list of the ones reported.
using System;
using System.Collections.Generic;

namespace Agilent.CTD.Calibration
{
    public enum ErrorEnumeration
    {
        Error = 1,
    }

    public class ErrorCondition : Exception
    {
        public ErrorCondition(string message, ErrorEnumeration severity, string source) : base(message)
        {
            Severity = severity;
            Source = source;
        }

        public ErrorEnumeration Severity { get; }
    }

    /// <summary>
    /// The reported conditions; the bridge adds to it through a(ErrorCondition) as well as Add.
    /// </summary>
    public class ErrorList : List<ErrorCondition>
    {
        public void a(ErrorCondition error) => Add(error);
    }

    public class ReportError
    {
        readonly ErrorList errors = new ErrorList();

        public ErrorList GetErrorList() => errors;

        /// <summary>The same list as GetErrorList, under the name the bridge's catch blocks call.</summary>
        public ErrorList a() => errors;
    }
}
