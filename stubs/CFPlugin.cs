// The stand-in for the host's plug-in SDK (namespace centrafuse.Plugins): the base form of a
// display plug-in, the host's settings and the XML readers. The host and its SDK can't be had;
// this is written from the plug-in's calls alone.
namespace centrafuse.Plugins
{
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;

    public enum CF_Actions { SHOWTRIP, SHOWMAP, SHOWVIEW3D, SHOWSECTIONS, SHOWSPEEDOMETER, SHOWNAVMENU, SHOWHOME, SHOWNAV, ORIENTATION_AUTO, MAP_TRACKUP, MUTE_TOGGLE, SHOWBACKGROUND }

    public enum CF_ConfigSettings { skinName, language, defaultw, defaulth, xOffset, yOffset }

    /// <summary>
    /// The host's own settings, with plain defaults that the example host's command line and the
    /// tests may change.
    /// </summary>
    public static class CFHost
    {
        public static Dictionary<CF_ConfigSettings, string> settings = new Dictionary<CF_ConfigSettings, string>
        {
            { CF_ConfigSettings.skinName, "Onyx WS Night" },
            { CF_ConfigSettings.language, "English" },
            { CF_ConfigSettings.defaultw, "800" },
            { CF_ConfigSettings.defaulth, "480" },
            { CF_ConfigSettings.xOffset, "0" },
            { CF_ConfigSettings.yOffset, "0" }
        };
        public static bool showAdvancedSettings = false;
    }

    /// <summary>
    /// An XML file, read by its name as given once when it is loaded. A field that is not there
    /// reads as "".
    /// </summary>
    public class ConfigReader
    {
        private XmlDocument document = new XmlDocument();

        public ConfigReader(string path) : this(new StringReader(File.ReadAllText(path)))
        {
        }

        public ConfigReader(TextReader reader)
        {
            document.Load(reader);
        }

        public string readPluginField(string xpath)
        {
            XmlNode node = document.SelectSingleNode(xpath);
            return (node == null) ? "" : node.InnerText;
        }
    }

    /// <summary>
    /// A skin: SKIN/WIDTH and SKIN/HEIGHT are the size it was drawn for, and the ratios take it to
    /// the host's default size.
    /// </summary>
    public class SkinReader : ConfigReader
    {
        public double skinWidthRatio;
        public double skinHeightRatio;

        public SkinReader(string path) : base(path)
        {
            skinWidthRatio = double.Parse(CFHost.settings[CF_ConfigSettings.defaultw]) / double.Parse(readPluginField("/SKIN/WIDTH"));
            skinHeightRatio = double.Parse(CFHost.settings[CF_ConfigSettings.defaulth]) / double.Parse(readPluginField("/SKIN/HEIGHT"));
        }
    }

    public class CFPlugin : Form
    {
        public string CF_pluginName;
        public string CF_pluginDisplayName;
        public bool CF_pluginIsGUI;
        public bool CF_pluginHasSettings;
        public bool CF_pluginHasBasicSettings;
        public bool CF_pluginPauseAudioFlag;
        public Form MainForm;
        public string currentSkin;
        public int pluginDisplay = 1;
        public string screenpath;
        public ConfigReader pluginConfig;
        public ConfigReader pluginLang;
        public SkinReader pluginSkinReader;
        public event PowerModeChangedEventHandler CF_Event_powerModeChanged;
        private Image buttonOff;
        private Image buttonDown;

        public CFPlugin()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            KeyPreview = true;
            SystemEvents.PowerModeChanged += delegate (object sender, PowerModeChangedEventArgs e)
            {
                if (CF_Event_powerModeChanged != null)
                {
                    CF_Event_powerModeChanged(sender, e);
                }
            };
        }

        public virtual void CF_pluginInit() { }
        public virtual void CF_pluginShow() { }
        public virtual DialogResult CF_pluginShowSetup() { return DialogResult.Cancel; }
        public virtual void CF_pluginClose() { }
        public virtual void CF_pluginPause() { }
        public virtual void CF_pluginResume() { }
        public virtual void CF_pluginCommand(string command, string param1, string param2) { }
        public virtual string CF_pluginData(string command, string param) { return ""; }
        public virtual void CF_pluginUpdateLanguageSkin(string lang, string skin) { }
        public virtual void CF_localskinsetup() { }

        public void CF_loadConfig(string path)
        {
            pluginConfig = new ConfigReader(path);
        }

        public void CF_loadLang(string path)
        {
            pluginLang = new ConfigReader(path);
        }

        /// <summary>
        /// The plug-in's own section of the skin is named by CF_pluginName.
        /// </summary>
        public void CF_initSkin(string path)
        {
            pluginSkinReader = new SkinReader(path);
            screenpath = "/SKIN/" + CF_pluginName;
        }

        public void CF_loadImages(string off, string down)
        {
            buttonOff = new Bitmap(off);
            buttonDown = new Bitmap(down);
        }

        /// <summary>
        /// Places the button from the element of that name in the plug-in's skin section, scaled
        /// to the host's size; it shows the down face while pressed and hands a click to handler.
        /// </summary>
        public void CF_createButton(string name, string text, MouseEventHandler handler)
        {
            string path = screenpath + "/" + name + "/";
            Button button = new Button();
            button.Name = name;
            button.Text = text;
            button.Bounds = new Rectangle(skinValue(path + "X", pluginSkinReader.skinWidthRatio), skinValue(path + "Y", pluginSkinReader.skinHeightRatio), skinValue(path + "WIDTH", pluginSkinReader.skinWidthRatio), skinValue(path + "HEIGHT", pluginSkinReader.skinHeightRatio));
            button.BackgroundImage = buttonOff;
            button.BackgroundImageLayout = ImageLayout.Stretch;
            button.MouseDown += delegate { button.BackgroundImage = buttonDown; };
            button.MouseUp += delegate { button.BackgroundImage = buttonOff; };
            button.Click += delegate { handler(button, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)); };
            Controls.Add(button);
        }

        private int skinValue(string xpath, double ratio)
        {
            return (int)(int.Parse(pluginSkinReader.readPluginField(xpath)) * ratio);
        }

        public void CF_clearControls()
        {
            Controls.Clear();
        }

        public string CF_getConfigSetting(CF_ConfigSettings setting)
        {
            return CFHost.settings[setting];
        }

        /// <summary>
        /// The host would carry the action out; the stand-in prints it, from any thread.
        /// </summary>
        public void CF_systemCommand(CF_Actions action)
        {
            Console.WriteLine("CF_systemCommand " + action);
        }
    }
}
