/*
 * Sends the app's logging from each interface the class implements into NLog, which writes every
 * level to Tornevel.log in the app data folder and hands Error-level events to Sentry.
 * ConfigureLogger installs those targets and should run before other calls. Until it runs, events
 * go to whatever NLog configuration is already active. The Write* methods attach the caller
 * location, the app start and last sync times and the shared DefaultlogItems as event properties,
 * and refresh the Sentry scope before logging. Sentry's before-send hook counts exceptions per key
 * in ExceptionCountDictionary and drops repeats once a count is high enough.
 */
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Shared.Common;
using EvbeVo.v2.Shared.Common.Models;
using Caliburn.Micro;
using NLog;
using NLog.Config;
using NLog.Layouts;
using Sentry;
using Sentry.NLog;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace EvbeVo.v2.Client.BusinessLogic.Implementations
{
    public class LogHelper : Splat.ILogger, IAPKLogger, ILog, IErrorHandler
    {
        public Splat.LogLevel Level { get; }
        /// <summary>
        /// Reassigned by ConfigureLogger after the factory is rebuilt. Warn and Error(Exception)
        /// log through it, while the Write* methods ask NLog for a logger named after the calling
        /// member.
        /// </summary>
        Logger logger = NLog.LogManager.GetLogger("global");
        /// <summary>
        /// Time of the last WriteWarning or WriteDebug call. WriteError and WriteTrace leave it
        /// unchanged, so TimeSinceLastLogline only measures gaps between warnings and debug lines.
        /// </summary>
        DateTimeOffset LastLogDT = DateTimeOffset.UtcNow;

        /// <summary>
        /// Keyed by a processing exception's AlternateKey, or by the exception message otherwise.
        /// The before-send hook fills it and reads the counts to decide which events to drop.
        /// </summary>
        public Dictionary<string, LogDetail> ExceptionCountDictionary { get; } = [];
        /// <summary>
        /// Each entry is copied into every WriteError, WriteWarning and WriteDebug event as a
        /// property. ConfigureScope reads the Licentie, volledigeNaam and AndroidVersion keys from
        /// it.
        /// </summary>
        public Dictionary<string, string> DefaultlogItems { get; set; } = [];

        /// <summary>
        /// Replaces the NLog configuration with two targets: Sentry for Error and above, and a file
        /// target for every level. Any exception thrown while building or installing the
        /// configuration is swallowed, so a failure leaves the previous configuration in place.
        /// </summary>
        public void ConfigureLogger(string subjectLine, string user)
        {
            try
            {
                LoggingConfiguration config = new();
                config.AddSentry(o =>
                {
                    o.Release = "EvbeVo@" + Xamarin.Essentials.VersionTracking.CurrentVersion;
                    o.ReportAssembliesMode = ReportAssembliesMode.None;
                    o.RequestBodyCompressionBuffered = true;
                    o.RequestBodyCompressionLevel = System.IO.Compression.CompressionLevel.Optimal;
                    o.SendDefaultPii = true;
                    // Lower levels still reach the file target; only Error and Fatal become Sentry
                    // events.
                    o.MinimumEventLevel = NLog.LogLevel.Error;
                    o.User = new SentryNLogUser
                    {
                        Username = new SimpleLayout(user)
                    };
                    // Runs for each Sentry event. It counts the event under its key and returns
                    // null to drop it.
                    o.SetBeforeSend((sentryEvent, hint) =>
                    {
                        if (sentryEvent.Exception != null)
                        {
                            object? processData = null;
                            TornevelProcessingException? processingEx = null;
                            if (sentryEvent.Exception is TornevelProcessingException iProcessingEx)
                            {
                                processingEx = iProcessingEx;
                                processData = processingEx.Processing;
                            }
                            // The same key expression is used for lookup, update and insert, so
                            // all occurrences of one exception share a single counter.
                            if (ExceptionCountDictionary.TryGetValue(processingEx?.AlternateKey ?? sentryEvent.Exception.Message, out var ldet))
                            {
                                ldet.Counter++;
                                ldet.Data = processData;
                                ExceptionCountDictionary[processingEx?.AlternateKey ?? sentryEvent.Exception.Message] = ldet;
                            }
                            else
                                ExceptionCountDictionary.Add(processingEx?.AlternateKey ?? sentryEvent.Exception.Message, new LogDetail(1, processData));
                            // For a key seen before, the counter here already includes this event.
                            // For a plain exception, occurrences 1 to 4 pass, and the fifth one
                            // (counter 5) and later are dropped. A message naming the Syncfusion
                            // combo box also enters this branch.
                            if (ldet.Counter >= 5 || sentryEvent.Exception.Message.Contains("Syncfusion.Android.ComboBox.SfComboBox"))
                            {
                                // A processing exception is still sent while its count is at most
                                // 100, so the 101st and later repeats are dropped.
                                if (processingEx != null && ldet.Counter <= 100)
                                {
                                    return sentryEvent;
                                }
                                return null;
                            }
                        }
                        return sentryEvent;
                    });
                    o.Dsn = "https://YOUR_PUBLIC_KEY@sentry.io/YOUR_PROJECT_ID";
                    o.Environment = "Production";
                    // There is no Sentry project to send to here: events end after the counting
                    // above and nothing leaves the device.
                    o.Transport = new NoSendTransport();
                });
                // Tornevel.log in the app's files: the file that the support menu's "Send log file" sends.
                config.AddRuleForAllLevels(new NLog.Targets.FileTarget("logfile") { FileName = System.IO.Path.Combine(FileSystem.AppDataDirectory, "Tornevel.log") });
                // Pending events are flushed before the old factory is disposed so they are
                // written under the old configuration. The logger is then fetched again because
                // the previous instance belonged to the disposed factory.
                logger.Factory.Flush();
                logger.Factory.Dispose();
                logger = NLog.LogManager.GetLogger("global");
                logger.Factory.Configuration = config;
                logger.Factory.Flush();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Sentry's transport for this build: it takes each envelope and sends it nowhere.
        /// </summary>
        private class NoSendTransport : Sentry.Extensibility.ITransport
        {
            public System.Threading.Tasks.Task SendEnvelopeAsync(Sentry.Protocol.Envelopes.Envelope envelope, System.Threading.CancellationToken cancellationToken = default)
            {
                return System.Threading.Tasks.Task.CompletedTask;
            }
        }

        public void Flush()
        {
            logger.Factory.Flush();
        }

        /// <summary>
        /// Becomes true only once a licence other than "UNKWN" has been applied. Until then every
        /// Write call runs the scope setup again, so a licence that arrives later is still picked
        /// up.
        /// </summary>
        bool _scopeConfigured = false;
        /// <summary>
        /// Sets the Sentry user and the Licentie tag only when both Licentie and volledigeNaam are
        /// present. Device tags are added whenever AndroidVersion is present.
        /// </summary>
        void ConfigureScope()
        {
            if (_scopeConfigured)
                return;
            SentrySdk.ConfigureScope(scope =>
            {
                if (DefaultlogItems.ContainsKey("Licentie") && DefaultlogItems.ContainsKey("volledigeNaam"))
                {
                    var user = new SentryUser
                    {
                        Username = DefaultlogItems["Licentie"] + ": " + DefaultlogItems["volledigeNaam"]
                    };
                    user.Other ??= new Dictionary<string, string>();
                    user.Other.Add("Licentie", DefaultlogItems["Licentie"]);
                    scope.SetTag("Licentie", DefaultlogItems["Licentie"]);
                    scope.User = user;
                    scope.Level = SentryLevel.Error;
                    if (DefaultlogItems["Licentie"] != "UNKWN")
                        _scopeConfigured = true;
                }
                if (DefaultlogItems.ContainsKey("AndroidVersion"))
                {
                    scope.SetTag("AndroidVersion", DefaultlogItems["AndroidVersion"]);
                    scope.SetTag("DeviceManufacturer", Xamarin.Essentials.DeviceInfo.Manufacturer);
                    scope.SetTag("DeviceModel", Xamarin.Essentials.DeviceInfo.Model);
                }
            });
        }
        /// <summary>
        /// Builds an Error event carrying the exception text and caller location and logs it under
        /// a logger named after the caller. Every failure inside is swallowed, so logging an error
        /// never throws back to the caller.
        /// </summary>
        public void WriteError<T>(T ex, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) where T : Exception
        {
            try
            {
                LogEventInfo lei = new(NLog.LogLevel.Error, memberName, ex?.ToString());
                lei.Properties.Add("FullPath", $"{sourceFilePath}:{memberName}:{sourceLineNumber}");
                // Each lookup has its own try so that a missing service or user config skips only
                // that property. The rest of the event is still logged.
                try
                { lei.Properties.Add("ApplicationStartDateTime", IoC.Get<IStateManager>().ApplicationStartDateTime); }
                catch (Exception)
                { }
                try
                { lei.Properties.Add("LastSyncDateTime", IoC.Get<ISyncService>().UserConfig?.LastSyncDateTime); }
                catch (Exception)
                { }

                // Properties.Add throws on a key that is already present, such as FullPath. That
                // exception is caught by the outer catch here, and the event is then not logged.
                DefaultlogItems.ForEach(c =>
                {
                    lei.Properties.Add(c.Key, c.Value);
                });
                // The scope level is set on every call because the scope is shared. The last
                // Write* call decides the level of the next event.
                ConfigureScope();
                SentrySdk.ConfigureScope(scope =>
                {
                    scope.Level = SentryLevel.Error;
                });

                lei.Exception = ex;
                NLog.LogManager.GetLogger(memberName).Error(lei);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the same properties as WriteError plus TimeSinceLastLogline. This method has no
        /// outer catch, so a duplicate property key or a null value throws to the caller.
        /// </summary>
        public void WriteWarning<T>(T wa, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            LogEventInfo lei = new(NLog.LogLevel.Warn, memberName, wa.ToString());
            lei.Properties.Add("FullPath", $"{sourceFilePath}:{memberName}:{sourceLineNumber}");
            try
            { lei.Properties.Add("ApplicationStartDateTime", IoC.Get<IStateManager>().ApplicationStartDateTime); }
            catch (Exception)
            { }
            try
            { lei.Properties.Add("LastSyncDateTime", IoC.Get<ISyncService>().UserConfig?.LastSyncDateTime); }
            catch (Exception)
            { }
            // Milliseconds since the previous warning or debug line. For example, a debug line at
            // 10:00:00.000 followed by a warning at 10:00:00.250 records 250.
            lei.Properties.Add("TimeSinceLastLogline", DateTimeOffset.UtcNow.Subtract(LastLogDT).TotalMilliseconds);
            DefaultlogItems.ForEach(c =>
            {
                lei.Properties.Add(c.Key, c.Value);
            });

            ConfigureScope();
            SentrySdk.ConfigureScope(scope =>
            {
                scope.Level = SentryLevel.Warning;
            });
            // Updated before logging, so the next WriteWarning or WriteDebug measures its gap from
            // this call.
            LastLogDT = DateTimeOffset.UtcNow;
            NLog.LogManager.GetLogger(memberName).Warn(lei);
        }

        /// <summary>
        /// Same steps as WriteWarning at Debug level, with the same throw-through behaviour for
        /// duplicate keys.
        /// </summary>
        public void WriteDebug<T>(T de, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            LogEventInfo lei = new(NLog.LogLevel.Debug, memberName, de.ToString());
            lei.Properties.Add("FullPath", $"{sourceFilePath}:{memberName}:{sourceLineNumber}");
            try
            { lei.Properties.Add("ApplicationStartDateTime", IoC.Get<IStateManager>().ApplicationStartDateTime); }
            catch (Exception)
            { }
            try
            { lei.Properties.Add("LastSyncDateTime", IoC.Get<ISyncService>().UserConfig?.LastSyncDateTime); }
            catch (Exception)
            { }
            lei.Properties.Add("TimeSinceLastLogline", DateTimeOffset.UtcNow.Subtract(LastLogDT).TotalMilliseconds);
            DefaultlogItems.ForEach(c =>
            {
                lei.Properties.Add(c.Key, c.Value);
            });

            ConfigureScope();
            SentrySdk.ConfigureScope(scope =>
            {
                scope.Level = SentryLevel.Debug;
            });
            LastLogDT = DateTimeOffset.UtcNow;
            NLog.LogManager.GetLogger(memberName).Debug(lei);
        }

        /// <summary>
        /// Goes straight to NLog, with no extra properties and no Sentry scope change.
        /// </summary>
        public void WriteTrace<T>(T de, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            NLog.LogManager.GetLogger(memberName).Trace(de);
        }

        public void Info(string format, params object[] args)
        {
        }

        public void Warn(string format, params object[] args)
        {
            logger.Warn(format, args);
        }

        /// <summary>
        /// Logs through the shared "global" logger without the caller or default properties that
        /// the Write* methods add.
        /// </summary>
        public void Error(Exception exception)
        {
            SentrySdk.ConfigureScope(scope =>
            {
                scope.Level = SentryLevel.Error;
            });
            logger.Error(exception);
        }

        public void HandleError(Exception ex)
        {
            Error(ex);
        }

        /// <summary>
        /// Splat levels map onto the Write* methods. Info is written as Debug, and Error and Fatal
        /// wrap the message in a new Exception so it goes through WriteError. Because the call is
        /// made from here, the recorded member name is "Write" and the path points to this file
        /// rather than to the original caller.
        /// </summary>
        public void Write(string message, Splat.LogLevel logLevel)
        {
            switch (logLevel)
            {
                case Splat.LogLevel.Debug:
                default:
                    WriteDebug(message);
                    break;
                case Splat.LogLevel.Info:
                    WriteDebug(message);
                    break;
                case Splat.LogLevel.Warn:
                    WriteWarning(message);
                    break;
                case Splat.LogLevel.Error:
                    WriteError(new Exception(message));
                    break;
                case Splat.LogLevel.Fatal:
                    WriteError(new Exception(message));
                    break;
            }
        }

        /// <summary>
        /// For Debug, Info and Warn only the message is written and the exception is not logged.
        /// Error and Fatal log the exception and drop the message.
        /// </summary>
        public void Write(Exception exception, string message, Splat.LogLevel logLevel)
        {
            switch (logLevel)
            {
                case Splat.LogLevel.Debug:
                default:
                    WriteDebug(message);
                    break;
                case Splat.LogLevel.Info:
                    WriteDebug(message);
                    break;
                case Splat.LogLevel.Warn:
                    WriteWarning(message);
                    break;
                case Splat.LogLevel.Error:
                    WriteError(exception);
                    break;
                case Splat.LogLevel.Fatal:
                    WriteError(exception);
                    break;
            }
        }

        /// <summary>
        /// The Type argument is ignored in this overload and the next one.
        /// </summary>
        public void Write(string message, Type type, Splat.LogLevel logLevel)
        {
            Write(message, logLevel);
        }

        public void Write(Exception exception, string message, Type type, Splat.LogLevel logLevel)
        {
            Write(exception, message, logLevel);
        }
    }
}
