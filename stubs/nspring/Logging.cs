// Stand-in for NSpring.Logging: a file logger. The path pattern's {weekday} becomes the day's name (one file per
// weekday, appended to); the format's {timestamp} {threadid} {levelname} {message} are filled per line; messages below
// Level are dropped; lines are flushed after AutoFlushInterval milliseconds, or at once for an exception when
// IsExceptionAutoFlushEnabled. Logging before Open or after Close writes nothing.
using System;
using System.IO;
using System.Threading;

namespace NSpring.Logging
{
    public sealed class Level
    {
        public static readonly Level All = new Level("All", 0), Verbose = new Level("Verbose", 1), Debug = new Level("Debug", 2),
            Info = new Level("Info", 3), Warning = new Level("Warning", 4), Exception = new Level("Exception", 5);
        static readonly Level[] s_levels = { All, Verbose, Debug, Info, Warning, Exception };

        public readonly string Name;
        public readonly int Priority;
        Level(string name, int priority) { Name = name; Priority = priority; }

        /// <summary>The level of that name (case ignored), null for any other.</summary>
        public static Level GetLevel(string name)
        {
            return Array.Find(s_levels, l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
        }
        public override string ToString() { return Name; }
    }

    public class Logger
    {
        readonly string m_pathPattern, m_format;
        readonly object m_lock = new object();
        StreamWriter m_writer;
        string m_path;
        DateTime m_lastFlush = DateTime.Now;

        public bool IsExceptionAutoFlushEnabled { get; set; }
        public int AutoFlushInterval { get; set; }
        public bool IsContextEnabled { get; set; }
        /// <summary>The threshold; null logs everything.</summary>
        public Level Level { get; set; }

        Logger(string pathPattern, string format) { m_pathPattern = pathPattern; m_format = format; Level = Level.All; }

        public static Logger CreateFileLogger(string filePath, string format) { return new Logger(filePath, format); }

        public void Open() { lock (m_lock) { m_path = ""; } }

        public void Close()
        {
            lock (m_lock)
            {
                if (m_writer != null)
                    m_writer.Dispose();
                m_writer = null;
                m_path = null;
            }
        }

        public void Log(Level level, string message) { Log(level, message, null); }

        /// <summary>With IsContextEnabled the context follows the message in brackets.</summary>
        public void Log(Level level, string message, string context)
        {
            if (Level != null && level.Priority < Level.Priority)
                return;
            if (IsContextEnabled && !string.IsNullOrEmpty(context))
                message += " [" + context + "]";
            lock (m_lock)
            {
                if (m_path == null)
                    return;
                string path = m_pathPattern.Replace("{weekday}", DateTime.Now.DayOfWeek.ToString());
                if (Path.DirectorySeparatorChar != '\\')
                    path = path.Replace('\\', Path.DirectorySeparatorChar);
                if (path != m_path)
                {
                    if (m_writer != null)
                        m_writer.Dispose();
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                    m_writer = new StreamWriter(path, true);
                    m_path = path;
                }
                m_writer.Write(m_format.Replace("{timestamp}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"))
                    .Replace("{threadid}", Thread.CurrentThread.ManagedThreadId.ToString()).Replace("{levelname}", level.Name)
                    .Replace("{message}", message) + "\n");
                if ((IsExceptionAutoFlushEnabled && level == Level.Exception) || (DateTime.Now - m_lastFlush).TotalMilliseconds >= AutoFlushInterval)
                {
                    m_writer.Flush();
                    m_lastFlush = DateTime.Now;
                }
            }
        }
    }
}
