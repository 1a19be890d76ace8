// The example host: does the host front end's part for the plug-in and no more. It opens the main
// window, creates the plug-in, inits and shows it, then runs one typed command a line on the UI
// thread. Its command line may set the host's settings: --skinName, --language, --defaultw,
// --defaulth, --xOffset, --yOffset VALUE, and --advanced.
namespace ExampleHost
{
    using centrafuse.Plugins;
    using System;
    using System.Threading;
    using System.Windows.Forms;

    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--advanced")
                {
                    CFHost.showAdvancedSettings = true;
                }
                else
                {
                    CFHost.settings[(CF_ConfigSettings)Enum.Parse(typeof(CF_ConfigSettings), args[i].TrimStart('-'))] = args[++i];
                }
            }
            Form main = new Form();
            HelloWorld.HelloWorld plugin = new HelloWorld.HelloWorld();
            plugin.MainForm = main;
            plugin.CF_pluginInit();
            main.Text = plugin.CF_pluginDisplayName;
            main.Shown += delegate
            {
                plugin.CF_pluginShow();
                new Thread(delegate ()
                {
                    string line;
                    while ((line = Console.ReadLine()?.Trim()) != null && line != "close")
                    {
                        string[] words = line.Split(new char[] { ' ' }, line.StartsWith("command") ? 4 : 3);
                        main.Invoke(new MethodInvoker(delegate { Run(plugin, words); main.Text = plugin.CF_pluginDisplayName; }));
                    }
                    main.Invoke(new MethodInvoker(delegate { plugin.CF_pluginClose(); main.Close(); }));
                }) { IsBackground = true }.Start();
            };
            Application.Run(main);
        }

        private static void Run(HelloWorld.HelloWorld plugin, string[] words)
        {
            string[] p = new string[3];
            Array.Copy(words, 1, p, 0, Math.Min(3, words.Length - 1));
            switch (words[0])
            {
                case "show": plugin.CF_pluginShow(); break;
                case "setup": Console.WriteLine(plugin.CF_pluginShowSetup()); break;
                case "pause": plugin.CF_pluginPause(); break;
                case "resume": plugin.CF_pluginResume(); break;
                case "command": plugin.CF_pluginCommand(p[0], p[1], p[2]); break;
                case "data": Console.WriteLine(plugin.CF_pluginData(p[0], p[1])); break;
                case "langskin": plugin.CF_pluginUpdateLanguageSkin(p[0], p[1]); break;
                default: Console.WriteLine("commands: show, setup, pause, resume, command C P1 P2, data C P, langskin LANG SKIN, close"); break;
            }
        }
    }
}
