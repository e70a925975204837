/*
 * Appends one timed line per call to a text file; the server keeps one as its trace log.
 */
using System;
using System.IO;

namespace Solrofen.Utils
{
    public class Logger
    {
        private readonly string _path;
        private readonly Object _lock = new Object();

        public Logger(string path)
        {
            _path = path;
        }

        public void Info(string msg) { Write("INFO", msg); }
        public void Debug(string msg) { Write("DEBUG", msg); }
        public void Error(string msg) { Write("ERROR", msg); }

        private void Write(string level, string msg)
        {
            lock (_lock)
            {
                File.AppendAllText(_path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + msg + Environment.NewLine);
            }
        }
    }
}
