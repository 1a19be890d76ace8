/*
 * Runs a host plugin that reads an external executable path and window name from its XML config
 * and keeps a movable on-screen button whose press sends the host back home. The constructor fixes
 * the log path, the mouse callback and the plugin flags, and writes a default config if none
 * exists. CF_pluginInit then runs LoadSettings, which reconciles skin and language with the host
 * and rebuilds the buttons, and then igo8_init, which reads the igo8_ settings. CF_pluginShow
 * sizes the plugin through ScalePlugin and calc_scale_factor, which hand the window rectangle and
 * scale to MouseHook, and it calls igo8_start while igo8_start_fl is false. igo8_mouse_handler and
 * the static button fields are shared across instances; the button position and fullscreen flag go
 * back to the config on close, in igo8_exited and from BTN15.
 */
namespace HelloWorld
{
    using centrafuse.Plugins;
    using Microsoft.Win32;
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Web;
    using System.Windows.Forms;
    using System.Xml;

    public partial class HelloWorld : CFPlugin
    {
        private string PluginName = "HelloWorld";
        /// <summary>
        /// Relative folder; the skin, language and icon paths below repeat its prefix, and the
        /// config path puts it under the per-user local application data folder.
        /// </summary>
        private string PluginPath = ("plugins\\" + "HelloWorld" + "\\");
        private string PluginPathSkins = (("plugins\\" + "HelloWorld" + "\\") + "Skins\\");
        private string PluginPathLanguages = (("plugins\\" + "HelloWorld" + "\\") + "Languages\\");
        private string PluginPathIcons = (("plugins\\" + "HelloWorld" + "\\") + "Icons\\");
        private string ConfigurationFile = "config.xml";
        private string ConfigSection = "/APPCONFIG/";
        private string LanguageSection = "/APPLANG/HELLOWORLD/";
        private string LogFile = "helloworld.log";
        private int ImageFolderIndex = 0;
        private int ImageEmptyIndex = 1;
        /// <summary>
        /// Static, so the last constructed instance decides it; WriteLog passes it to
        /// CFTools.writeModuleLog.
        /// </summary>
        public static string LogFilePath;
        private string language;
        private Thread oThread;
        private Process MyProc;
        /// <summary>
        /// When false, igo8_mouse_handler lets every event through, and ScalePlugin trims the
        /// window rectangle. ScalePlugin reloads it from the config on every call, so a change must
        /// be saved before rescaling.
        /// </summary>
        private static bool igo8_fullscreen = true;
        /// <summary>
        /// True only when both the executable path and the window name read in igo8_init are
        /// non-empty.
        /// </summary>
        private bool igo8_config_ok = false;
        /// <summary>
        /// Cleared by igo8_init and igo8_exited; while it is false, each CF_pluginShow calls
        /// igo8_start.
        /// </summary>
        private bool igo8_start_fl = false;
        private string igo8_exe_path;
        private string igo8_wnd_name;
        private static IntPtr _Handle = IntPtr.Zero;
        private static IntPtr window = IntPtr.Zero;
        private static Graphics g;
        private static Graphics bb;
        private static Bitmap igo8_bitmap;
        private static Bitmap igo8_bb_bitmap;
        /// <summary>
        /// Set by ScalePlugin and read by calc_scale_factor, so it always reflects the last
        /// scaling.
        /// </summary>
        private static Rectangle cf_wnd_rect;
        /// <summary>
        /// Size that the window rectangle is divided by in calc_scale_factor; while either value is
        /// zero the scale stays 1.
        /// </summary>
        private static int igo8_dx = 0;
        private static int igo8_dy = 0;
        private float igo8_scale_x = 1f;
        private float igo8_scale_y = 1f;
        /// <summary>
        /// Top-left corner of the button's hit area in mouse coordinates. The width and height come
        /// from the skin's button_1.png in igo8_init.
        /// </summary>
        private static int igo8_button_x = 0;
        private static int igo8_button_y = 0;
        private static int igo8_button_dx;
        private static int igo8_button_dy;
        /// <summary>
        /// igo8_button_pressed holds from a press inside the area until the release.
        /// igo8_button_ignore marks a press that turned into a drag, so its release does not send
        /// the host home.
        /// </summary>
        private bool igo8_button_pressed;
        private bool igo8_button_ignore;
        /// <summary>
        /// Built in the constructor from the instance method, so each new instance replaces it.
        /// </summary>
        public static mouse_handler mouse_hook_delegate;
        private static int igo8_debug_ctr = 0;

