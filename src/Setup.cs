using System;
using System.Windows.Forms;
using System.Xml;
using centrafuse.Plugins;

namespace HelloWorld
{
    public class Setup : CFSetup
    {

        #region Paths and Files

        public static string LogFilePath;
        string PluginName;
        string PluginPath;
        string PluginPathSkins;
        string PluginPathLanguages;
        string PluginPathIcons;
        string ConfigurationFile;
        string ConfigSection;
        string LanguageSection;
        string LanguageControlSection;
        string LogFile;

        string configfilepath;

        XmlDocument configxml;
        XmlDocument languagexml;
        #endregion

        public Setup()
        {
            try
            {

                PluginPath = @"plugins\HelloWorld\";
                PluginPathLanguages = PluginPath + @"Languages\";
                ConfigurationFile = @"config.xml";
                ConfigSection = @"/APPCONFIG/";
                LanguageSection = @"/APPLANG/SETUP/";
                LanguageControlSection = @"/APPLANG/HELLOWORLD/";

                //This is used for the number of setup pages
                totalpages = 1;
                // Both branches give one page. The advanced flag only changes where page 1 reads
                // some values in readConfig.
                if (this.CF_showAdvancedSettings)//read Advanced setting from Main app
                {
                    totalpages = 1;//set for advanced
                }
                currentpage = 1;//currently on page 1

                //create all control events
                buildControls();

                //point to config on-screen for write back
                string cfg = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                    + @"\Centrafuse\" + PluginPath + ConfigurationFile;
                configfilepath = cfg;
                //load config(order important to code)
                CF_loadConfig(cfg);
                // The language file name comes from the APPLANG field of the config, so
                // CF_loadConfig must run before this line.
                CF_loadLang(PluginPathLanguages + pluginConfig.readPluginField(ConfigSection + "APPLANG") + ".xml");

                configxml = new XmlDocument();
                languagexml = new XmlDocument();
                // configxml holds every edit made on this page in memory. Nothing reaches disk
                // until OK is confirmed, so Cancel simply discards the edits.
                configxml.Load(configfilepath);
                // This resolves the same language path as CF_loadLang above, so both read one
                // file.
                languagexml.Load(PluginPathLanguages + pluginConfig.readPluginField(ConfigSection + "APPLANG") + ".xml");
            }
            catch (Exception)
            {
                // Release what the base form has built before rethrowing, so a failed construction
                // does not leave a half-built setup page holding resources.
                Dispose(true);
                throw;
            }
        }
        /// <summary>
        /// Just some basic builds
        /// </summary>
        public void setupSection()
        {
            //set pages
            buildSetup();
            //load setup controls if set
            loadSetupPage();

            CF_updateButtonText("OK", LanguageReader.getText("APPLANG/BUTTONS/SAVE"));
            CF_updateButtonText("CANCEL", LanguageReader.getText("APPLANG/BUTTONS/CANCEL"));
            
            CF_updateText("TITLE", pluginLang.readPluginField(LanguageSection + "TITLE"));
            
        }
        /// <summary>
        /// This is where we read configuration and set the loaded values
        /// </summary>
        public override void readConfig()
        {

            // Slots are filled in order from SetupButton.One, eight per page. A null handler with
            // empty text leaves a slot blank, so rows must be added or removed in pairs to keep
            // the layout.
            int ctr = (int)SetupButton.One;

          
            try
            {

                //if advanced option then show advanced settings
                if (this.CF_showAdvancedSettings)//This is in the CFSetup plugin and used to inform of the state in the main app
                {
                    if (this.currentpage == 1)//this number indicates what page it is on and load accordingly
                    {
                        //This provies the handler name, the dispaly text for button, and finally the value of the dispaly text for button
                        ButtonHandler[ctr] = new SettingsClickHandler(Set_iGO8_exe_path);
                        ButtonText[ctr] = pluginLang.readPluginField(LanguageSection + @"_iGO8_EXE");
                        // The advanced branch reads this value through pluginConfig, while the
                        // other branch reads it from configxml.
                        ButtonValue[ctr] = System.Web.HttpUtility.HtmlDecode(pluginConfig.readPluginField(ConfigSection + @"_iGO8_EXE_PATH"));
                        ctr++;

                        ButtonHandler[ctr] = new SettingsClickHandler(SetIgo8WindowName);
                        ButtonText[ctr] = pluginLang.readPluginField(LanguageSection + @"_iGO8_WND_TXT");
                        ButtonValue[ctr] = System.Web.HttpUtility.HtmlDecode(pluginConfig.readPluginField(ConfigSection + @"_iGO8_WND_NAME"));
                        ctr++;
                        ButtonHandler[ctr] = null;
                        ButtonText[ctr] = "";
                        ButtonValue[ctr] = "";
                        ctr++;
                        ButtonHandler[ctr] = null;
                        ButtonText[ctr] = "";
                        ButtonValue[ctr] = "";
                        ctr++;
                        ButtonHandler[ctr] = new SettingsClickHandler(SetLogEvents);
                        ButtonText[ctr] = pluginLang.readPluginField(LanguageSection + @"LOGEVENTS");
                        // readConfigValue yields "" when the node is absent, so this row cannot
                        // throw.
                        ButtonValue[ctr] = readConfigValue(ConfigSection + @"LOGEVENTS");
                        ctr++;
                        ButtonHandler[ctr] = new SettingsClickHandler(Set_Igo8_Fullscreen);
                        ButtonText[ctr] = pluginLang.readPluginField(LanguageSection + @"_iGO8_FULLSCREEN_TXT");
                        // This throws NullReferenceException if the node is missing. The catch
                        // below then logs the error, and every later slot on the page stays
                        // unfilled.
                        ButtonValue[ctr] = configxml.SelectSingleNode(@"/APPCONFIG/" + "_iGO8_FULLSCREEN").InnerText;
                        ctr++;
                        ButtonHandler[ctr] = null;
                        ButtonText[ctr] = "";
                        ButtonValue[ctr] = "";
                        ctr++;
                        ButtonHandler[ctr] = null;
                        ButtonText[ctr] = "";
                        ButtonValue[ctr] = "";
                        ctr++;

                    }
                }
                else//not advanced so skip these...
                {
                    if (this.currentpage == 1)
                    {
                        ButtonHandler[ctr] = new SettingsClickHandler(Set_iGO8_exe_path);
                        ButtonText[ctr] = pluginLang.readPluginField(LanguageSection + @"_iGO8_EXE");
                        // The same missing-node rule applies here: an absent node ends the page
                        // fill at this slot.
                        ButtonValue[ctr] = System.Web.HttpUtility.HtmlDecode(configxml.SelectSingleNode(@"/APPCONFIG/" + "_iGO8_EXE_PATH").InnerText);
                        ctr++;

                        ButtonHandler[ctr] = new SettingsClickHandler(SetIgo8WindowName);
                        ButtonText[ctr] = pluginLang.readPluginField(LanguageSection + @"_iGO8_WND_TXT");
                        ButtonValue[ctr] = System.Web.HttpUtility.HtmlDecode(configxml.SelectSingleNode(@"/APPCONFIG/" + "_iGO8_WND_NAME").InnerText);
                        ctr++;
                        ButtonHandler[ctr] = null;
                        ButtonText[ctr] = "";
                        ButtonValue[ctr] = "";
                        ctr++;
                        ButtonHandler[ctr] = null;
                        ButtonText[ctr] = "";
                        ButtonValue[ctr] = "";
                        ctr++;
                        ButtonHandler[ctr] = new SettingsClickHandler(SetLogEvents);
                        ButtonText[ctr] = pluginLang.readPluginField(LanguageSection + @"LOGEVENTS");
                        ButtonValue[ctr] = readConfigValue(ConfigSection + @"LOGEVENTS");
                        ctr++;
                        ButtonHandler[ctr] = new SettingsClickHandler(Set_Igo8_Fullscreen);
                        ButtonText[ctr] = pluginLang.readPluginField(LanguageSection + @"_iGO8_FULLSCREEN_TXT");
                        ButtonValue[ctr] = configxml.SelectSingleNode(@"/APPCONFIG/" + "_iGO8_FULLSCREEN").InnerText;
                        ctr++;
                        ButtonHandler[ctr] = null;
                        ButtonText[ctr] = "";
                        ButtonValue[ctr] = "";
                        ctr++;
                        ButtonHandler[ctr] = null;
                        ButtonText[ctr] = "";
                        ButtonValue[ctr] = "";
                        ctr++;
                        
                    }


                }//END show advanced settings option
            }
            catch (Exception e)
            {
                // Errors are only logged, so the page still opens with whatever slots were filled
                // before the failure.
                CFTools.writeError(e.Message, e.StackTrace);
            }
        }
        /// <summary>
        /// This Reads the data from the xml property indicated
        /// If null then it is set as ""
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        private string readConfigValue(string xpath)//try catch not needed becuase of if statement
        {
            // An absent node is treated as empty rather than an error.
            if (configxml.SelectSingleNode(xpath) != null)
            {
                // The value is reversed with HtmlDecode because updateConfig stores it HtmlEncoded
                // on top of normal XML escaping. For example, "a&b" is stored as the text
                // "a&amp;b".
                return System.Web.HttpUtility.HtmlDecode(configxml.SelectSingleNode(xpath).InnerText);
            }
            return "";
        }
        /// <summary>
        /// This updates that data in the xml if value is not null
        /// </summary>
        /// <param name="xpath"></param>
        /// <param name="xvalue"></param>
        private void updateConfig(string xpath, string xvalue)//try catch not needed becuase of if statement
        {
            // A missing node is silently ignored; no element is created for it.
            if (configxml.SelectSingleNode(xpath) != null)
            {
                // Stored encoded so that readConfigValue can decode it symmetrically.
                configxml.SelectSingleNode(xpath).InnerText = System.Web.HttpUtility.HtmlEncode(xvalue);
            }
        }

