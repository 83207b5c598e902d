/*
 * Shows a registration web page for a device serial number and saves in user settings whether to
 * ask again. When shown, the form hides itself, points the embedded browser at the page and
 * reappears on the first completed load. A one-second timer counts down before the do-not-remind
 * button returns to its plain text. Each button saves the choice and closes the form; a load
 * recognised as the post-registration page hides the buttons and marks the device as registered.
 */
using Corporate.Bravevik;
using Corporate.Bravevik.ByProduct;
using System;
using System.Windows.Forms;
using SMP2_reader.Properties;
using Utils;
using GuiControls;
using System.Linq;
using System.Globalization;

namespace SMP2_reader
{
    public partial class Registration : Form
    {
        /// <summary>
        /// Only the first DocumentCompleted brings the form forward; later loads only run the
        /// success check.
        /// </summary>
        int _counterDocumentComplete = 0;
        string _NotRemind;
        /// <summary>
        /// Countdown in seconds. With 5, the button reads "(5)" on load and (4) to (1) on later
        /// ticks, and it is enabled on the fifth tick.
        /// </summary>
        int _timeToEnableButtons = 5;
        string _serialNumber=string.Empty;
        string _language=string.Empty;
        /// <summary>
        /// The UI culture comes from the saved languageCulture setting, not from language, which
        /// only selects the page language.
        /// </summary>
        public Registration(string serialNumber, string language="en")
        {
            Application.CurrentCulture = new CultureInfo(Properties.Settings.Default.languageCulture);
            System.Threading.Thread.CurrentThread.CurrentUICulture = Application.CurrentCulture;
            _serialNumber = serialNumber;
            _language = language;
            
            InitializeComponent();
        }

        private void Registration_Shown(object sender, EventArgs e)
        {
            // The form stays hidden until the page has loaded, so the user never sees an empty
            // browser.
            this.Hide();
            loadForm(_serialNumber, _language);
            this.timer1.Interval = 1000;
            this.timer1.Start();
        }

        public void loadForm(string serialNumber, string language="en")
        {
            
            // Any language outside the supported list falls back to English.
            if (!SMP2.REGISTRATION_VALID_LANGUAGES.Contains(language))
            {
                language = "en";
            }
            
            // The serial number fills both serial fields of the form query.
            string default_url = String.Format("http://www.bravevik.com/rfsafety/{0}/?option=com_rsform&formId=4&form[Control]=wc2G0A1M6&form[Product_model][]=SMP2%20&Itemid=662&form[Serial_number]={1}&form[Serial_number_cb]={1}", language, serialNumber);
            
            webBrowserRegistration.ScriptErrorsSuppressed=true;
            DebugUtils.Trace("Reaching for registration URL "+ default_url);
            webBrowserRegistration.Navigate(default_url);
            
        }
        private void buttonDoNotRemind_Click(object sender, EventArgs e)
        {
            // Saving false stops future prompts; Remind later saves true so the prompt appears
            // again.
            Properties.Settings.Default.tobeRegistered = false;
            Properties.Settings.Default.Save();
            this.Close();
        }

        private void buttonRemindLater_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.tobeRegistered = true;
            Properties.Settings.Default.Save();
            this.Close(); 
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            _timeToEnableButtons -= 1;
            if (_timeToEnableButtons == 0)
                {
                    buttonDoNotRemind.Enabled = true;
                    buttonDoNotRemind.Text = _NotRemind;
                    timer1.Stop();
                }
                else
                {
                    buttonDoNotRemind.Text = _NotRemind + "  (" + _timeToEnableButtons.ToString() + ")";
                }
        }

        private void Registration_Load(object sender, EventArgs e)
        {
            _NotRemind = buttonDoNotRemind.Text;             
            buttonDoNotRemind.Text = _NotRemind + "  (" + _timeToEnableButtons.ToString() + ")";
        }

        /// <summary>
        /// A load counts as a completed registration when its base points to the public website and
        /// the page no longer holds the form's hidden control value.
        /// </summary>
        private void webBrowserRegistration_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            _counterDocumentComplete+=1;
            if (_counterDocumentComplete == 1)
            {
                GuiUtils.CallMethodThatUpdatesControlUI(this, GUI_BringRegistrationFront);
            }
              
            // when registration done succcessfully, Bravevik BPD web gets back to its website. Then we check this text to find out if this is the case
            // Do not use title in case it is case sensitive
            if (this.webBrowserRegistration.DocumentText.Contains("<base href=\""+Contact.PUBLIC_WEBSITE_RFSafety) &&
              !this.webBrowserRegistration.DocumentText.Contains("value=\"wc2G0A1M6\""))
            {
                GuiUtils.HideControl(label1);
                GuiUtils.HideControl(buttonDoNotRemind);
                GuiUtils.HideControl(this.buttonRemindLater);
                Settings.Default.tobeRegistered = false;
                Settings.Default.Save();
                
            }
	    }

        private void GUI_BringRegistrationFront()
        {
            this.Show();
            this.Activate();

        }

    }
}
