/*
 * Factories that give each work a logger. One returns a null logger. One builds a log file named
 * from the current time inside a fixed directory. The default one follows COFETools.RootLogPath,
 * switching to and creating the new directory when that path changes.
 */
using System;
using System.IO.Tools;
using System.IO;

namespace NorvaVia.IO.COFE.Work {
    public interface IWorkLoggerFactory {
        IWorkLogger CreateWorkLogger(IWork work);
    }

    public class NullWorkLoggerFactory : IWorkLoggerFactory {

        public NullWorkLoggerFactory() {
        }

        #region IWorkLoggerFactory Members

        /// <summary>
        /// Each call returns a new NullWorkLogger, whatever work is passed.
        /// </summary>
        public virtual IWorkLogger CreateWorkLogger(IWork work) {
            return new NullWorkLogger();
        }

        #endregion
    }

    public class FileWorkLoggerFactory : IWorkLoggerFactory {
        /// <summary>
        /// The format renders the time down to ten-thousandths of a second and adds .txt. Loggers
        /// created within the same ten-thousandth therefore get the same file name.
        /// </summary>
        private static string _defaultLogFileNameFormat = "{0:yyyyMMddHHmmssffff}.txt";
        private string _directoryPath;
        private string _logFileNameFormat = _defaultLogFileNameFormat;

        public FileWorkLoggerFactory(string directoryPath, string logFileNameFormat) {
            _directoryPath = directoryPath;
            _logFileNameFormat = logFileNameFormat;
            // The directory is created up front so that loggers can write their files into it.
            if (!Directory.Exists(directoryPath)) Directory.CreateDirectory(directoryPath);
        }

        public FileWorkLoggerFactory(string directoryPath)
            : this(directoryPath, _defaultLogFileNameFormat) {
        }

        #region IWorkLoggerFactory Members

        public virtual IWorkLogger CreateWorkLogger(IWork work) {
            // DateTime.Now is argument 0, so a custom format needs {0} for its names to vary.
            string logPath = string.Format(_logFileNameFormat, DateTime.Now);
            return new FileWorkLogger(Path.Combine(_directoryPath, logPath));
        }

        #endregion
        public string LogDirectoryPath {
            get { return _directoryPath; }
            // The setter is protected so that a subclass can move the directory, as
            // DefaultWorkLoggerFactory does.
            protected set { _directoryPath = value; }
        }

        public string LogFileNameFormat {
            get { return _logFileNameFormat; }
            protected set { _logFileNameFormat = value; }
        }
    }

    public class DefaultWorkLoggerFactory : FileWorkLoggerFactory {
        public DefaultWorkLoggerFactory() : base(COFETools.RootLogPath) { }

        public override IWorkLogger CreateWorkLogger(IWork work) {
            // RootLogPath is read on every call because it can differ from the path fixed in the
            // constructor. The directory is switched and created before the base class builds the
            // file path.
            if (COFETools.RootLogPath != this.LogDirectoryPath) {
                LogDirectoryPath = COFETools.RootLogPath;
                if (!Directory.Exists(LogDirectoryPath))
                    Directory.CreateDirectory(LogDirectoryPath);
            }
            return base.CreateWorkLogger(work);
        }

    }

}