        /// <summary>
        /// This is where we create the setup controls and associated methods
        /// </summary>
        private void buildControls()
        {
            // Wired in the constructor, so each handler is attached once per Setup instance.
            this.CFSetup_ok += new EventHandler(section1_CFSetup_ok);
            this.CFSetup_cancel += new EventHandler(section1_CFSetup_cancel);
        }
        /// <summary>
        /// What do do when OK button is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void section1_CFSetup_ok(object sender, EventArgs e)
        {
            string dialogReturnButton = null;
            string dialogReturnKeyboard = null;
            object dialogReturnList = null;
            
            // The out arguments are always assigned by the call, so these resets do not change
            // behaviour.
            dialogReturnKeyboard = null;//MUST initalize all objects like so
            dialogReturnButton = null;
            try
            {


                // Nothing is written unless the user confirms the overwrite prompt. Any other
                // result leaves the files untouched and the dialog open.
                if (CF_systemDisplayDialog(CF_Dialogs.Message, LanguageReader.getText("APPLANG/SETUP/OVERWRITETEXT"), null, null, out dialogReturnButton, out dialogReturnKeyboard, out dialogReturnList, null, true, true, true, true, false, false, 1) == DialogResult.OK)
                {
                    // This rebuilds the same path stored in configfilepath, so the file loaded in
                    // the constructor is the one overwritten.
                    configxml.Save(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Centrafuse\" + PluginPath + ConfigurationFile);
                    // The file name is taken from the edited in-memory config, so a changed
                    // APPLANG value would write to a different language file than the one loaded.
                    languagexml.Save(PluginPathLanguages + configxml.SelectSingleNode(@"/APPCONFIG/" + "APPLANG").InnerText + ".xml");
                    // DialogResult is set only after both saves succeed. A failed save goes to the
                    // catch and leaves the dialog open.
                    DialogResult = DialogResult.OK;

                }
            }
            catch (Exception ex)
            {
                CFTools.writeError(ex.Message, ex.StackTrace);
            }
            
        }
        /// <summary>
        /// What to do when Cancel Button is Pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void section1_CFSetup_cancel(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;//Since we cancel we just dismiss
        }

