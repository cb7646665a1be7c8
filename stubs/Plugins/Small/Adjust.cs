// Stands in for the Adjust SDK: a plain tracker that only prints its start.
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Production
    }

    public enum AdjustLogLevel
    {
        Suppress
    }

    public class AdjustConfig
    {
        internal readonly string appToken;
        internal readonly AdjustEnvironment environment;
        internal AdjustLogLevel? logLevel;

        /// <summary>
        /// allowSuppressLogLevel is ignored here; in the Adjust SDK a Suppress log level takes
        /// effect only when that flag is true, but here setLogLevel(Suppress) always silences the
        /// print.
        /// </summary>
        public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
        {
            this.appToken = appToken;
            this.environment = environment;
        }

        public void setLogLevel(AdjustLogLevel logLevel)
        {
            this.logLevel = logLevel;
        }
    }

    public class Adjust : MonoBehaviour
    {
        public static void start(AdjustConfig adjustConfig)
        {
            if (adjustConfig.logLevel != AdjustLogLevel.Suppress)
            {
                Debug.Log("Adjust: start " + adjustConfig.appToken + " (" + adjustConfig.environment + ")");
            }
        }
    }
}
