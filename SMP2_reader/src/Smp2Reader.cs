/*
 * Main window of the SMP reader. The SMP constructor first chains to the parameterless
 * constructor, which loads user settings and the UI culture, builds the controls and derives date
 * and time formats from the current culture. It also registers a Ctrl+Alt+D key sequence that
 * toggles the maintenance menu, and creates a live timer that starts disabled; only after all of
 * this is the device object stored in _smp. Other members finish a device log upload by moving the
 * file to the chosen path and opening it, set the window and model texts, and lay out and fill the
 * snapshot list. Many fields hold state shared with members of the partial class that are not in
 * this file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Security.Permissions; // PermissionSet attribute
using System.Runtime.InteropServices; // ComVisible attribute
using System.Threading;
using System.Timers;

using System.Data;
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;

using Utils;
using GuiControls;

using Physics;
using static Physics.EmData;
using static Physics.Geometry;

using Smp;
using Smp2Commands;
using Smp2Controls;
using PhysicsControls;

using Microsoft.Win32;

namespace SMP2_reader
{
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name="FullTrust")]
    public partial class Smp2Reader : Form
    {
        /// <summary>
        /// Runs the parameterless constructor first, so settings, controls, formats and the timer
        /// all exist before _smp is assigned. Anything that runs inside that constructor and reads
        /// _smp would find it null.
        /// </summary>
        public Smp2Reader(Smp.SMP2 smp): this()
        {
            _smp = smp;
        }
        #region Main Class Parameters - CONSTANTS and FLAGS
        private bool _screenShotsToBeUpdated = true;
        private Utils.LockLimitedQueue _new_live_data_retriever_lock = new LockLimitedQueue(1);

#region DEBUG and TRACE
        private const bool IS_DEBUG_MODE = false;
        private const bool TRACE_RAM_USE = false;
#endregion

#region Timer Setup
        /// <summary>
        /// The live timer is created with the slow period of 1000 ms; the fast period of 500 ms is
        /// exactly half of it.
        /// </summary>
        protected const int TIMER_LIVE_FAST_PERIOD_MS = 500;
        protected const int TIMER_LIVE_SLOW_PERIOD_MS = 1000;
        /// <summary>
        /// Given in seconds, unlike the two periods above, which are in milliseconds, so compare it
        /// with elapsed seconds and not with a timer interval.
        /// </summary>
        private const double LIVE_TIMEOUT_BEFORE_HOME_S = 5;
#endregion

#region Counts and Chart Limits
        /// <summary>
        /// Set to int.MaxValue, so a point count compared against it never exceeds the limit in
        /// practice, and the live chart is effectively uncapped.
        /// </summary>
        private const int MAX_POINTS_IN_LIVE_CHART = int.MaxValue;
#endregion
        
#endregion

        #region Main Class Parameters - VARIABLES
        private Spectrogram _spectrogram;
        
        private ButtonAutozeroWphDc button_live_zero;

#region Units and Options
        /// <summary>
        /// Starting display settings: field shown in V_per_m and unweighted filtering.
        /// </summary>
        private FieldUnits.Units _unitsDisplayedOnSMP = FieldUnits.Units.V_per_m;
        EmData.Filtering _FieldTypeDisplayedOnSMP = EmData.Filtering.Unweighted;
#endregion

#region FLAGS and Logic
        private Form_Panel_Temporal_Measurement _MeasurementTemporalInformation;
        private Form_Panel_FFT_Measurement _MeasurementFFTInformation;
        private ProbeController _tab_probe;
        private bool _fft_cursor_just_moved = false;

        private List<Control> _my_hidden_tabs;
        private Smp2Reader.UI _mode;
        private bool _measurementsToBeUpdated = false;
        private bool _registrationAlreadyAskInSession = false;
        private bool _liveViewFreeze = false;

        private FwUpdateTrigger _automaticUpdate;

#region CareWithThisTagsAndTables
        /// <summary>
        /// Assigned only by the SMP constructor and stays null when the form is built with the
        /// parameterless constructor alone. SetSmp2_or_Smp_Texts reads _smp.comms, so that method
        /// needs the SMP constructor to have finished.
        /// </summary>
        private Smp.SMP2 _smp;
        private Point? _prevPosition = null;
        private int _indexItemListViewMeasurementToGetSamplesInformation = 0;

        private List<String> _snapshotsToDownload;
        private List<String> _snapshotsDownloaded;
        private List<ListViewItem> _measurementToDownload;

        private Point _chartPointMouseDown;
        private Double _chartCursorPositionMouseDown;

        private DataTable _measurementDataTable = null;
        private List<DataTable> _SamplesTable;

        private actions _currentAction;

        private ListViewItem _ItemMeasureSelected;
        private infoListViewMeasurement _ItemMeasureSelectedTag;
        private Utils.PausableTimer _timer_live;
        private bool _MeasurementDownloadInProgress = false;
        private bool _emptySamplesPageRetried = false;
        /// <summary>
        /// Set to -1 to mean no measurement row is selected, as opposed to index 0, which is the
        /// first row.
        /// </summary>
        private int _ItemMeasureSelectedIndex = -1;
        /// <summary>
        /// Set to -1 when no snapshot row is chosen; GUI_ListViewSnapshotsFill sets it to 0 when
        /// the table has exactly one row.
        /// </summary>
        private int _lineSnapshotsSelected = -1;

        private String _offset_last_samples_result;
        private int _samplesNumber = 0;

        private bool _cancelGetSample = false;
        private String _exportPath;
        private String _exportFileName;
        private bool _allMeasurementInOneFile = false;
        private String _messageMeasureEmpty;
        private String _captionMEasureEmpty;
                
        /// <summary>
        /// These five format strings are built once in the constructor from the thread culture at
        /// that moment; later culture changes do not rebuild them.
        /// </summary>
        private String _dateFormat;
        private String _timeFormat;
        private String _timeFormatWithMillisecond;
        private String _longDateTimeFormatWithMillisecond;
        private String _longDateTimeFormat;
        /// <summary>
        /// Set to true by LoadUserSettings only when the UI culture name is en-US. Nothing in this
        /// file sets it back to false.
        /// </summary>
        private bool _heightInFeet;

        private ReplyMeasureStatus _answerLastStatus;
        private KeyTracker _key_tracker;
        private Physics.Geometry.Axis _fft_axis;
        private long _last_reply_sample_sys_tick;
        private bool _closing_form;
        private ReplyFftGet _last_fft_data;
        private int _lost_fft_count;
        private SpectrumAverager _spectrum_averager;
        private System.Windows.Forms.ToolTip _tooltip = new System.Windows.Forms.ToolTip();
        /// <summary>
        /// Plain object used only as a lock target, so code that locks on it does not depend on any
        /// other object's identity.
        /// </summary>
        private object _loading_measurements_lock = new object();
        #endregion
        #endregion
        #endregion

        #region Controls
        /// <summary>
        /// The designer fields below are set up inside InitializeComponent. The constructor uses
        /// panelMeasurementInformation and clockTextBoxFactoryDateTime only after that call.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip menuStripMain;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelGeneral;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelIconConnectionState;
        private System.Windows.Forms.TabControl tabControlMain;
        private System.Windows.Forms.TabPage tabPageMeasurement;
        private System.Windows.Forms.TabPage tabPageSnapshots;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ListView listViewSnapshots;
        private System.Windows.Forms.PictureBox pictureBoxScreenshots;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.SplitContainer splitContainerVerticalList_Data;
        private System.Windows.Forms.ListView listViewMeasurement;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonEraseSnapshots;
        private System.Windows.Forms.Button buttonSaveSnapshots;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button buttonEraseMeasurement;
        private System.Windows.Forms.Button buttonExportMeasurement;
        private System.Windows.Forms.SplitContainer splitContainerMeasurmentAll;
        private System.Windows.Forms.DataVisualization.Charting.Chart chart1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.TabPage tabPageLive;
        private System.Windows.Forms.Panel panelValuesHeader;
        private System.Windows.Forms.TabPage tabPageSMP;
        private System.Windows.Forms.GroupBox groupBoxFactoryDevice;
        private System.Windows.Forms.Label labelFactoryHWVersion;
        private System.Windows.Forms.TextBox textBoxFactoryMicroSerial;
        private System.Windows.Forms.TextBox textBoxFactoryHWVersion;
        private System.Windows.Forms.Label labelFactoryUcSerial;
        private System.Windows.Forms.TextBox textBoxFactoryModel;
        private System.Windows.Forms.Label labelFactoryModel;
        private System.Windows.Forms.TextBox textBoxFactoryDevSerial;
        private System.Windows.Forms.Label labelFactoryDevice;
        private System.Windows.Forms.Label labelFactoryDate;
        private System.Windows.Forms.GroupBox groupBoxInfoDiscUsage;
        private System.Windows.Forms.DataVisualization.Charting.Chart chartDiskUse;
        private System.Windows.Forms.Label labelTotalDisk;
        private System.Windows.Forms.TextBox textBoxDiskUsed;
        private System.Windows.Forms.Label labelDiskFree;
        private System.Windows.Forms.Label labelDiskUsed;
        private System.Windows.Forms.TextBox textBoxDiskTotal;
        private System.Windows.Forms.TextBox textBoxDiskFree;
        private System.Windows.Forms.Button buttonFactorySyncDate;
        private System.Windows.Forms.GroupBox groupBoxInfoBattery;
        private System.Windows.Forms.Button buttonFactoryEraseAllData;
        private System.Windows.Forms.GroupBox groupBoxInfoStatistic;
        private System.Windows.Forms.TextBox textBoxLiveH;
        private System.Windows.Forms.TextBox textBoxLiveLong;
        private System.Windows.Forms.TextBox textBoxLiveLat;
        private System.Windows.Forms.Label labelLiveHeight;
        private System.Windows.Forms.Label labelLiveLongitude;
        private System.Windows.Forms.Label labelLiveLatitude;
        private System.Windows.Forms.GroupBox groupBoxLiveFieldValues;
        private System.Windows.Forms.Label labelLiveField;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label labelLiveUnits;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label labelLiveX;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label labelLiveY;
        private System.Windows.Forms.Label labelLiveZ;
        private System.Windows.Forms.Label labelFactoryFirmV;
        private System.Windows.Forms.TextBox textBoxFactoryFirmVersion;
        private System.Windows.Forms.WebBrowser webBrowserLive;
        private System.Windows.Forms.Label labelLiveDate;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.TabPage tabPageControlCenter;
        private System.Windows.Forms.Button buttonSendControlCenter;
        private System.Windows.Forms.GroupBox groupBoxCCSiteInformation;
        private System.Windows.Forms.Button buttonCCSearchAddress;
        internal System.Windows.Forms.Label label24;
        private System.Windows.Forms.Button buttonCCUploadPicture;
        private System.Windows.Forms.PictureBox pictureBoxControlCenter;
        internal System.Windows.Forms.Label label25;
        internal System.Windows.Forms.Label label26;
        internal System.Windows.Forms.Label label35;
        internal System.Windows.Forms.TextBox textBoxCCCity;
        internal System.Windows.Forms.Label labelCCAddress;
        internal System.Windows.Forms.TextBox textBoxCCAddress;
        private System.Windows.Forms.Button buttonCCSearchCoordinates;
        private System.Windows.Forms.WebBrowser webBrowserControlCenter;
        internal System.Windows.Forms.TextBox TextBoxGPSY;
        internal System.Windows.Forms.Label label29;
        internal System.Windows.Forms.TextBox TextBoxGPSX;
        internal System.Windows.Forms.Label label30;
        internal System.Windows.Forms.TextBox TextHeight;
        internal System.Windows.Forms.Label label31;
        internal System.Windows.Forms.GroupBox groupBoxCCValueMeasured;
        internal System.Windows.Forms.Label LabelUnits;
        internal System.Windows.Forms.Label labelCCSerial;
        internal System.Windows.Forms.Label labelCCProbe;
        internal System.Windows.Forms.Label LabelCCFieldValue;
        internal System.Windows.Forms.TextBox TextBoxSerial;
        internal System.Windows.Forms.TextBox TextBoxProbe;
        internal System.Windows.Forms.TextBox TextBoxField;
        internal System.Windows.Forms.TextBox TextBoxDate;
        internal System.Windows.Forms.TextBox TextBoxTime;
        internal System.Windows.Forms.Label labelCCTime;
        internal System.Windows.Forms.Label labelCCDate;
        private System.Windows.Forms.Button buttonCCCancel;
        private System.Windows.Forms.Button buttonCCSendControlCenter;
        private System.Windows.Forms.OpenFileDialog openFileDialogUpdateFirmware;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBarDownload;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelnbsp1;
        private System.Windows.Forms.DataGridView GridViewSamples;
        private System.Windows.Forms.CheckBox checkBoxLiveAutoCenterMap;
        private System.Windows.Forms.ToolStripMenuItem updateFirmwareToolStripMenuItem;
        private System.Windows.Forms.Label labelInfoSamples;
        private System.Windows.Forms.TextBox textBoxSamples;
        private System.Windows.Forms.Label labelInfoMeasurement;
        private System.Windows.Forms.TextBox textBoxMeasurements;
        private System.ComponentModel.BackgroundWorker backgroundWorkerHTTPrequest;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.Button buttonCancelDownload;
        private System.Windows.Forms.Button buttonRemovePicture;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemHelp;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reloadMeasurementsToolStripMenuItem;
        private System.Windows.Forms.Button buttonResetZoom;
        private System.Windows.Forms.Button buttonShowSnapshots;
        private System.Windows.Forms.Button buttonStartStopMeasurement;
        private System.Windows.Forms.Label labelLiveProbeSerial;
        private System.Windows.Forms.Label labelLiveProbe;
        private System.Windows.Forms.Button buttonSeeAllSnapshots;
        private System.Windows.Forms.Button buttonMakeScreenshot;
        private System.Windows.Forms.ToolStripMenuItem reloadSnapshotsToolStripMenuItem;
        private System.Windows.Forms.GroupBox groupBoxLiveFilter;
        private System.Windows.Forms.Button buttonExpansionFilter100Hz;
        private System.Windows.Forms.Button buttonExpansionFilter25Hz;
        private System.Windows.Forms.Button buttonExpansionFilter10Hz;
        private System.Windows.Forms.Button buttonExpansionFilter1Hz;
        private System.Windows.Forms.GroupBox groupBoxLiveField;
        private System.Windows.Forms.Button buttonExpansionFieldH;
        private System.Windows.Forms.Button buttonExpansionFieldE;
        private System.Windows.Forms.Label labelEllapsedTimeValue;
        private System.Windows.Forms.Label labelEllapsedTime;
        private BatteryIndicator.Indicator indicatorBattery;
        private BatteryIndicator.Indicator indicatorBatteryLive;
        private System.Windows.Forms.GroupBox groupBoxLiveGain;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.Label labelLiveXmV;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.Label labelLiveYmV;
        private System.Windows.Forms.Label labelLiveZmV;
        private System.Windows.Forms.Label labelLiveZmVNoise;
        private System.Windows.Forms.Label labelLiveYmVNoise;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.Label labelLiveXmVNoise;
        private System.Windows.Forms.GroupBox groupBoxVoltage;
        private System.Windows.Forms.DataVisualization.Charting.Chart chartLive;
        private System.Windows.Forms.GroupBox groupBoxLiveSpan;
        private System.Windows.Forms.GroupBox groupBoxLiveLimitList;
        private System.Windows.Forms.ListBox listBoxLimit;
        private System.Windows.Forms.ToolStripMenuItem testToolStripMenuItem;
        private System.Windows.Forms.Label labelMeasurementName;
        private System.Windows.Forms.TextBox textBoxMeasurementName;
        private System.Windows.Forms.ToolStripMenuItem updateExpBoardToolStripMenuItem;
        private System.Windows.Forms.Label labelFactoryFirmExpV;
        private System.Windows.Forms.TextBox textBoxFactoryFirmExpVersion;
        private System.Windows.Forms.SplitContainer splitContainerInfoMeasurementDataGrid;
        private System.Windows.Forms.WebBrowser webBrowserMeasurementInformation;
        private System.Windows.Forms.ToolStripMenuItem updateToolStripMenuItem;
        private System.Windows.Forms.Panel panelMeasurementInformation;
        internal System.Windows.Forms.TextBox textBoxValuesHeaderLatitude;
        internal System.Windows.Forms.TextBox textBoxValuesHeaderLongitude;
        internal System.Windows.Forms.Label labelValuesHeaderLongitude;
        internal System.Windows.Forms.Label labelValuesHeaderLatitude;
        private System.Windows.Forms.Label labelValuesHeaderProbe;
        private System.Windows.Forms.TextBox textBoxValuesHeaderProbe;
        private System.Windows.Forms.Label labelValuesHeaderFrequencies;
        private System.Windows.Forms.TextBox textBoxValuesHeaderFrequencies;
        private System.Windows.Forms.Label labelValuesHeaderMeasurementInformation;
        private System.Windows.Forms.Label labelProbeGainValue;
        private System.Windows.Forms.Label labelProbeGainMode;
        private System.Windows.Forms.ComboBox comboBoxProbeGainValue;
        private System.Windows.Forms.ComboBox comboBoxProbeGainMode;
        private System.Windows.Forms.Label labelLiveAdicionalValue;
        private System.Windows.Forms.Label labelAdicionalText;
        private System.Windows.Forms.CheckedListBox checkedListBoxFFTAxes;
        private System.Windows.Forms.GroupBox groupBoxLiveMode;
        private System.Windows.Forms.Button buttonLiveFrequencial;
        private System.Windows.Forms.Button buttonLiveTemporal;
        private System.Windows.Forms.Button buttonLiveMaxhold;
        private System.Windows.Forms.Label labelLiveOverRange;
        private System.Windows.Forms.Button buttonLiveFrequencialLog;
        private System.Windows.Forms.Button buttonFreeze;
        private System.Windows.Forms.Label labelCursorFFT;
        private System.Windows.Forms.ListBox listBoxUnits;
        private System.Windows.Forms.ToolStripMenuItem testToolStripMenuItem1;
        private System.Windows.Forms.Label labelHeaderRMSorPeak;
        private System.Windows.Forms.Label labelMAxFastRMS;
        private System.Windows.Forms.ToolStripMenuItem maintenanceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem logDebugTracesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deviceLogToolStripMenuItem;
        private System.Windows.Forms.SaveFileDialog saveFileDialogDeviceLog;
        private System.Windows.Forms.ToolStripMenuItem productRegistrationToolStripMenuItem;
        private System.Windows.Forms.Label labelFFTAxis;
        private System.Windows.Forms.RadioButton radioButtonFFTAxisT;
        private System.Windows.Forms.RadioButton radioButtonFFTAxisZ;
        private System.Windows.Forms.RadioButton radioButtonFFTAxisY;
        private System.Windows.Forms.RadioButton radioButtonFFTAxisX;
        private System.Windows.Forms.GroupBox groupBoxLiveViewStaticVariable;
        private System.Windows.Forms.Button buttonLiveVariableField;
        private System.Windows.Forms.Button buttonLiveStaticVariableField;
        private System.Windows.Forms.Button buttonLiveStaticField;
        private System.Windows.Forms.ComboBox comboBoxExpBoardSpan;
        private System.Windows.Forms.PictureBox pictureBoxSpectrogram;
        private System.Windows.Forms.PictureBox pictureBoxSpectrogramLegend;
        private System.Windows.Forms.Label labelSpectrogramMaxLevel;
        private System.Windows.Forms.Label labelSpectrogramMinLevel;
        private GuiControls.ClockTextBox clockTextBoxFactoryDateTime;
        private System.Windows.Forms.Button buttonWPH_DC_Zero_FAKE;
        private System.Windows.Forms.Label labelInfoMaxSamples;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button buttonLiveReset_FAKE;
        private System.Windows.Forms.Label Label_Max_hold_seconds;
        private System.Windows.Forms.ListView listViewLiveChartLimitLines;
        private System.Windows.Forms.Button buttonLiveLimitLines;
        private System.Windows.Forms.Button button1;
        private PhysicsControls.SpectrumAveragerViewerControl spectrumAveragerViewerControl_Live;
        private GuiControls.ToggleSwitch toggleSwitchFFTStats;
        private System.Windows.Forms.Label labelFftAdvanced;
        private System.Windows.Forms.SplitContainer splitContainerVertical;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private System.Windows.Forms.SplitContainer splitContainer_FFT_Spectrogram;
        private System.Windows.Forms.Panel panelSpectrogram;
        private System.Windows.Forms.PictureBox pictureBoxUnCollapse;
        private System.Windows.Forms.PictureBox pictureBoxUnCollapseSpectrogram;
        private System.Windows.Forms.Button buttonExportChart;
        #endregion

        /// <summary>
        /// Smp2Reader constructor 
        /// </summary>
        public Smp2Reader()
        {
            // Settings load before InitializeComponent, so the UI culture chosen in
            // LoadUserSettings is already in place when the controls fetch their localized
            // resources.
            try
            {
                LoadUserSettings();
            }
            catch (System.Configuration.ConfigurationErrorsException ex)
            {
                // ConfigurationErrorsException.Filename gives the path of the broken user config
                // file. The file is deleted and the settings reloaded so they fall back to
                // defaults, then loading is tried once more. An exception from that second try is
                // not caught and leaves the constructor.
                string filename = ex.Filename;
                DebugUtils.Trace("User settings file {0} is corrupted. This may be due to a crash or improper exiting of the program. Will reset user settings in order to continue.", ex.Filename);

                File.Delete(filename);
                SMP2_reader.Properties.Settings.Default.Reload();

                LoadUserSettings();
            }

            InitializeComponent();

            // Both information panels are created, but only the temporal one is placed in
            // panelMeasurementInformation here and docked to fill it.
            _MeasurementTemporalInformation = new Form_Panel_Temporal_Measurement();
            _MeasurementFFTInformation = new Form_Panel_FFT_Measurement();
            panelMeasurementInformation.Controls.Add(_MeasurementTemporalInformation);
            _MeasurementTemporalInformation.Dock = DockStyle.Fill;
            
            //---------------------------------------------------------------------------
            // DateTime variables definition
            //---------------------------------------------------------------------------
            _dateFormat = Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;
            // LongTimePattern includes seconds, and the millisecond variant below is built on top
            // of it.
            _timeFormat = Thread.CurrentThread.CurrentCulture.DateTimeFormat.LongTimePattern;

            string decimalSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // A trailing AM/PM designator must stay last, so the fraction goes before it. Example:
            // en-US "h:mm:ss tt" with "." becomes "h:mm:ss.f tt". A 24-hour "HH:mm:ss" with a ","
            // separator becomes "HH:mm:ss,f". A single "f" adds tenths of a second, not full
            // milliseconds.
            if (_timeFormat.EndsWith(" tt"))
            {
                _timeFormatWithMillisecond = _timeFormat.Replace(" tt", decimalSeparator + "f tt");
            }
            else
            {
                _timeFormatWithMillisecond = _timeFormat + decimalSeparator + "f";
            }

            // The date pattern and time pattern are joined with one space. Example: "M/d/yyyy" and
            // "h:mm:ss.f tt" give "M/d/yyyy h:mm:ss.f tt".
            _longDateTimeFormatWithMillisecond = _dateFormat + " " + _timeFormatWithMillisecond;
            _longDateTimeFormat = _dateFormat + " " + _timeFormat;
            _messageMeasureEmpty = Properties.Resources.MeasuresEmpty;
            _captionMEasureEmpty = Properties.Resources.InformationTitle;

            // Keys.Menu is the Alt key, so the sequence is Ctrl, Alt, D. Each match calls
            // MaintenanceMenuSequenceDetected, which flips the maintenance menu between shown and
            // hidden.
            _key_tracker = new KeyTracker(this); ;
            _key_tracker.SubscribeToSequence(new List<Keys>() { Keys.ControlKey, Keys.Menu, Keys.D }, KeyTracker.MatchType.Strict, MaintenanceMenuSequenceDetected);

            _spectrogram = new Spectrogram();
            // A fixed, culture-independent format with a 24-hour clock, unlike the culture-based
            // formats above.
            clockTextBoxFactoryDateTime.SetFormat("yyyy-MM-dd HH:mm:ss");

            // The timer starts disabled with the slow period, and timerLive_Tick is attached
            // before anything can enable it. Live polling therefore begins only when other code
            // sets Enabled.
            _timer_live = new Utils.PausableTimer(TIMER_LIVE_SLOW_PERIOD_MS);
            _timer_live.Elapsed += timerLive_Tick;
            _timer_live.Enabled = false;
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the object, which is not tied to the
        /// moment the window closes. It raises _closing_form and stops the live timer so ticks stop
        /// acting on the form.
        /// </summary>
        ~Smp2Reader()
        {
            _closing_form = true;
            _timer_live.Enabled = false; 
            this.SuspendLayout();
            DebugUtils.Trace("Smp2Reader - Destructor executed");
        }

        /// <summary>
        /// Takes the destination path from saveFileDialog.FileName, so that dialog must already
        /// hold the chosen name when the upload finishes. If the uploaded file is not present
        /// locally, an error is shown and nothing is moved.
        /// </summary>
        public void OnDeviceLogUploadComplete(object sender, FileOpCompleteEventArgs event_args)
        {
            string dst_file = this.saveFileDialog.FileName;

            if (!event_args.data_file.exists_locally)
            {
                // The message box is given a new TopMost form as its owner, so it appears above
                // other windows even when this form is not in front.
                MessageBox.Show(new Form() { TopMost = true }, "ERROR - Could not upload device log");
                return;
            }
            try
            {
                // File.Move throws if the destination already exists, so any existing file is
                // removed first. The second argument allows up to two seconds for the deletion.
                FileSystem.FileUtils.FileDeleteSafe(dst_file, new TimeSpan(0, 0, 2));

                // If the move fails, the catch below shows the exception text, and the uploaded
                // file stays at its local path.
                File.Move(event_args.data_file.local_path, dst_file);

                // Starting a process with a document path opens the file in the program Windows
                // associates with its extension.
                System.Diagnostics.Process.Start(dst_file);
            }
            catch (Exception ex)
            {
                MessageBox.Show(new Form() { TopMost = true }, "ERROR - The device log file was uploaded but an error was found while moving or opening it: " + Environment.NewLine + ex.Message);
            }

            return;
        }

        /// <summary>
        /// Applies stored user settings: it upgrades settings once when asked, sets the thread
        /// culture from the saved language, and decides whether heights are shown in feet.
        /// </summary>
        private void LoadUserSettings()
        {
            // Upgrade copies values from previously saved settings. The flag is then cleared and
            // saved, so this block runs again only when UpgradeRequired is true once more.
            if (SMP2_reader.Properties.Settings.Default.UpgradeRequired)
            {
                SMP2_reader.Properties.Settings.Default.Upgrade();
                SMP2_reader.Properties.Settings.Default.UpgradeRequired = false;

                // When both control server credentials are empty, the server path is reset to the
                // built-in default address. Stored credentials leave the upgraded path as it is.
                if (SMP2_reader.Properties.Settings.Default.Control_server_user == "" &&
                    SMP2_reader.Properties.Settings.Default.Control_server_password == "")
                {
                    SMP2_reader.Properties.Settings.Default.Control_server_path = "http://monitoring.device-vendor.example/comm/smp/";
                }

                SMP2_reader.Properties.Settings.Default.Save();
            }
            
            // An empty language setting keeps the system culture. An unknown culture name makes
            // the CultureInfo constructor throw; that exception is reported, and the culture stays
            // unchanged.
            if (SMP2_reader.Properties.Settings.Default.languageCulture != "")
            {
                try
                {
                    Application.CurrentCulture = new CultureInfo(SMP2_reader.Properties.Settings.Default.languageCulture);

                    // to allow changes in display if we are in a control
                    Thread.CurrentThread.CurrentUICulture = Application.CurrentCulture;
                }
                catch (Exception ex)
                {
                    DebugUtils.Trace("Properties.Settings.Default.languageCulture has a bad format: ");
                    ExceptionUtils.ReportProblem(ex);
                }
            }

            // This checks the UI culture as it stands now: the saved language if one was applied,
            // otherwise the system UI culture. Only the exact name en-US turns on feet.
            if (Thread.CurrentThread.CurrentUICulture.Name == "en-US")
            {
                _heightInFeet = true;
            }
        }
        /// <summary>
        /// Uses 3.2808 feet per meter. Example: 100 m gives 328.08 ft.
        /// </summary>
        private double HeightInFeetFromMeter(double value)
        { 
            return value * 3.2808;
        }
        /// <summary>
        /// The inverse of HeightInFeetFromMeter with the same factor. Example: 328.08 ft divided by
        /// 3.2808 gives 100 m.
        /// </summary>
        private double HeightInMeterFromFeet(double value)
        { 
            return value / 3.2808;
        }
        private void MaintenanceMenuSequenceDetected()
        {
            Utils.GuiUtils.SetControlVisibility(maintenanceToolStripMenuItem, !maintenanceToolStripMenuItem.Visible);
        }
        
        /// <summary>
        /// The window title and the device tab text are built from the SMP2 setting. The model box
        /// shows "SMPxxx" when the setting is exactly "SMP", otherwise the setting itself. It stays
        /// empty while the device is not connected.
        /// </summary>
        private void SetSmp2_or_Smp_Texts()
        {
            Utils.GuiUtils.SetText(this, Properties.Settings.Default.SMP2 + " Reader");
            Utils.GuiUtils.SetText(tabPageSMP, String.Format(Properties.Resources.SMP2_information, Properties.Settings.Default.SMP2));

            String device = String.Empty;

            if (_smp.comms.is_connected)
            {                
                if (SMP2_reader.Properties.Settings.Default.SMP2 == "SMP")
                {
                    device = "SMPxxx";
                }
                else 
                {
                    device = SMP2_reader.Properties.Settings.Default.SMP2;
                }                     
            }

            Utils.GuiUtils.SetText(textBoxFactoryModel, device);
        }

        /// <summary>
        /// Clear also removes existing columns, so this rebuilds the list from nothing. The column
        /// order (check "+", globalID, date, sample_id, action, file_name) must match the order in
        /// which GUI_ListViewSnapshotsFill adds subitems. globalID, sample_id and file_name have
        /// width 0, so they hold data without being visible.
        /// </summary>
        private void GUI_ListViewSnapshotsInit()
        {
            listViewSnapshots.Clear();
            listViewSnapshots.View = View.Details;
            listViewSnapshots.CheckBoxes = true;
            listViewSnapshots.Columns.Add("+", 25, HorizontalAlignment.Center);
            listViewSnapshots.Columns.Add("globalID", "globalID", 0);
            listViewSnapshots.Columns.Add("date", Properties.Resources.date, 130, HorizontalAlignment.Center, 0);
            listViewSnapshots.Columns.Add("sample_id", Properties.Resources.sample_id, 0, HorizontalAlignment.Center, 0);
            listViewSnapshots.Columns.Add("action", Properties.Resources.action, 160, HorizontalAlignment.Center, 0);
            listViewSnapshots.Columns.Add("file_name", Properties.Resources.file_name, 0);
        }

        /// <summary>
        /// Clears the old items and the preview picture first. A null table therefore leaves an
        /// empty list with no picture.
        /// </summary>
        private void GUI_ListViewSnapshotsFill(DataTable snapshotsTable)
        {
            listViewSnapshots.Items.Clear();
            pictureBoxScreenshots.Image = null;

            if (snapshotsTable != null)
            {
                ListViewItem itemListSnapshots;
                for (int i = 0; i < snapshotsTable.Rows.Count; i++)
                {
                    itemListSnapshots = new ListViewItem();
                    itemListSnapshots.Text = "";
                    // The globalID column gets the row position in the table, not the table's id.
                    // Example: three rows get "0", "1" and "2".
                    itemListSnapshots.SubItems.Add(i.ToString());
                    itemListSnapshots.SubItems.Add(snapshotsTable.Rows[i]["date_taken"].ToString());
                    itemListSnapshots.SubItems.Add(snapshotsTable.Rows[i]["sample_id"].ToString());

                    // A sample_id of "0" means no linked measurement; any other value gets the
                    // link text for going to the measurement.
                    if (snapshotsTable.Rows[i]["sample_id"].ToString() == "0")
                    {
                        itemListSnapshots.SubItems.Add(Properties.Resources.No_measurement_associated);
                    }
                    else
                    {
                        itemListSnapshots.SubItems.Add(Properties.Resources.Click_here_to_go_to_measurement);
                    }
                    String file_name = snapshotsTable.Rows[i]["file_name"].ToString();
                    // SubItems.Add returns the new subitem, so the row's "id" value is stored as
                    // the Tag of the file_name subitem, not of the item.
                    itemListSnapshots.SubItems.Add(file_name).Tag = snapshotsTable.Rows[i]["id"];
                    listViewSnapshots.Items.Add(itemListSnapshots);
                }
                // Only a one-row table selects its row and shows its picture automatically. With
                // several rows, nothing is selected and the preview stays empty.
                if (snapshotsTable.Rows.Count == 1)
                {
                    _lineSnapshotsSelected = listViewSnapshots.Items[0].Index;
                    listViewSnapshots.Items[0].Selected = true;
                    pictureBoxScreenshotsShowPicture();
                }
            }
        }         
    }
}