        #region Pages 1

        #region igo.exe
        

        /// <summary>
        /// Change the location of the igo.exe using the onscreen file browser
        /// </summary>
        /// <param name="value"></param>
        void Set_iGO8_exe_path(ref object value)
        {
            object dialogReturnList = null;
            string dialogReturnKeyboard = null;
            string dialogReturnButton = null;

            // The config and button text change only when the file browser returns OK.
            if (CF_systemDisplayDialog(CF_Dialogs.FileBrowserDir, this.pluginLang.readPluginField(this.LanguageSection + @"_iGO8_EXE"), this.ButtonValue[(int)value], null, out dialogReturnKeyboard, out dialogReturnButton, out dialogReturnList, null, true, true, true, true, false, false, 1) == DialogResult.OK)
            {
                // The relative XPath still resolves here, because the document node is the context and
                // APPCONFIG is its root element.
                configxml.SelectSingleNode(@"APPCONFIG/" + "_iGO8_EXE_PATH").InnerText = System.Web.HttpUtility.HtmlEncode(dialogReturnKeyboard);

                // The button shows the raw text, while the XML holds the HtmlEncoded form.
                ButtonValue[(int)value] = dialogReturnKeyboard;
            }
        }
        #endregion

        #region Set Log State
        /// <summary>
        /// This allows the user to turn logging on or off
        /// </summary>
        /// <param name="value"></param>
        void SetLogEvents(ref object value)
        {
            // The toggle value arrives boxed and is stored as its string form through
            // updateConfig, so it is HtmlEncoded and skipped if the node is absent.
            updateConfig(ConfigSection + @"LOGEVENTS", value.ToString());
        }
        #endregion

