// The stand-in for the host's plug-in SDK (namespace centrafuse.Plugins): its error and module
// logs, and the host's own strings. The host and its SDK can't be had; this is written from the
// plug-in's calls alone.
namespace centrafuse.Plugins
{
    using System;
    using System.IO;

    public static class CFTools
    {
        public static void writeError(string message, string stackTrace = null)
        {
            Console.Error.WriteLine((stackTrace == null) ? message : message + Environment.NewLine + stackTrace);
        }

        public static void writeModuleLog(string message, string path)
        {
            File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
        }
    }

    /// <summary>
    /// The host's own strings, from the language file that the stand-in ships.
    /// </summary>
    public static class LanguageReader
    {
        private static readonly ConfigReader strings = new ConfigReader(new StreamReader(typeof(LanguageReader).Assembly.GetManifestResourceStream("HostLanguage.xml")));

        public static string getText(string xpath)
        {
            return strings.readPluginField(xpath);
        }
    }
}
