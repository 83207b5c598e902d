/*
 * Read-only panel showing FFT measurement results: the peak value and the frequency where it
 * occurs, a global value whose label depends on its kind, the span and an optional filter. Callers
 * write strings through the properties, which pass the text to the controls via GuiUtils. Clear
 * blanks every field.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using Charting = System.Windows.Forms.DataVisualization.Charting;
using Utils;

namespace SMP2_reader {
    public class Form_Panel_FFT_Measurement : System.Windows.Forms.UserControl {

        #region properties

        public string maxValue {
            get { return textBoxValuesHeaderMax.Text; }
            set { GuiUtils.SetText(textBoxValuesHeaderMax, value); }
        }

        public string maxFrequency {
            get { return _maxFreq; }
            set {
                _maxFreq = value;
                // The label shows the "Max at" prefix followed by the frequency; _maxFreq keeps
                // the bare frequency for the getter.
                GuiUtils.SetText(labelValuesHeaderMax, SMP2_reader.Properties.Resources.Max_at + " " + _maxFreq);
            }
        }
        
        public string globalValue {
            get { return textGlobalBoxValue.Text; }
            set { GuiUtils.SetText(textGlobalBoxValue, value); }
        }
        
        public string spanValue {
            get { return textBoxSpan.Text; }
            set { GuiUtils.SetText(textBoxSpan, value); }
        }

        public string filterValue {
            get { return textBoxFilter.Text; }
            set {
                GuiUtils.SetText(textBoxFilter, value);
                // The check reads back through the getter; an empty filter hides both the box and
                // its label, any other text shows them.
                if (filterValue == "") {
                    GuiUtils.HideControl(textBoxFilter);
                    GuiUtils.HideControl(labelFilter);
                } else {
                    GuiUtils.ShowControl(textBoxFilter);
                    GuiUtils.ShowControl(labelFilter);
                }
            }
        }

        #endregion

        #region variables

        /// <summary>
        /// Kept separately because the label text also contains the prefix.
        /// </summary>
        private string _maxFreq = "";

        private IContainer components;
        private TextBox textBoxValuesHeaderMax;
        private Label labelValuesHeaderMax;
        private TextBox textBoxFilter;
        private Label labelFilter;
        private TextBox textBoxSpan;
        private Label labelSpan;
        private TextBox textGlobalBoxValue;
        private Label labelGlobalValue;

        #endregion

        /// <summary>
        /// Labels are set from resources after InitializeComponent, so these texts replace the
        /// designer values.
        /// </summary>
        public Form_Panel_FFT_Measurement() {
            InitializeComponent();
            labelValuesHeaderMax.Text = SMP2_reader.Properties.Resources.Max_at;
            labelGlobalValue.Text = SMP2_reader.Properties.Resources.Total_value_colon;
            labelFilter.Text = SMP2_reader.Properties.Resources.Filter_colon;
        }


        /// <summary>
        /// Code 1 labels the value as total peak, 2 as DC, and any other number as total RMS.
        /// </summary>
        public void setGlobalValue(int GlobalValue) {
            switch (GlobalValue) {
                case 1:
                    GuiUtils.SetText(labelGlobalValue, SMP2_reader.Properties.Resources.Total_Peak_value_colon);
                    break;
                case 2:
                    GuiUtils.SetText(labelGlobalValue, SMP2_reader.Properties.Resources.DC_value_colon);
                    break;
                default:
                    GuiUtils.SetText(labelGlobalValue, SMP2_reader.Properties.Resources.Total_RMS_value_colon);
                    break;
            }
        }

        /// <summary>
        /// Setting the filter to empty also hides its box and label. The max label is blanked
        /// directly, so _maxFreq keeps its last value.
        /// </summary>
        internal void Clear() {
            maxValue = string.Empty;
            GuiUtils.SetText(labelValuesHeaderMax, string.Empty);
            globalValue = string.Empty;
            spanValue = string.Empty;
            filterValue = string.Empty;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form_Panel_FFT_Measurement));
            textBoxValuesHeaderMax = new TextBox();
            labelValuesHeaderMax = new Label();
            textBoxFilter = new TextBox();
            labelFilter = new Label();
            textBoxSpan = new TextBox();
            labelSpan = new Label();
            textGlobalBoxValue = new TextBox();
            labelGlobalValue = new Label();
            SuspendLayout();
            // 
            // textBoxValuesHeaderMax
            // 
            textBoxValuesHeaderMax.BackColor = Color.White;
            resources.ApplyResources(textBoxValuesHeaderMax, "textBoxValuesHeaderMax");
            textBoxValuesHeaderMax.Name = "textBoxValuesHeaderMax";
            textBoxValuesHeaderMax.ReadOnly = true;
            // 
            // labelValuesHeaderMax
            // 
            resources.ApplyResources(labelValuesHeaderMax, "labelValuesHeaderMax");
            labelValuesHeaderMax.Name = "labelValuesHeaderMax";
            // 
            // textBoxFilter
            // 
            textBoxFilter.BackColor = Color.White;
            resources.ApplyResources(textBoxFilter, "textBoxFilter");
            textBoxFilter.Name = "textBoxFilter";
            textBoxFilter.ReadOnly = true;
            // 
            // labelFilter
            // 
            resources.ApplyResources(labelFilter, "labelFilter");
            labelFilter.Name = "labelFilter";
            // 
            // textBoxSpan
            // 
            textBoxSpan.BackColor = Color.White;
            resources.ApplyResources(textBoxSpan, "textBoxSpan");
            textBoxSpan.Name = "textBoxSpan";
            textBoxSpan.ReadOnly = true;
            // 
            // labelSpan
            // 
            resources.ApplyResources(labelSpan, "labelSpan");
            labelSpan.Name = "labelSpan";
            // 
            // textGlobalBoxValue
            // 
            textGlobalBoxValue.BackColor = Color.White;
            resources.ApplyResources(textGlobalBoxValue, "textGlobalBoxValue");
            textGlobalBoxValue.Name = "textGlobalBoxValue";
            textGlobalBoxValue.ReadOnly = true;
            // 
            // labelGlobalValue
            // 
            resources.ApplyResources(labelGlobalValue, "labelGlobalValue");
            labelGlobalValue.Name = "labelGlobalValue";
            // 
            // Form_Panel_FFT_Measurement
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(textGlobalBoxValue);
            Controls.Add(labelGlobalValue);
            Controls.Add(textBoxSpan);
            Controls.Add(labelSpan);
            Controls.Add(textBoxFilter);
            Controls.Add(labelFilter);
            Controls.Add(textBoxValuesHeaderMax);
            Controls.Add(labelValuesHeaderMax);
            Name = "Form_Panel_FFT_Measurement";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
