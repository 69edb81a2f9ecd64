using System;
using log4net;
using System.Configuration;
using System.IO;
using System.Text;

namespace LRDisplay
{
    /// <summary>
    /// Sends log output to a size-rolled file next to the user config file, with a memory appender
    /// alongside it.
    /// </summary>
    public class logger
    {
        public static void Setup()
        {
            System.Configuration.Configuration appConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);

            // form a filename for the log in the user configuration directory
            StringBuilder logFilename = new StringBuilder();
            // The config path ends in a version folder; the loop below strips characters back to
            // the last directory separator so the log sits one folder up.
            logFilename.Append(appConfig.FilePath.Replace(Path.DirectorySeparatorChar + "user.config", ""));

            // Find the directory separator of the end of the path
            for (int pathPointer = logFilename.Length - 1; pathPointer > 0; pathPointer -= 1)
            {
                if (logFilename[pathPointer] == Path.DirectorySeparatorChar) { break; }
                logFilename.Remove(logFilename.Length - 1, 1);
            }

            logFilename.Append("LRDisplayLog.txt");

            var hierarchy = (log4net.Repository.Hierarchy.Hierarchy)LogManager.GetRepository();

            var patternLayout = new log4net.Layout.PatternLayout();
            patternLayout.ConversionPattern = "%date [%thread] %-5level- %message%newline%exception";
            patternLayout.ActivateOptions();

            var roller = new log4net.Appender.RollingFileAppender();
            roller.AppendToFile = true;
            roller.File = logFilename.ToString();
            roller.Layout = patternLayout;
            // Up to five 10MB backups are kept besides the live file, so at most about 60MB of
            // log.
            roller.MaxSizeRollBackups = 5;
            roller.MaximumFileSize = "10MB";
            roller.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Size;
            roller.StaticLogFileName = true;
            roller.ActivateOptions();
            hierarchy.Root.AddAppender(roller);

            var memory = new log4net.Appender.MemoryAppender();
            memory.ActivateOptions();
            hierarchy.Root.AddAppender(memory);

            // configure the logger so that .Info and above is recorded, not .Debug and above
            hierarchy.Root.Level = log4net.Core.Level.Info;
            // Without Configured set, log4net treats the repository as unconfigured and drops
            // events.
            hierarchy.Configured = true;
        }
    }
}
