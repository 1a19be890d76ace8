// The stand-in for the host's plug-in SDK (namespace centrafuse.Plugins): the settings page that
// the host shows modally, eight rows a page, and the host's dialogs. The host and its SDK can't be
// had; this is written from the plug-in's calls alone.
namespace centrafuse.Plugins
{
    using centrafuse.Plugins.CFControls;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public delegate void SettingsClickHandler(ref object value);

    public enum SetupButton { One, Two, Three, Four, Five, Six, Seven, Eight }

    public enum CF_Dialogs { Message, Keyboard, FileBrowserDir }

    public class CFSetup : Form
    {
        public ConfigReader pluginConfig;
        public ConfigReader pluginLang;
        public Form MainForm;
        public int totalpages;
        public int currentpage;
        public bool CF_showAdvancedSettings = CFHost.showAdvancedSettings;
        public SettingsClickHandler[] ButtonHandler = new SettingsClickHandler[8];
        public string[] ButtonText = new string[8];
        public string[] ButtonValue = new string[8];
        public event EventHandler CFSetup_ok;
        public event EventHandler CFSetup_cancel;
        private Button[] rows = new Button[8];

        public void CF_loadConfig(string path)
        {
            pluginConfig = new ConfigReader(path);
        }

        public void CF_loadLang(string path)
        {
            pluginLang = new ConfigReader(path);
        }

        /// <summary>
        /// The page: a TITLE label, eight rows, and the OK and CANCEL buttons.
        /// </summary>
        public void buildSetup()
        {
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 380);
            Controls.Add(new Label { Name = "TITLE", Bounds = new Rectangle(10, 10, 400, 24) });
            for (int i = 0; i < rows.Length; i++)
            {
                int index = i;
                rows[i] = new Button { Name = "ROW" + (i + 1), Bounds = new Rectangle(10, 40 + 36 * i, 400, 32), TextAlign = ContentAlignment.MiddleLeft, UseMnemonic = false };
                rows[i].Click += delegate { pressRow(index); };
                Controls.Add(rows[i]);
            }
            Button ok = new Button { Name = "OK", Bounds = new Rectangle(10, 336, 195, 36) };
            ok.Click += delegate { if (CFSetup_ok != null) CFSetup_ok(this, EventArgs.Empty); };
            Button cancel = new Button { Name = "CANCEL", Bounds = new Rectangle(215, 336, 195, 36) };
            cancel.Click += delegate { if (CFSetup_cancel != null) CFSetup_cancel(this, EventArgs.Empty); };
            Controls.AddRange(new Control[] { ok, cancel });
        }

        public void loadSetupPage()
        {
            readConfig();
            for (int i = 0; i < rows.Length; i++)
            {
                showRow(i);
            }
        }

        public virtual void readConfig() { }

        private void showRow(int i)
        {
            rows[i].Text = (ButtonHandler[i] == null) ? "" : ButtonText[i] + ": " + ButtonValue[i];
        }

        /// <summary>
        /// A row whose value reads True or False is a switch: it flips and the handler gets the
        /// new bool. Any other row hands its handler the row's index.
        /// </summary>
        private void pressRow(int i)
        {
            if (ButtonHandler[i] == null)
            {
                return;
            }
            object value = i;
            bool on;
            if (bool.TryParse(ButtonValue[i], out on))
            {
                ButtonValue[i] = (!on).ToString();
                value = !on;
            }
            ButtonHandler[i](ref value);
            showRow(i);
        }

        public void CF_updateButtonText(string name, string text)
        {
            Controls[name].Text = text;
        }

        public void CF_updateText(string name, string text)
        {
            Controls[name].Text = text;
        }

        /// <summary>
        /// A modal dialog with OK and Cancel. Keyboard and FileBrowserDir let the user type,
        /// starting from value; resultvalue holds what the box holds.
        /// </summary>
        public DialogResult CF_systemDisplayDialog(CF_Dialogs dialog, string text, string value, string extra, out string resultvalue, out string resulttext, out object resultobject, skinListboxItem[] items, bool option1, bool option2, bool option3, bool option4, bool option5, bool option6, int display)
        {
            using (Form form = new Form())
            {
                form.StartPosition = FormStartPosition.CenterScreen;
                form.ClientSize = new Size(400, 130);
                TextBox box = new TextBox { Name = "VALUE", Text = value, Bounds = new Rectangle(10, 44, 380, 24), Visible = dialog != CF_Dialogs.Message };
                Button ok = new Button { Name = "OK", Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(10, 84, 185, 36) };
                Button cancel = new Button { Name = "CANCEL", Text = LanguageReader.getText("APPLANG/BUTTONS/CANCEL"), DialogResult = DialogResult.Cancel, Bounds = new Rectangle(205, 84, 185, 36) };
                form.Controls.AddRange(new Control[] { new Label { Text = text, Bounds = new Rectangle(10, 10, 380, 24) }, box, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                DialogResult result = form.ShowDialog();
                resultvalue = box.Text;
                resulttext = box.Text;
                resultobject = null;
                return result;
            }
        }
    }
}

namespace centrafuse.Plugins.CFControls
{
    public class skinListboxItem
    {
    }
}
