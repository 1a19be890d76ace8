/*
 * Xunit tests for the HelloWorld plug-in, run one at a time because they share the process's
 * current folder, Console output and the static CFHost settings and mouse hook delegate. The
 * constructor resets that shared state and Dispose undoes it. Start edits the config XML before
 * the plug-in is inited. Results are read back from four places: the config file (Config), the
 * CF_systemCommand lines printed to the captured Console (Commands), the log file, and the child
 * processes (Running). Tests on the UI thread wait with Until, which pumps messages. Modal dialogs
 * are answered by Answer's timer, which must be queued before the call that blocks.
 */
using centrafuse.Plugins;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using Plugin = HelloWorld.HelloWorld;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HelloWorldTests
{
    /// <summary>
    /// Each test joins the plug-in as the host does (created, MainForm set, CF_pluginInit, then the
    /// entry point), in the work folder that test.sh lays out, from a clean config as a first
    /// install, with the host's default settings. Results are read from the config, the log and the host's actions.
    /// </summary>
    public class PluginTests : IDisposable
    {
        /// <summary>
        /// The program path comes from the environment, so the tests start whatever NAVIGATION
        /// names; NavConfig holds key and value pairs for Start.
        /// </summary>
        private static readonly string Nav = Environment.GetEnvironmentVariable("NAVIGATION");
        private static readonly string[] NavConfig = { "_iGO8_EXE_PATH", Nav, "_iGO8_WND_NAME", "Navigation" };
        private const string LanguageFile = "plugins\\HelloWorld\\Languages\\English.xml";
        private readonly StringWriter output = new StringWriter();
        private readonly TextWriter console = Console.Out;
        private Plugin plugin;

        public PluginTests()
        {
            // Config and log are deleted so every test starts as a first install, and the
            // plug-in's constructor writes the defaults again.
            Directory.SetCurrentDirectory(Environment.GetEnvironmentVariable("WORK_FOLDER"));
            File.Delete(ConfigFile);
            File.Delete(LogFile);
            // The cast by index relies on CF_ConfigSettings listing skinName, language, defaultw,
            // defaulth, xOffset, yOffset in this order. The reset is needed because
            // CFHost.settings is static and earlier tests change it.
            string[] defaults = { "Onyx WS Night", "English", "800", "480", "0", "0" };
            for (int i = 0; i < defaults.Length; i++)
            {
                CFHost.settings[(CF_ConfigSettings)i] = defaults[i];
            }
            CFHost.showAdvancedSettings = false;
            // A second skin and a language file without a display name, beside the shipped ones.
            string skin = "plugins\\HelloWorld\\Skins\\Onyx WS Night", night = "plugins\\HelloWorld\\Skins\\Night2";
            // Night2 copies the shipped skin's files, so it is a second valid skin. Plain.xml has
            // no display name field.
            Directory.CreateDirectory(night);
            foreach (string file in new[] { "\\skin.xml", "\\HelloWorld_off.png", "\\HelloWorld_down.png", "\\button_1.png" })
            {
                File.Copy(skin + file, night + file, true);
            }
            File.WriteAllText("plugins\\HelloWorld\\Languages\\Plain.xml", "<APPLANG />");
            // Commands are printed with Console.WriteLine, possibly from other threads, so the
            // capture is synchronized.
            Console.SetOut(TextWriter.Synchronized(output));
        }

        public void Dispose()
        {
            Console.SetOut(console);
            // Child programs still running are killed. Their Exited handlers are then given 500 ms
            // of pumped messages to run before the plug-in is closed.
            List<int> running = Running();
            if (running.Count > 0)
            {
                running.ForEach(pid => Process.GetProcessById(pid).Kill());
                Until(() => false, 500);
            }
            plugin?.CF_pluginClose();
        }

        [Fact]
        public void FirstStartWritesTheDefaultConfigAndNeverOverwritesIt()
        {
            // Constructing alone, without init, is expected to create the config file. The second
            // construction must leave a file that already exists untouched, however bare.
            new Plugin();
            Assert.Equal("Aura|English|False|||True|0|0", string.Join("|", new[] { "SKIN", "APPLANG", "LOGEVENTS", "_iGO8_EXE_PATH", "_iGO8_WND_NAME", "_iGO8_FULLSCREEN", "_iGO8_BUTTON_X", "_iGO8_BUTTON_Y" }.Select(Config)));
            File.WriteAllText(ConfigFile, "<APPCONFIG />");
            new Plugin();
            Assert.Equal("<APPCONFIG />", File.ReadAllText(ConfigFile));
        }

        [Fact]
        public void InitFollowsTheHostAndReadsTheButtonsAndTheOverlayPlace()
        {
            // With the overlay at X 100, Y 50, a press at x 99 is one pixel left of it and passes
            // through (1). A press at 148, 98 is 100 + 48 and 50 + 48, the far corner, and is
            // taken (0).
            Start("_iGO8_BUTTON_X", "100", "_iGO8_BUTTON_Y", "50");
            Assert.Equal("Onyx WS Night|English", Config("SKIN") + "|" + Config("APPLANG"));
            Assert.Equal("Hello World", plugin.CF_pluginDisplayName);
            // Fifteen controls, named BTN1 to BTN15 in order.
            Assert.Equal(Enumerable.Range(1, 15).Select(i => "BTN" + i), plugin.Controls.Cast<Control>().Select(c => c.Name));
            // The overlay is button_1.png's 48 pixels square, edges included.
            Assert.Equal(new[] { 1, 0 }, new[] { Plugin.mouse_hook_delegate(0x201, 99, 98), Plugin.mouse_hook_delegate(0x201, 148, 98) });
        }

        [Theory]
        [InlineData("Missing", "Night2", "German", "Plain", "Night2", "Plain", "DISPLAYNAME")]
        [InlineData("Missing", "Aura", "German", "French", "Onyx WS Night", "English", "Hello World")]
        [InlineData("Aura", "Aura", "French", "French", "Onyx WS Night", "English", "Hello World")]
        public void InitKeepsOrFallsBackFromSkinsAndLanguagesThatAreMissing(string hostSkin, string skin, string hostLanguage, string language, string expectedSkin, string expectedLanguage, string displayName)
        {
            // In the first row the config's Night2 and Plain exist and are kept, and the display
            // name reads as the literal DISPLAYNAME. In the others neither the config's values nor
            // the host's exist, so the shipped Onyx WS Night and English are written back.
            CFHost.settings[CF_ConfigSettings.skinName] = hostSkin;
            CFHost.settings[CF_ConfigSettings.language] = hostLanguage;
            Start("SKIN", skin, "APPLANG", language);
            Assert.Equal(expectedSkin + "|" + expectedLanguage, Config("SKIN") + "|" + Config("APPLANG"));
            Assert.Equal(displayName, plugin.CF_pluginDisplayName);
        }

        [Fact]
        public void ProgramIsNotStartedWithoutAWindowName()
        {
            // The first-install config leaves the window name empty, so only the path is set here.
            Start("_iGO8_EXE_PATH", Nav);
            plugin.CF_pluginShow();
            Assert.Empty(Running());
        }

        [Fact]
        public void ShowPlacesTheWindowAndStartsTheProgramOnce()
        {
            CFHost.settings[CF_ConfigSettings.defaultw] = "1000";
            CFHost.settings[CF_ConfigSettings.defaulth] = "600";
            CFHost.settings[CF_ConfigSettings.xOffset] = "10";
            CFHost.settings[CF_ConfigSettings.yOffset] = "20";
            // Two shows must start one program. The window takes the host's 1000 by 600 at offset
            // 10, 20, and BTN2's bounds follow SkinReader's ratios for that size.
            Start(NavConfig);
            plugin.CF_pluginShow();
            plugin.CF_pluginShow();
            Assert.Equal(new Rectangle(10, 20, 1000, 600), plugin.Bounds);
            Assert.Equal(new Rectangle(66, 540, 66, 60), plugin.Controls["BTN2"].Bounds);
            Assert.Single(Running());
        }

        [Theory]
        [InlineData("True", 805, 495, true)]
        [InlineData("False", 760, 450, true)]
        [InlineData("False", 765, 455, false)]
        public void ProgramAreaIsThePlugInInFullscreenAnd48LessOtherwiseAtAScaleOf1(string fullscreen, int x, int y, bool inside)
        {
            // At scale 1 the hook sees the pointer minus the offset 10, 20. In fullscreen the area
            // is 800 by 480, so 805, 495 is inside. Otherwise it is 752 by 432, covering x 10 to
            // 761 and y 20 to 451: 760, 450 is inside and 765, 455 is not.
            CFHost.settings[CF_ConfigSettings.xOffset] = "10";
            CFHost.settings[CF_ConfigSettings.yOffset] = "20";
            Start("_iGO8_FULLSCREEN", fullscreen);
            plugin.CF_pluginShow();
            List<Point> seen = new List<Point>();
            // The recording delegate answers 1, so the message passes and Filter returns false.
            // Only the recorded points show whether the pointer was inside.
            Plugin.mouse_hook_delegate = (msg, px, py) => { seen.Add(new Point(px, py)); return 1; };
            // PreFilterMessage reads the real pointer, so the cursor itself is moved. The
            // rectangle and scale are static, so the fresh MouseHook in Filter sees what the
            // plug-in set.
            Cursor.Position = new Point(x, y);
            Assert.False(Filter(0x200));
            Assert.Equal(inside ? new[] { new Point(x - 10, y - 20) } : new Point[0], seen);
        }

        [Fact]
        public void CommandButtonsSendTheirActionsAndLogTheirNames()
        {
            Start("LOGEVENTS", "True");
            plugin.CF_pluginShow();
            // Indexed from BTN1. BTN10 is null and skipped, since it ends the program (next test).
            // BTN8 and BTN9 also send SHOWHOME, and BTN15 is outside the list.
            string[] actions = { "SHOWTRIP", "SHOWMAP", "SHOWVIEW3D", "SHOWSECTIONS", "SHOWSPEEDOMETER", "SHOWNAVMENU", "SHOWHOME", "SHOWHOME", "SHOWHOME", null, "SHOWNAV", "ORIENTATION_AUTO", "MAP_TRACKUP", "MUTE_TOGGLE" };
            for (int i = 1; i <= actions.Length; i++)
            {
                if (actions[i - 1] != null)
                {
                    // Clearing the capture leaves only this press's command for Commands to read.
                    output.GetStringBuilder().Clear();
                    Press("BTN" + i)(plugin);
                    Assert.Equal(new[] { actions[i - 1] }, Commands());
                    Assert.EndsWith(" BTN" + i + " clicked.", File.ReadAllLines(LogFile).Last());
                }
            }
        }

        [Fact]
        public void Btn10EndsTheProgramAndBtn15SwitchesToFullscreen()
        {
            Start(NavConfig.Concat(new[] { "_iGO8_FULLSCREEN", "False" }).ToArray());
            plugin.CF_pluginShow();
            Assert.Single(Running());
            Press("BTN10")(plugin);
            // The program's end is reported on the UI thread, so messages are pumped until no
            // child is left.
            Until(() => Running().Count == 0);
            Assert.Empty(Running());
            Press("BTN15")(plugin);
            Assert.Equal("True", Config("_iGO8_FULLSCREEN"));
        }

        [Fact]
        public void ProgramEndSavesTheButtonPlaceGoesHomeAndTheNextShowStartsItAgain()
        {
            Start(NavConfig);
            plugin.CF_pluginShow();
            // The overlay is moved first so that its place can be checked once the program has
            // ended.
            Drag(100, 50);
            Process.GetProcessById(Running().Single()).Kill();
            // The kill is noticed through the Exited event, which needs pumped messages.
            Until(() => Commands().Contains("SHOWHOME"));
            Assert.Equal(new[] { "SHOWHOME" }, Commands());
            Assert.Equal("100|50", Config("_iGO8_BUTTON_X") + "|" + Config("_iGO8_BUTTON_Y"));
            plugin.CF_pluginShow();
            Assert.Single(Running());
        }

        [Fact]
        public void OverlayButtonClickedOverTheProgramGoesHome()
        {
            Start();
            plugin.CF_pluginShow();
            Until(() => false, 300);
            // A real click through xdotool goes through the message filter. 20, 20 lies on the
            // overlay at its default place 0, 0 with offset 0.
            Process.Start("xdotool", "mousemove 20 20 click 1").WaitForExit();
            Until(() => Commands().Length == 2);
            Assert.Equal(new[] { "SHOWBACKGROUND", "SHOWHOME" }, Commands());
        }

        [Fact]
        public void OverlayDragMovesTheButtonAndOtherMessagesPassThrough()
        {
            Start();
            // Message 0x201 is a button down, 0x200 a move and 0x202 a button up. The default
            // config is fullscreen, so the overlay takes presses.
            Plugin.mouse_handler hook = Plugin.mouse_hook_delegate;
            // A drag of more than 2 pixels moves the button, and its release goes nowhere.
            Assert.Equal(new[] { 0, 0, 1 }, new[] { hook(0x201, 10, 10), hook(0x200, 100, 50), hook(0x202, 100, 50) });
            Assert.Empty(Commands());
            // A move of 2 pixels is still a click, at the button's new place; the old one is outside.
            Assert.Equal(new[] { 0, 0, 0, 1 }, new[] { hook(0x201, 100, 50), hook(0x200, 102, 52), hook(0x202, 102, 52), hook(0x201, 10, 10) });
            Assert.Equal(new[] { "SHOWBACKGROUND", "SHOWHOME" }, Commands());
            // With fullscreen off, the same press at the old place is passed on (1).
            Start("_iGO8_FULLSCREEN", "False");
            Assert.Equal(1, Plugin.mouse_hook_delegate(0x201, 10, 10));
        }

        [Fact]
        public void CloseStopsTheThreadSavesTheButtonPlaceAndDisposes()
        {
            Start();
            plugin.CF_pluginClose();
            Assert.True(plugin.IsDisposed);
            Start(NavConfig);
            plugin.CF_pluginShow();
            Drag(30, 40);
            // The private thread is read by reflection so that its end can be awaited after close.
            Thread thread = (Thread)typeof(Plugin).GetField("oThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugin);
            plugin.CF_pluginClose();
            // A two second join means close made igo8_thread's loop stop. The drag's 30, 40 and
            // the default fullscreen True must then be saved.
            Assert.True(thread.Join(2000));
            Assert.Equal("30|40|True", Config("_iGO8_BUTTON_X") + "|" + Config("_iGO8_BUTTON_Y") + "|" + Config("_iGO8_FULLSCREEN"));
            Assert.True(plugin.IsDisposed);
        }

        [Fact]
        public void SettingsPageStoresTheProgramOnConfirmedOkAndThePlugInReloads()
        {
            Start();
            plugin.CF_pluginShow();
            // The old timestamp shows that the language file is written again when the page's
            // confirmed OK reloads the plug-in.
            File.SetLastWriteTime(LanguageFile, new DateTime(2000, 1, 1));
            // ROW1 and ROW2 open typing dialogs. ROW5 holds a True or False value, so pressRow
            // flips it. The first OK opens a confirmation, which the second OK accepts.
            Answer(Press("ROW1"), Type(Nav), Press("ROW2"), Type("Navigation"), Press("ROW5"), Press("OK"), Press("OK"));
            Assert.Equal(DialogResult.OK, plugin.CF_pluginShowSetup());
            Assert.Equal(Nav + "|Navigation|True", Config("_iGO8_EXE_PATH") + "|" + Config("_iGO8_WND_NAME") + "|" + Config("LOGEVENTS"));
            Assert.True(File.GetLastWriteTime(LanguageFile).Year > 2000);
            Assert.Contains(File.ReadAllLines(LogFile), line => line.EndsWith(" Loaded settings"));
        }

        [Fact]
        public void SettingsPageKeepsTheConfigOnCancelAndOnDeclinedOk()
        {
            Start("_iGO8_EXE_PATH", "Old", "_iGO8_WND_NAME", "Old");
            plugin.CF_pluginShow();
            string before = File.ReadAllText(ConfigFile);
            string rows = null;
            Action<Form> cancel = f => { f.Controls["VALUE"].Text = "New"; Press("CANCEL")(f); };
            // The typed "New" must not reach the rows after cancel. The last two steps decline the
            // confirmation and then cancel the page.
            Answer(Press("ROW1"), cancel, Press("ROW2"), cancel, f => rows = f.Controls["ROW1"].Text + "|" + f.Controls["ROW2"].Text, Press("ROW5"), Press("OK"), Press("CANCEL"), Press("CANCEL"));
            Assert.Equal(DialogResult.Cancel, plugin.CF_pluginShowSetup());
            Assert.Equal("Navigation program: Old|Window name: Old", rows);
            Assert.Equal(before, File.ReadAllText(ConfigFile));
        }

        [Theory]
        [InlineData(false, "Navigation program: |||")]
        [InlineData(true, "Navigation program: |Window name: |Log events: False|Fullscreen: True")]
        public void SettingsPageFillEndsAtAMissingNodeOnlyWhereItIsReadDirectly(bool advanced, string rows)
        {
            CFHost.showAdvancedSettings = advanced;
            // A null value removes the node. The rows read blank where showRow found no handler
            // set for them.
            Start("_iGO8_EXE_PATH", null);
            plugin.CF_pluginShow();
            string seen = null;
            Answer(f => seen = string.Join("|", new[] { "ROW1", "ROW2", "ROW5", "ROW6" }.Select(row => f.Controls[row].Text)));
            plugin.CF_pluginShowSetup();
            Assert.Equal(rows, seen);
        }

        [Fact]
        public void LanguageAndSkinFromTheHostAreTakenOnlyWhenThePlugInHasThem()
        {
            Start();
            // Each entry holds the language, the skin, and the expected language, skin and display
            // name. German and Missing are absent, so the old ones stay; Plain and Night2 exist
            // and are taken.
            foreach (string[] update in new[] { new[] { "German", "Missing", "English|Onyx WS Night|Hello World" }, new[] { "Plain", "Night2", "Plain|Night2|DISPLAYNAME" } })
            {
                CFHost.settings[CF_ConfigSettings.language] = update[0];
                CFHost.settings[CF_ConfigSettings.skinName] = update[1];
                plugin.CF_pluginUpdateLanguageSkin(update[0], update[1]);
                Assert.Equal(update[2], Config("APPLANG") + "|" + Config("SKIN") + "|" + plugin.CF_pluginDisplayName);
            }
        }

        [Fact]
        public void EntryPointsLogWhenLogEventsIsTrue()
        {
            Start("LOGEVENTS", "True");
            plugin.CF_pluginPause();
            plugin.CF_pluginResume();
            plugin.CF_pluginCommand("c", "p1", "p2");
            // CF_pluginData is expected to answer "" and still log its call.
            Assert.Equal("", plugin.CF_pluginData("d", "p"));
            string[] lines = File.ReadAllLines(LogFile);
            foreach (string entry in new[] { "CF_pluginInit", "CF_pluginPause", "CF_pluginResume", "HelloWorld: CF_pluginCommand: c p1, p2", "HelloWorld: CF_pluginData: d p" })
            {
                Assert.Contains(lines, line => line.EndsWith(" " + entry));
            }
        }

        [Theory]
        [InlineData("False")]
        [InlineData("maybe")]
        public void NothingIsLoggedWhenLogEventsIsNotTrue(string logEvents)
        {
            // Only the exact text True turns logging on; "maybe" counts as off.
            Start("LOGEVENTS", logEvents);
            plugin.CF_pluginPause();
            Assert.False(File.Exists(LogFile));
        }

        [Fact]
        public void KeysAreMarkedHandled()
        {
            Start();
            KeyEventArgs key = new KeyEventArgs(Keys.A);
            // OnKeyDown is protected, so it is called by reflection with an event whose Handled
            // flag is then read.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, new object[] { key });
            Assert.True(key.Handled);
        }

        private static string ConfigFile => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Centrafuse\\plugins\\HelloWorld\\config.xml";

        private static string LogFile => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Centrafuse\\Plugins\\HelloWorld\\helloworld.log";

        /// <summary>
        /// Each call reads the file afresh. A missing key throws on InnerText instead of reading
        /// empty.
        /// </summary>
        private static string Config(string key)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(File.ReadAllText(ConfigFile));
            return document.SelectSingleNode("/APPCONFIG/" + key).InnerText;
        }

        /// <summary>
        /// Creates the plug-in, sets config keys (pairs of key and value; a null value removes the
        /// key), sets MainForm and inits it.
        /// </summary>
        private void Start(params string[] config)
        {
            // The constructor writes the default config when there is none, so the file below can
            // always be loaded. A key absent from it throws, since its node is null.
            plugin = new Plugin();
            XmlDocument document = new XmlDocument();
            document.LoadXml(File.ReadAllText(ConfigFile));
            for (int i = 0; i < config.Length; i += 2)
            {
                XmlNode node = document.SelectSingleNode("/APPCONFIG/" + config[i]);
                if (config[i + 1] == null)
                {
                    node.ParentNode.RemoveChild(node);
                }
                else
                {
                    node.InnerText = config[i + 1];
                }
            }
            document.Save(ConfigFile);
            plugin.MainForm = new Form();
            // Reading Handle creates the window, which Invoke, BeginInvoke and the process's
            // SynchronizingObject need before init.
            IntPtr handle = plugin.MainForm.Handle;
            plugin.CF_pluginInit();
        }

        private string[] Commands()
        {
            // 17 is the length of "CF_systemCommand ". Trim drops the line break's carriage
            // return.
            return output.ToString().Split('\n').Where(line => line.StartsWith("CF_systemCommand ")).Select(line => line.Substring(17).Trim()).ToArray();
        }

        /// <summary>
        /// Drags the overlay button from its place at 0, 0 to x, y.
        /// </summary>
        private static void Drag(int x, int y)
        {
            // A press at 10, 10 lands on the overlay at 0, 0. The move goes well beyond 2 pixels,
            // so it is a drag, not a click.
            Plugin.mouse_hook_delegate(0x201, 10, 10);
            Plugin.mouse_hook_delegate(0x200, x, y);
            Plugin.mouse_hook_delegate(0x202, x, y);
        }

        private static bool Filter(int msg)
        {
            // PreFilterMessage reads only Msg, so zero handles are enough.
            Message message = Message.Create(IntPtr.Zero, msg, IntPtr.Zero, IntPtr.Zero);
            return new HelloWorld.MouseHook().PreFilterMessage(ref message);
        }

        /// <summary>
        /// The stand-in navigation programs that this process started and that still run.
        /// </summary>
        private static List<int> Running()
        {
            string self = Process.GetCurrentProcess().Id.ToString();
            List<int> running = new List<int>();
            // Only the numeric /proc folders are processes.
            foreach (string folder in Directory.GetDirectories("/proc").Where(folder => Path.GetFileName(folder).All(char.IsDigit)))
            {
                try
                {
                    // The stat fields are pid, command in parentheses, state and parent pid. A
                    // child named sleep, not a zombie (Z), whose parent is this process counts. A
                    // process that ends while being read throws IOException and is skipped.
                    string[] stat = File.ReadAllText(folder + "/stat").Split(' ');
                    if ((stat[1] == "(sleep)") && (stat[2] != "Z") && (stat[3] == self))
                    {
                        running.Add(int.Parse(stat[0]));
                    }
                }
                catch (IOException)
                {
                }
            }
            return running;
        }

        /// <summary>
        /// Runs the UI thread's messages until done, or for at most the given time.
        /// </summary>
        private static void Until(Func<bool> done, int milliseconds = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && (watch.ElapsedMilliseconds < milliseconds))
            {
                // DoEvents runs queued messages, among them Exited handlers and BeginInvoke calls.
                // Until with a done of false is a plain wait that still pumps.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        private static Action<Form> Press(string name)
        {
            return form => ((Button)form.Controls[name]).PerformClick();
        }

        private static Action<Form> Type(string text)
        {
            return form => { form.Controls["VALUE"].Text = text; Press("OK")(form); };
        }

        /// <summary>
        /// Answers the modal forms as a user would: each step, one a tick, acts on the newest one
        /// open; when the steps are done, what is still open is closed.
        /// </summary>
        private static void Answer(params Action<Form>[] steps)
        {
            Queue<Action<Form>> queue = new Queue<Action<Form>>(steps);
            // A Forms timer ticks on the UI thread, even inside the modal loop of ShowDialog, so
            // it can act on the dialogs while the tested call blocks.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += delegate
            {
                // OpenForms lists the newest form last, and Modal picks only the dialogs shown
                // with ShowDialog.
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                if ((form == null) || (queue.Count == 0))
                {
                    // With no steps left, the timer stops and the newest modal form is closed.
                    timer.Dispose();
                    form?.Close();
                    return;
                }
                Action<Form> step = queue.Dequeue();
                // BeginInvoke lets the tick return first. A step that opens another dialog would
                // otherwise block the tick handler, and no later step could run.
                form.BeginInvoke(new MethodInvoker(() => step(form)));
            };
            timer.Start();
        }
    }
}