        /// <summary>
        /// The base is disposed whenever construction fails part way. The exception still
        /// propagates.
        /// </summary>
        public HelloWorld()
        {
            try
            {
                // Gives <local application data>\Centrafuse\Plugins\HelloWorld\helloworld.log.
                LogFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Centrafuse\\Plugins\\";
                LogFilePath = LogFilePath + this.PluginName + "\\" + this.LogFile;
                mouse_hook_delegate = new mouse_handler(this.igo8_mouse_handler);
                // The button and size fields are static, so they are reset here and do not carry
                // over from an earlier instance.
                igo8_dy = 0;
                igo8_dx = igo8_dy;
                igo8_button_y = 0;
                igo8_button_x = igo8_button_y;
                igo8_fullscreen = true;
                igo8_debug_ctr = 0;
                base.CF_pluginPauseAudioFlag = false;
                base.CF_pluginName = "HELLOWORLD";
                base.CF_pluginIsGUI = true;
                base.CF_pluginHasSettings = true;
                base.CF_pluginHasBasicSettings = true;
                // Errors are logged inside AddConfigXml and not thrown, so a config that cannot be
                // written does not reach the catch below.
                this.AddConfigXml();
            }
            catch (Exception)
            {
                base.Dispose(true);
                throw;
            }
        }

