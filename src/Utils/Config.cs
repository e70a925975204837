/*
 * Settings read from the program's config file (App.config): the address and port the server
 * listens on, whether the phone pages need the session key, and the folder of the trace log.
 * Host also gives the registry and Program Files lookups that Browsers uses.
 */
using System;
using System.Configuration;
using System.IO;
using Microsoft.Win32;

namespace Solrofen.Utils
{
    public class Config
    {
        public const string Protocol = "http://";
        public static int Port = int.Parse(ConfigurationManager.AppSettings["Port"]);
        public static bool Security = bool.Parse(ConfigurationManager.AppSettings["Security"]);
        public static string Local = Path.GetDirectoryName(typeof(Config).Assembly.Location);
    }

    public class Host
    {
        public static string IP = ConfigurationManager.AppSettings["IP"];
        public static string PROGRAM_FILES = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

        /// <summary>
        /// A missing key or value gives string.Empty.
        /// </summary>
        public static string ReadRegistry(string key, string name)
        {
            object value = Registry.GetValue(key, name, null);
            return value == null ? string.Empty : value.ToString();
        }
    }
}
