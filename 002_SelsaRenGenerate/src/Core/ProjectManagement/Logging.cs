/*
 * Points the shared logger at the product's log folder and file name, switches its level off and
 * caps the log size.
 */
using SelsaRen.Generate.ViewModel.Common;

namespace SelsaRen.Generate.Core.ProjectManagement
{
    public static class Logging
    {
        //defines the log file and its characteristics
        public static void InitializeLogging()
        {
            SelsaRen.Common.Logging.Logger.LogFolder = GenerateCommon.Instance.LogFolder;
            SelsaRen.Common.Logging.Logger.LogFileName = GenerateCommon.Instance.ProductNameNoSpace + ".log";
            SelsaRen.Common.Logging.Logger.Level = SelsaRen.Common.Logging.LoggingLevel.Off;
            // 10485760 is 10 × 1024 × 1024 bytes.
            SelsaRen.Common.Logging.Logger.MaxLogSize = 10485760;//10MB
        }
    }
}
