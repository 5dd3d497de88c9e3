using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    /// <summary>
    /// The app's logger (LogHelper): writes to the log targets and is the central error handler.
    /// </summary>
    public interface IAPKLogger : IErrorHandler
    {
        /// <summary>
        /// Per exception key: how often it occurred and the data last seen with it.
        /// </summary>
        Dictionary<string, LogDetail> ExceptionCountDictionary { get; }

        /// <summary>
        /// Items written with every log entry (licence, engineer, device, version).
        /// </summary>
        Dictionary<string, string> DefaultlogItems { get; set; }

        void ConfigureLogger(string subjectLine, string user);

        void Flush();

        void WriteError<T>(T ex, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) where T : Exception;

        void WriteWarning<T>(T wa, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0);

        void WriteDebug<T>(T de, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0);

        void Error(Exception exception);

        void Write(string message, Splat.LogLevel logLevel);
    }
}