        private void AddConfigXml()
        {
            try
            {
                // The directory checked next is the same folder as PluginPath, because Windows
                // paths ignore case.
                string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Centrafuse\\" + this.PluginPath + this.ConfigurationFile;
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Centrafuse\\Plugins\\" + this.PluginName))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Centrafuse\\Plugins\\" + this.PluginName);
                }
                if (!File.Exists(path))
                {
                    // Creates the file empty and then rewrites it with the default XML. The
                    // defaults place the button at 0,0, turn fullscreen on and leave the path and
                    // window name as a single space.
                    new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Write).Close();
                    StreamWriter writer = new StreamWriter(path, false, Encoding.ASCII);
                    writer.Write("<APPCONFIG>\r\n    <SKIN>Aura</SKIN>\r\n    <APPLANG>English</APPLANG>\r\n    <LOGEVENTS>False</LOGEVENTS>\r\n    <_iGO8_EXE_PATH> </_iGO8_EXE_PATH>\r\n    <_iGO8_WND_NAME> </_iGO8_WND_NAME>\r\n    <_iGO8_FULLSCREEN>True</_iGO8_FULLSCREEN>\r\n    <_iGO8_BUTTON_X>0</_iGO8_BUTTON_X>\r\n    <_iGO8_BUTTON_Y>0</_iGO8_BUTTON_Y>\r\n</APPCONFIG>\r\n");
                    writer.Close();
                }
            }
            catch (Exception exception)
            {
                // Only logs, so the constructor goes on without a config file.
                CFTools.writeError(exception.Message, exception.StackTrace);
            }
        }

        public override void CF_localskinsetup()
        {
            this.WriteLog("CF_localskinsetup");
            try
            {
                // LoadSettings calls this method every time it runs, so the old controls are
                // cleared before the fifteen buttons are made again.
                base.CF_clearControls();
                // currentSkin comes from LoadSettings. For example, the default config gives
                // plugins\HelloWorld\Skins\Aura.
                string skinPath = this.PluginPathSkins + this.currentSkin;
                base.CF_initSkin(skinPath + @"\skin.xml");
                base.CF_loadImages(skinPath + @"\HelloWorld_off.png", skinPath + @"\HelloWorld_down.png");
                // Bounds are set before the buttons are created, so the buttons are built on the
                // scaled plugin area.
                this.ScalePlugin();
                base.CF_createButton("BTN1", "", new MouseEventHandler(this.BTN1_Click));
                base.CF_createButton("BTN2", "", new MouseEventHandler(this.BTN2_Click));
                base.CF_createButton("BTN3", "", new MouseEventHandler(this.BTN3_Click));
                base.CF_createButton("BTN4", "", new MouseEventHandler(this.BTN4_Click));
                base.CF_createButton("BTN5", "", new MouseEventHandler(this.BTN5_Click));
                base.CF_createButton("BTN6", "", new MouseEventHandler(this.BTN6_Click));
                base.CF_createButton("BTN7", "", new MouseEventHandler(this.BTN7_Click));
                base.CF_createButton("BTN8", "", new MouseEventHandler(this.BTN8_Click));
                base.CF_createButton("BTN9", "", new MouseEventHandler(this.BTN9_Click));
                base.CF_createButton("BTN10", "", new MouseEventHandler(this.BTN10_Click));
                base.CF_createButton("BTN11", "", new MouseEventHandler(this.BTN11_Click));
                base.CF_createButton("BTN12", "", new MouseEventHandler(this.BTN12_Click));
                base.CF_createButton("BTN13", "", new MouseEventHandler(this.BTN13_Click));
                base.CF_createButton("BTN14", "", new MouseEventHandler(this.BTN14_Click));
                base.CF_createButton("BTN15", "", new MouseEventHandler(this.BTN15_Click));
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
        }

        public override void CF_pluginClose()
        {
            this.WriteLog("CF_pluginClose");
            this.oThread?.Abort();
            // Saves the last dragged button position and the fullscreen flag before the plugin is
            // disposed.
            this.igo8_save_settings();
            this.Dispose();
        }

        public override void CF_pluginCommand(string command, string param1, string param2)
        {
            this.WriteLog("HelloWorld: CF_pluginCommand: " + command + " " + param1 + ", " + param2);
        }

        public override string CF_pluginData(string command, string param)
        {
            this.WriteLog("HelloWorld: CF_pluginData: " + command + " " + param);
            // Returns an empty string for every command; the call is only logged.
            return "";
        }

        public override void CF_pluginInit()
        {
            try
            {
                base.KeyDown += new KeyEventHandler(this.HelloWorld_KeyDown);
                base.CF_Event_powerModeChanged += new PowerModeChangedEventHandler(this.HelloWorld_CF_Event_powerModeChanged);
                // Must come before igo8_init, which needs currentSkin to load button_1.png. Any
                // exception skips the later steps, including igo8_init.
                this.LoadSettings();
                this.igo8_init();
                this.WriteLog("CF_pluginInit");
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
        }

        public override void CF_pluginPause()
        {
            this.WriteLog("CF_pluginPause");
        }

        public override void CF_pluginResume()
        {
            this.WriteLog("CF_pluginResume");
        }

        public override void CF_pluginShow()
        {
            this.WriteLog("CF_pluginShow");
            base.Visible = true;
            // Bounds are recomputed on every show, so a fullscreen change saved earlier is applied
            // here.
            this.ScalePlugin();
            if (!this.igo8_start_fl)
            {
                this.igo8_start();
            }
        }

        public override DialogResult CF_pluginShowSetup()
        {
            this.WriteLog("CF_pluginShowSetup");
            DialogResult result = DialogResult.Cancel;
            try
            {
                Setup setup = new Setup();
                setup.MainForm = base.MainForm;
                setup.setupSection();
                result = setup.ShowDialog();
                // Settings are reloaded only when the dialog returns OK; Cancel leaves the current
                // config untouched.
                if (result == DialogResult.OK)
                {
                    this.LoadSettings();
                }
                setup.Close();
                setup.Dispose();
                setup = null;
                return result;
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
                // Returns Cancel, or the dialog result if the exception happened after ShowDialog.
                return result;
            }
        }

        public override void CF_pluginUpdateLanguageSkin(string lang, string skin)
        {
            this.WriteLog("CF_pluginUpdateLanguageSkin");
            this.language = lang;
            // The file check uses a relative path, so it is resolved against the process's current
            // directory. A language without a file here is not saved, and LoadSettings then
            // decides the value.
            if (File.Exists(this.PluginPathLanguages + lang + ".xml"))
            {
                XmlDocument document = new XmlDocument();
                document.Load(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Centrafuse\\" + this.PluginPath + this.ConfigurationFile);
                document.SelectSingleNode("/APPCONFIG/APPLANG").InnerText = HttpUtility.HtmlEncode(this.language);
                document.Save(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Centrafuse\\" + this.PluginPath + this.ConfigurationFile);
            }
            if (Directory.Exists(this.PluginPathSkins + skin))
            {
                XmlDocument document2 = new XmlDocument();
                document2.Load(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Centrafuse\\" + this.PluginPath + this.ConfigurationFile);
                document2.SelectSingleNode("/APPCONFIG/SKIN").InnerText = HttpUtility.HtmlEncode(skin);
                document2.Save(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Centrafuse\\" + this.PluginPath + this.ConfigurationFile);
            }
            // Reloads and reconciles, which ends in CF_localskinsetup rebuilding the controls in
            // the new skin.
            this.LoadSettings();
        }

        public void LoadSettings()
        {
            string filePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Centrafuse\\" + this.PluginPath + this.ConfigurationFile;
            // The plugin config must be loaded before pluginConfig is read below.
            base.CF_loadConfig(filePath);
            this.WriteLog("startup");
            this.WriteLog("Loaded settings");
            // Case and surrounding spaces are ignored. Example: host skin "aura " and plugin skin
            // "Aura" count as equal, so only the folder check further down runs.
            if (base.CF_getConfigSetting(CF_ConfigSettings.skinName).Trim().ToUpper() != pluginConfig.readPluginField("/APPCONFIG/SKIN").Trim().ToUpper())
            {
                // The host's skin is adopted if this plugin ships a folder for it. If not, the
                // plugin's own skin is kept while its folder exists, and otherwise "Onyx WS Night"
                // is used.
                if (Directory.Exists(this.PluginPathSkins + base.CF_getConfigSetting(CF_ConfigSettings.skinName)))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(filePath);
                    document.SelectSingleNode("/APPCONFIG/SKIN").InnerText = HttpUtility.HtmlEncode(base.CF_getConfigSetting(CF_ConfigSettings.skinName));
                    document.Save(filePath);
                }
                else if (!Directory.Exists(this.PluginPathSkins + pluginConfig.readPluginField("/APPCONFIG/SKIN")))
                {
                    XmlDocument document2 = new XmlDocument();
                    document2.Load(filePath);
                    document2.SelectSingleNode("/APPCONFIG/SKIN").InnerText = HttpUtility.HtmlEncode("Onyx WS Night");
                    document2.Save(filePath);
                }
                // Reloaded so that pluginConfig.readPluginField returns the value just saved.
                base.CF_loadConfig(filePath);
            }
            else if (!Directory.Exists(this.PluginPathSkins + pluginConfig.readPluginField("/APPCONFIG/SKIN")))
            {
                XmlDocument document3 = new XmlDocument();
                document3.Load(filePath);
                document3.SelectSingleNode("/APPCONFIG/SKIN").InnerText = HttpUtility.HtmlEncode("Onyx WS Night");
                document3.Save(filePath);
                base.CF_loadConfig(filePath);
            }
            this.currentSkin = pluginConfig.readPluginField("/APPCONFIG/SKIN");

            // Same reconciliation as for the skin, but it checks for a Languages\<name>.xml file
            // and falls back to "English".
            if (base.CF_getConfigSetting(CF_ConfigSettings.language).Trim().ToUpper() != pluginConfig.readPluginField("/APPCONFIG/APPLANG").Trim().ToUpper())
            {
                if (File.Exists(this.PluginPathLanguages + base.CF_getConfigSetting(CF_ConfigSettings.language) + ".xml"))
                {
                    XmlDocument document4 = new XmlDocument();
                    document4.Load(filePath);
                    document4.SelectSingleNode("/APPCONFIG/APPLANG").InnerText = HttpUtility.HtmlEncode(base.CF_getConfigSetting(CF_ConfigSettings.language));
                    document4.Save(filePath);
                }
                else if (!File.Exists(this.PluginPathLanguages + pluginConfig.readPluginField("/APPCONFIG/APPLANG") + ".xml"))
                {
                    XmlDocument document5 = new XmlDocument();
                    document5.Load(filePath);
                    document5.SelectSingleNode("/APPCONFIG/APPLANG").InnerText = HttpUtility.HtmlEncode("English");
                    document5.Save(filePath);
                }
                base.CF_loadConfig(filePath);
            }
            else if (!File.Exists(this.PluginPathLanguages + pluginConfig.readPluginField("/APPCONFIG/APPLANG") + ".xml"))
            {
                XmlDocument document6 = new XmlDocument();
                document6.Load(filePath);
                document6.SelectSingleNode("/APPCONFIG/APPLANG").InnerText = HttpUtility.HtmlEncode("English");
                document6.Save(filePath);
                base.CF_loadConfig(filePath);
            }
            // Loads the language that the steps above settled on, so TranslateText reads from it.
            base.CF_loadLang(this.PluginPathLanguages + pluginConfig.readPluginField("/APPCONFIG/APPLANG") + ".xml");
            base.CF_pluginDisplayName = this.TranslateText("DISPLAYNAME");
            // Rebuilds the controls in the skin just chosen.
            this.CF_localskinsetup();
        }

        private string TranslateText(string text)
        {
            string translation = pluginLang.readPluginField(this.LanguageSection + text);
            // A missing translation returns the key itself, so a missing DISPLAYNAME shows as
            // "DISPLAYNAME".
            if (translation == "")
            {
                return text;
            }
            // Turns the two-character sequence backslash-n in the language file into a real line
            // break.
            return translation.Replace("\\n", "\n");
        }

        private void WriteLog(string msg)
        {
            try
            {
                // Logs only when LOGEVENTS parses as a boolean true. A missing or non-boolean
                // value throws inside this try, so nothing is logged and no error is shown.
                if (bool.Parse(pluginConfig.readPluginField("/APPCONFIG/LOGEVENTS")))
                {
                    CFTools.writeModuleLog(msg, LogFilePath);
                }
            }
            catch (Exception)
            {
            }
        }

        public int igo8_mouse_handler(int msg, int x, int y)
        {
            // Returns 1 whenever the event is not handled by the button and 0 when it is.
            if (!igo8_fullscreen)
            {
                return 1;
            }
            // The hit test includes the edges. Example: a button at 10,20 with size 40x30 takes x
            // from 10 to 50 and y from 20 to 50. While a press is active, every event is taken
            // whatever its position.
            if (((((x >= igo8_button_x) && (y >= igo8_button_y)) && (x <= (igo8_button_dx + igo8_button_x))) && (y <= (igo8_button_dy + igo8_button_y))) || this.igo8_button_pressed)
            {
                switch (msg)
                {
                    case 0x200:
                        // A move with no active press falls through to return 1.
                        if (this.igo8_button_pressed)
                        {
                            // Each move is compared with the last stored position, which is
                            // updated every time. A jump from 100 to 103 in either axis marks the
                            // press as a drag, while steps of 2 or less never do.
                            if ((Math.Abs(igo8_button_x - x) > 2) || (Math.Abs(igo8_button_y - y) > 2))
                            {
                                this.igo8_button_ignore = true;
                            }
                            // The button follows the pointer while pressed; igo8_save_settings
                            // persists the new corner later.
                            igo8_button_x = x;
                            igo8_button_y = y;
                            return 0;
                        }
                        break;

                    case 0x201:
                        // A new press clears the drag mark left by an earlier drag.
                        this.igo8_button_pressed = true;
                        this.igo8_button_ignore = false;
                        return 0;

                    case 0x202:
                        // Only a press that was not dragged sends the host to the background and
                        // home view, in that order.
                        if (this.igo8_button_pressed && !this.igo8_button_ignore)
                        {
                            this.igo8_button_pressed = false;
                            this.igo8_button_ignore = false;
                            base.CF_systemCommand(CF_Actions.SHOWBACKGROUND);
                            base.CF_systemCommand(CF_Actions.SHOWHOME);
                            return 0;
                        }
                        // A dragged press ends here with the drag mark still set; the next press
                        // clears it.
                        this.igo8_button_pressed = false;
                        return 1;
                }
            }
            return 1;
        }

        private void BTN1_Click(object sender, MouseEventArgs e)
        {
            this.WriteLog("BTN1 clicked.");
            try
            {
                base.CF_systemCommand(CF_Actions.SHOWTRIP);
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
        }

        private void BTN10_Click(object sender, MouseEventArgs e)
        {
            this.WriteLog("BTN10 clicked.");
            try
            {
                // Any exception from Kill is logged and not thrown.
                this.MyProc.Kill();
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
        }

        private void BTN11_Click(object sender, MouseEventArgs e)
        {
            this.WriteLog("BTN11 clicked.");
            try
            {
                base.CF_systemCommand(CF_Actions.SHOWNAV);
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
        }

        private void BTN12_Click(object sender, MouseEventArgs e)
        {
            this.WriteLog("BTN12 clicked.");
            try
            {
                base.CF_systemCommand(CF_Actions.ORIENTATION_AUTO);
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
        }

        private void BTN13_Click(object sender, MouseEventArgs e)
        {
            this.WriteLog("BTN13 clicked.");
            try
            {
                base.CF_systemCommand(CF_Actions.MAP_TRACKUP);
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
        }

        private void BTN14_Click(object sender, MouseEventArgs e)
        {
            this.WriteLog("BTN14 clicked.");
            try
            {
                base.CF_systemCommand(CF_Actions.MUTE_TOGGLE);
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
        }

        private void BTN15_Click(object sender, MouseEventArgs e)
        {
            this.WriteLog("BTN15 clicked.");
            try
            {
                // Saved before ScalePlugin because ScalePlugin reloads the flag from the config;
                // without the save the old value would come back.
                igo8_fullscreen = true;
                this.igo8_save_settings();
                this.ScalePlugin();
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
        }

        private void BTN2_Click(object sender, MouseEventArgs e)
        {
            this.WriteLog("BTN2 clicked.");
            try
            {
                base.CF_systemCommand(CF_Actions.SHOWMAP);
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
        }

        private void BTN3_Click(object sender, MouseEventArgs e)
        {
            this.WriteLog("BTN3 clicked.");
            try
            {
                base.CF_systemCommand(CF_Actions.SHOWVIEW3D);
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
        }

        private void BTN4_Click(object sender, MouseEventArgs e)
        {
            this.WriteLog("BTN4 clicked.");
            try
            {
                base.CF_systemCommand(CF_Actions.SHOWSECTIONS);
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
        }

        private void BTN5_Click(object sender, MouseEventArgs e)
        {
            this.WriteLog("BTN5 clicked.");
            try
            {
                base.CF_systemCommand(CF_Actions.SHOWSPEEDOMETER);
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
        }

        private void BTN6_Click(object sender, MouseEventArgs e)
        {
            this.WriteLog("BTN6 clicked.");
            try
            {
                base.CF_systemCommand(CF_Actions.SHOWNAVMENU);
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
        }

        private void BTN7_Click(object sender, MouseEventArgs e)
        {
            this.WriteLog("BTN7 clicked.");
            try
            {
                // BTN7, BTN8 and BTN9 all send the same home command.
                base.CF_systemCommand(CF_Actions.SHOWHOME);
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
        }

        private void BTN8_Click(object sender, MouseEventArgs e)
        {
            this.WriteLog("BTN8 clicked.");
            try
            {
                base.CF_systemCommand(CF_Actions.SHOWHOME);
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
        }

        private void BTN9_Click(object sender, MouseEventArgs e)
        {
            this.WriteLog("BTN9 clicked.");
            try
            {
                base.CF_systemCommand(CF_Actions.SHOWHOME);
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
        }

        /// <summary>
        /// Ratio of the host window to the program's size, passed with the window rectangle to
        /// MouseHook. Example: a window 800 wide with igo8_dx 400 gives a scale_x of 2.0.
        /// </summary>
        private void calc_scale_factor()
        {
            // Both sizes must be non-zero; otherwise the scale is reset to 1 and no division by
            // zero happens.
            if ((0 != igo8_dx) && (0 != igo8_dy))
            {
                igo8_scale_x = (float)cf_wnd_rect.Width / igo8_dx;
                igo8_scale_y = (float)cf_wnd_rect.Height / igo8_dy;
            }
            else
            {
                igo8_scale_y = 1f;
                igo8_scale_x = 1f;
            }
            MouseHook.set_mouse_scale(igo8_scale_x, igo8_scale_y);
            // Passed as left, top, width and height, taken from the rectangle ScalePlugin built.
            MouseHook.set_mouse_rect(cf_wnd_rect.Left, cf_wnd_rect.Top, cf_wnd_rect.Width, cf_wnd_rect.Height);
        }

        private void HelloWorld_CF_Event_powerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
        }

        private void HelloWorld_KeyDown(object sender, KeyEventArgs e)
        {
            // Marks every key press handled, whatever the key.
            e.Handled = true;
        }

        private void igo8_init()
        {
            // The values are decoded because the settings writers in this class HTML-encode what
            // they store.
            this.igo8_exe_path = HttpUtility.HtmlDecode(pluginConfig.readPluginField("/APPCONFIG/_iGO8_EXE_PATH"));
            this.igo8_wnd_name = HttpUtility.HtmlDecode(pluginConfig.readPluginField("/APPCONFIG/_iGO8_WND_NAME"));
            if ((0 != this.igo8_exe_path.Length) && (0 != this.igo8_wnd_name.Length))
            {
                this.igo8_config_ok = true;
            }
            else
            {
                this.igo8_config_ok = false;
            }
            this.igo8_start_fl = false;
            // Convert.ToInt32 throws on non-numeric text, which aborts igo8_init and ends up in
            // CF_pluginInit's catch.
            igo8_button_x = Convert.ToInt32(pluginConfig.readPluginField("APPCONFIG/_iGO8_BUTTON_X"));
            igo8_button_y = Convert.ToInt32(pluginConfig.readPluginField("APPCONFIG/_iGO8_BUTTON_Y"));
            // The bitmap's size sets the hit area. Example: a 64x48 image makes igo8_button_dx 64
            // and igo8_button_dy 48.
            igo8_bitmap = new Bitmap(PluginPathSkins + currentSkin + @"\button_1.png");
            igo8_button_dx = igo8_bitmap.Width;
            igo8_button_dy = igo8_bitmap.Height;
            // Convert.ToBoolean accepts only true or false in any letter case; anything else
            // throws.
            igo8_fullscreen = Convert.ToBoolean(pluginConfig.readPluginField("APPCONFIG/_iGO8_FULLSCREEN"));
        }

        private void igo8_save_settings()
        {
            XmlDocument document = new XmlDocument();
            document.Load(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Centrafuse\\" + this.PluginPath + this.ConfigurationFile);
            document.SelectSingleNode("APPCONFIG/_iGO8_BUTTON_X").InnerText = HttpUtility.HtmlEncode(igo8_button_x.ToString());
            document.SelectSingleNode("APPCONFIG/_iGO8_BUTTON_Y").InnerText = HttpUtility.HtmlEncode(igo8_button_y.ToString());
            // bool.ToString gives "True" or "False", which Convert.ToBoolean in igo8_init and
            // ScalePlugin read back.
            document.SelectSingleNode("APPCONFIG/_iGO8_FULLSCREEN").InnerText = HttpUtility.HtmlEncode(igo8_fullscreen.ToString());
            document.Save(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Centrafuse\\" + this.PluginPath + this.ConfigurationFile);
            // Reloaded so later reads, such as ScalePlugin's fullscreen read, see the values just
            // saved.
            base.CF_loadConfig(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Centrafuse\\" + this.PluginPath + this.ConfigurationFile);
        }

        private void igo8_exited(object sender, EventArgs e)
        {
            // Clearing the flag lets the next CF_pluginShow call igo8_start again.
            this.igo8_start_fl = false;
            this.igo8_save_settings();
            base.CF_systemCommand(CF_Actions.SHOWHOME);
        }

        private void ScalePlugin()
        {
            this.WriteLog("ScalePlugin");
            try
            {
                igo8_fullscreen = Convert.ToBoolean(pluginConfig.readPluginField("APPCONFIG/_iGO8_FULLSCREEN"));
                // pluginDisplay counts from 1. An out-of-range value throws here and is logged by
                // the catch below, which leaves the bounds unchanged.
                Rectangle bounds = Screen.AllScreens[pluginDisplay - 1].Bounds;
                Rectangle pluginBounds = base.Bounds;
                int skinWidth = int.Parse(pluginSkinReader.readPluginField(screenpath + "/WIDTH"));
                int width = (int)(pluginSkinReader.skinWidthRatio * skinWidth);
                // Centres the skin width within the host's default width, then adds xOffset.
                // Example: defaultw 801, skin width 700, ratio 1.0, xOffset 0 gives (801-700)/2 =
                // 50, since integer division drops the half.
                int left = ((int.Parse(base.CF_getConfigSetting(CF_ConfigSettings.defaultw)) - width) / 2) + int.Parse(base.CF_getConfigSetting(CF_ConfigSettings.xOffset));
                pluginBounds.X = bounds.X + left;
                int skinHeight = int.Parse(pluginSkinReader.readPluginField(screenpath + "/HEIGHT"));
                int height = (int)(pluginSkinReader.skinHeightRatio * skinHeight);
                // Same centring applied to the height with defaulth and yOffset.
                int top = ((int.Parse(base.CF_getConfigSetting(CF_ConfigSettings.defaulth)) - height) / 2) + int.Parse(base.CF_getConfigSetting(CF_ConfigSettings.yOffset));
                pluginBounds.Y = bounds.Y + top;
                pluginBounds.Width = width;
                pluginBounds.Height = height;
                // The new bounds are applied before cf_wnd_rect is built, because cf_wnd_rect
                // reads them back from base.Bounds.
                base.Bounds = pluginBounds;
                if (igo8_fullscreen)
                {
                    // Fullscreen uses the whole plugin area. Otherwise 48 is taken off its right and
                    // bottom edges.
                    HelloWorld.cf_wnd_rect = Rectangle.FromLTRB(base.Bounds.X, base.Bounds.Y, base.Bounds.Right, base.Bounds.Bottom);
                }
                else
                {
                    HelloWorld.cf_wnd_rect = Rectangle.FromLTRB(base.Bounds.X, base.Bounds.Y, base.Bounds.Right - 48, base.Bounds.Bottom - 48);
                }
                // Runs after cf_wnd_rect is set, so MouseHook gets the current rectangle and
                // scale.
                this.calc_scale_factor();
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
        }

        /// <summary>
        /// Signature of igo8_mouse_handler: a message code, x and y in, then 0 when the button
        /// takes the event and 1 otherwise.
        /// </summary>
        public delegate int mouse_handler(int msg, int x, int y);
    }
}