        #region Change Igo Window Name System Should Look For
        void SetIgo8WindowName(ref object value)
        {
            // This opens the keyboard to enter the window name
            object dialogReturnList = null;
            string dialogReturnKeyboard = null;
            string dialogReturnButton = null;
            try
            {

                // The config and button text change only when the keyboard dialog returns OK. Any
                // other result keeps the previous name.
                if (CF_systemDisplayDialog(CF_Dialogs.Keyboard, this.pluginLang.readPluginField(this.LanguageSection + @"_iGO8_WND_TXT"), this.ButtonValue[(int)value], null, out dialogReturnKeyboard, out dialogReturnButton, out dialogReturnList, null, true, true, true, true, false, false, 1) == DialogResult.OK)
                {
                    // This throws if the node is missing; the catch below logs it and the button
                    // text stays unchanged.
                    configxml.SelectSingleNode(@"/APPCONFIG/" + "_iGO8_WND_NAME").InnerText = System.Web.HttpUtility.HtmlEncode(dialogReturnKeyboard);
                    ButtonValue[(int)value] = dialogReturnKeyboard;
                }
                
            }
            catch (Exception ex)
            {
                CFTools.writeError(ex.Message, ex.StackTrace);
            }
        }
        #endregion

        #region Toggle Igo8 FullScreen
        void Set_Igo8_Fullscreen(ref object value)
        {
            // The same storage rule as SetLogEvents applies: ToString of the boxed value, encoded,
            // and ignored if the node is absent.
            updateConfig(ConfigSection + @"_iGO8_FULLSCREEN", value.ToString());
        }
        #endregion
        #endregion

    }
}
