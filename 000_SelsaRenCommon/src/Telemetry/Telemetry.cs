// Stand-in for the maker's telemetry service, which cannot be reached here: every event is recorded in the
// application's log (SelsaRen.Common.Logging.Logger) and nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;
using SelsaRen.Common.Logging;

namespace SelsaRen.Common.ReactiveTelemetry
{
    public class Telemetry
    {
        /// <summary>
        /// Created once, when the class is first used; every caller of Instance gets this same
        /// object, so IsStarted is one flag for the whole process.
        /// </summary>
        private static readonly Telemetry s_instance = new Telemetry();

        public static Telemetry Instance
        {
            get { return s_instance; }
        }

        public bool IsStarted { get; private set; }

        /// <summary>
        /// Only logs the activation state; options is never read and IsStarted is left unchanged.
        /// </summary>
        public void Initialize(string activationState, object options)
        {
            Logger.Info("Telemetry: initialized ({0})", activationState);
        }

        public void Start(bool isCli)
        {
            IsStarted = true;
            Logger.Info("Telemetry: started ({0})", isCli ? "command line" : "window");
        }

        public void Stop()
        {
            IsStarted = false;
            Logger.Info("Telemetry: stopped");
        }

        /// <summary>
        /// Logs only the exception's type name, without message or stack trace; a null exception
        /// makes GetType throw.
        /// </summary>
        public void Exception(Exception exception)
        {
            Logger.Info("Telemetry: exception {0}", exception.GetType().FullName);
        }

        public void FeatureClick(string category, string name, Dictionary<string, string> data)
        {
            // Pairs follow a space as key=value joined by ", ", e.g. {a:1, b:2} gives " a=1, b=2";
            // null data adds nothing.
            Logger.Info("Telemetry: feature {0}/{1}{2}", category, name,
                data == null ? string.Empty : " " + string.Join(", ", data.Select(p => p.Key + "=" + p.Value)));
        }
    }
}
