using GuiControls;
using Network;
using PhysicsControls;
using ProbeSpecs;
using Smp2Commands;
using SpreadsheetLight;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO.Compression;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace SMP2_reader
{
    public partial class Smp2Reader : Form
    {
        /// <summary>
        /// Designer-built layout: layout is suspended while controls are added and resumed in
        /// reverse order at the end, so edits belong in the designer.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Smp2Reader));
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Legend legend1 = new System.Windows.Forms.DataVisualization.Charting.Legend();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea2 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Legend legend2 = new System.Windows.Forms.DataVisualization.Charting.Legend();
            System.Windows.Forms.DataVisualization.Charting.Series series2 = new System.Windows.Forms.DataVisualization.Charting.Series();
            System.Windows.Forms.DataVisualization.Charting.DataPoint dataPoint1 = new System.Windows.Forms.DataVisualization.Charting.DataPoint(50D, "5,0,0,0,0,0");
            System.Windows.Forms.DataVisualization.Charting.Series series3 = new System.Windows.Forms.DataVisualization.Charting.Series();
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea3 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Legend legend3 = new System.Windows.Forms.DataVisualization.Charting.Legend();
            System.Windows.Forms.DataVisualization.Charting.Series series4 = new System.Windows.Forms.DataVisualization.Charting.Series();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.labelLiveDate = new System.Windows.Forms.Label();
            this.labelMeasurementName = new System.Windows.Forms.Label();
            this.groupBoxLiveMode = new System.Windows.Forms.GroupBox();
            this.buttonLiveFrequencialLog = new System.Windows.Forms.Button();
            this.buttonLiveFrequencial = new System.Windows.Forms.Button();
            this.buttonLiveTemporal = new System.Windows.Forms.Button();
            this.indicatorBatteryLive = new BatteryIndicator.Indicator();
            this.textBoxMeasurementName = new System.Windows.Forms.TextBox();
            this.buttonLiveMaxhold = new System.Windows.Forms.Button();
            this.groupBoxLiveFieldValues = new System.Windows.Forms.GroupBox();
            this.labelLiveOverRange = new System.Windows.Forms.Label();
            this.labelLiveAdicionalValue = new System.Windows.Forms.Label();
            this.labelMAxFastRMS = new System.Windows.Forms.Label();
            this.labelAdicionalText = new System.Windows.Forms.Label();
            this.labelLiveField = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.labelLiveUnits = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.labelLiveX = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.labelLiveY = new System.Windows.Forms.Label();
            this.labelLiveZ = new System.Windows.Forms.Label();
            this.groupBoxLiveSpan = new System.Windows.Forms.GroupBox();
            this.comboBoxExpBoardSpan = new System.Windows.Forms.ComboBox();
            this.button1 = new System.Windows.Forms.Button();
            this.buttonFreeze = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.listBoxUnits = new System.Windows.Forms.ListBox();
            this.buttonLiveLimitLines = new System.Windows.Forms.Button();
            this.groupBoxLiveGain = new System.Windows.Forms.GroupBox();
            this.labelProbeGainValue = new System.Windows.Forms.Label();
            this.comboBoxProbeGainMode = new System.Windows.Forms.ComboBox();
            this.labelProbeGainMode = new System.Windows.Forms.Label();
            this.comboBoxProbeGainValue = new System.Windows.Forms.ComboBox();
            this.buttonStartStopMeasurement = new System.Windows.Forms.Button();
            this.labelEllapsedTimeValue = new System.Windows.Forms.Label();
            this.listViewLiveChartLimitLines = new System.Windows.Forms.ListView();
            this.labelEllapsedTime = new System.Windows.Forms.Label();
            this.labelLiveProbe = new System.Windows.Forms.Label();
            this.groupBoxLiveFilter = new System.Windows.Forms.GroupBox();
            this.buttonExpansionFilter100Hz = new System.Windows.Forms.Button();
            this.buttonExpansionFilter25Hz = new System.Windows.Forms.Button();
            this.buttonExpansionFilter10Hz = new System.Windows.Forms.Button();
            this.buttonExpansionFilter1Hz = new System.Windows.Forms.Button();
            this.Label_Max_hold_seconds = new System.Windows.Forms.Label();
            this.groupBoxLiveViewStaticVariable = new System.Windows.Forms.GroupBox();
            this.buttonLiveVariableField = new System.Windows.Forms.Button();
            this.buttonLiveStaticVariableField = new System.Windows.Forms.Button();
            this.buttonLiveStaticField = new System.Windows.Forms.Button();
            this.labelLiveProbeSerial = new System.Windows.Forms.Label();
            this.groupBoxLiveLimitList = new System.Windows.Forms.GroupBox();
            this.listBoxLimit = new System.Windows.Forms.ListBox();
            this.buttonLiveReset_FAKE = new System.Windows.Forms.Button();
            this.groupBoxLiveField = new System.Windows.Forms.GroupBox();
            this.buttonExpansionFieldH = new System.Windows.Forms.Button();
            this.buttonExpansionFieldE = new System.Windows.Forms.Button();
            this.buttonMakeScreenshot = new System.Windows.Forms.Button();
            this.buttonWPH_DC_Zero_FAKE = new System.Windows.Forms.Button();
            this.splitContainer_FFT_Spectrogram = new System.Windows.Forms.SplitContainer();
            this.buttonExportChart = new System.Windows.Forms.Button();
            this.pictureBoxUnCollapseSpectrogram = new System.Windows.Forms.PictureBox();
            this.pictureBoxUnCollapse = new System.Windows.Forms.PictureBox();
            this.labelFftAdvanced = new System.Windows.Forms.Label();
            this.toggleSwitchFFTStats = new GuiControls.ToggleSwitch();
            this.spectrumAveragerViewerControl_Live = new PhysicsControls.SpectrumAveragerViewerControl();
            this.labelFFTAxis = new System.Windows.Forms.Label();
            this.radioButtonFFTAxisY = new System.Windows.Forms.RadioButton();
            this.radioButtonFFTAxisX = new System.Windows.Forms.RadioButton();
            this.radioButtonFFTAxisT = new System.Windows.Forms.RadioButton();
            this.radioButtonFFTAxisZ = new System.Windows.Forms.RadioButton();
            this.labelCursorFFT = new System.Windows.Forms.Label();
            this.chartLive = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.panelSpectrogram = new System.Windows.Forms.Panel();
            this.labelSpectrogramMinLevel = new System.Windows.Forms.Label();
            this.labelSpectrogramMaxLevel = new System.Windows.Forms.Label();
            this.pictureBoxSpectrogramLegend = new System.Windows.Forms.PictureBox();
            this.pictureBoxSpectrogram = new System.Windows.Forms.PictureBox();
            this.splitContainerVerticalList_Data = new System.Windows.Forms.SplitContainer();
            this.listViewMeasurement = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.panel2 = new System.Windows.Forms.Panel();
            this.buttonSendControlCenter = new System.Windows.Forms.Button();
            this.buttonEraseMeasurement = new System.Windows.Forms.Button();
            this.buttonExportMeasurement = new System.Windows.Forms.Button();
            this.splitContainerMeasurmentAll = new System.Windows.Forms.SplitContainer();
            this.splitContainerInfoMeasurementDataGrid = new System.Windows.Forms.SplitContainer();
            this.panelValuesHeader = new System.Windows.Forms.Panel();
            this.textBoxValuesHeaderLongitude = new System.Windows.Forms.TextBox();
            this.textBoxValuesHeaderLatitude = new System.Windows.Forms.TextBox();
            this.labelHeaderRMSorPeak = new System.Windows.Forms.Label();
            this.labelValuesHeaderProbe = new System.Windows.Forms.Label();
            this.textBoxValuesHeaderProbe = new System.Windows.Forms.TextBox();
            this.labelValuesHeaderFrequencies = new System.Windows.Forms.Label();
            this.textBoxValuesHeaderFrequencies = new System.Windows.Forms.TextBox();
            this.labelValuesHeaderMeasurementInformation = new System.Windows.Forms.Label();
            this.labelValuesHeaderLongitude = new System.Windows.Forms.Label();
            this.labelValuesHeaderLatitude = new System.Windows.Forms.Label();
            this.panelMeasurementInformation = new System.Windows.Forms.Panel();
            this.webBrowserMeasurementInformation = new System.Windows.Forms.WebBrowser();
            this.buttonShowSnapshots = new System.Windows.Forms.Button();
            this.buttonCancelDownload = new System.Windows.Forms.Button();
            this.GridViewSamples = new System.Windows.Forms.DataGridView();
            this.checkedListBoxFFTAxes = new System.Windows.Forms.CheckedListBox();
            this.buttonResetZoom = new System.Windows.Forms.Button();
            this.chart1 = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.listViewSnapshots = new System.Windows.Forms.ListView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonSeeAllSnapshots = new System.Windows.Forms.Button();
            this.buttonEraseSnapshots = new System.Windows.Forms.Button();
            this.buttonSaveSnapshots = new System.Windows.Forms.Button();
            this.pictureBoxScreenshots = new System.Windows.Forms.PictureBox();
            this.menuStripMain = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reloadMeasurementsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reloadSnapshotsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.testToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.productRegistrationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateFirmwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateExpBoardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.testToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.maintenanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logDebugTracesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deviceLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelGeneral = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBarDownload = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripStatusLabelnbsp1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelIconConnectionState = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.tabPageMeasurement = new System.Windows.Forms.TabPage();
            this.tabPageSnapshots = new System.Windows.Forms.TabPage();
            this.tabPageSMP = new System.Windows.Forms.TabPage();
            this.groupBoxFactoryDevice = new System.Windows.Forms.GroupBox();
            this.clockTextBoxFactoryDateTime = new GuiControls.ClockTextBox();
            this.labelFactoryFirmExpV = new System.Windows.Forms.Label();
            this.textBoxFactoryFirmExpVersion = new System.Windows.Forms.TextBox();
            this.labelFactoryFirmV = new System.Windows.Forms.Label();
            this.labelFactoryDate = new System.Windows.Forms.Label();
            this.textBoxFactoryMicroSerial = new System.Windows.Forms.TextBox();
            this.buttonFactorySyncDate = new System.Windows.Forms.Button();
            this.labelFactoryUcSerial = new System.Windows.Forms.Label();
            this.textBoxFactoryFirmVersion = new System.Windows.Forms.TextBox();
            this.groupBoxInfoStatistic = new System.Windows.Forms.GroupBox();
            this.textBoxDiskTotal = new System.Windows.Forms.TextBox();
            this.textBoxDiskFree = new System.Windows.Forms.TextBox();
            this.labelTotalDisk = new System.Windows.Forms.Label();
            this.labelDiskUsed = new System.Windows.Forms.Label();
            this.labelDiskFree = new System.Windows.Forms.Label();
            this.textBoxDiskUsed = new System.Windows.Forms.TextBox();
            this.groupBoxInfoBattery = new System.Windows.Forms.GroupBox();
            this.indicatorBattery = new BatteryIndicator.Indicator();
            this.panel4 = new System.Windows.Forms.Panel();
            this.groupBoxInfoDiscUsage = new System.Windows.Forms.GroupBox();
            this.labelInfoMaxSamples = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.labelInfoSamples = new System.Windows.Forms.Label();
            this.buttonFactoryEraseAllData = new System.Windows.Forms.Button();
            this.textBoxSamples = new System.Windows.Forms.TextBox();
            this.labelInfoMeasurement = new System.Windows.Forms.Label();
            this.chartDiskUse = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.textBoxMeasurements = new System.Windows.Forms.TextBox();
            this.labelFactoryHWVersion = new System.Windows.Forms.Label();
            this.textBoxFactoryHWVersion = new System.Windows.Forms.TextBox();
            this.textBoxFactoryModel = new System.Windows.Forms.TextBox();
            this.labelFactoryModel = new System.Windows.Forms.Label();
            this.textBoxFactoryDevSerial = new System.Windows.Forms.TextBox();
            this.labelFactoryDevice = new System.Windows.Forms.Label();
            this.tabPageLive = new System.Windows.Forms.TabPage();
            this.splitContainerVertical = new System.Windows.Forms.SplitContainer();
            this.labelLiveLatitude = new System.Windows.Forms.Label();
            this.textBoxLiveH = new System.Windows.Forms.TextBox();
            this.groupBoxVoltage = new System.Windows.Forms.GroupBox();
            this.labelLiveZmVNoise = new System.Windows.Forms.Label();
            this.labelLiveYmVNoise = new System.Windows.Forms.Label();
            this.label38 = new System.Windows.Forms.Label();
            this.labelLiveXmVNoise = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.label37 = new System.Windows.Forms.Label();
            this.labelLiveXmV = new System.Windows.Forms.Label();
            this.label39 = new System.Windows.Forms.Label();
            this.labelLiveYmV = new System.Windows.Forms.Label();
            this.labelLiveZmV = new System.Windows.Forms.Label();
            this.webBrowserLive = new System.Windows.Forms.WebBrowser();
            this.labelLiveLongitude = new System.Windows.Forms.Label();
            this.textBoxLiveLong = new System.Windows.Forms.TextBox();
            this.labelLiveHeight = new System.Windows.Forms.Label();
            this.checkBoxLiveAutoCenterMap = new System.Windows.Forms.CheckBox();
            this.textBoxLiveLat = new System.Windows.Forms.TextBox();
            this.tabPageControlCenter = new System.Windows.Forms.TabPage();
            this.buttonCCCancel = new System.Windows.Forms.Button();
            this.buttonCCSendControlCenter = new System.Windows.Forms.Button();
            this.groupBoxCCSiteInformation = new System.Windows.Forms.GroupBox();
            this.buttonRemovePicture = new System.Windows.Forms.Button();
            this.buttonCCSearchAddress = new System.Windows.Forms.Button();
            this.label24 = new System.Windows.Forms.Label();
            this.buttonCCUploadPicture = new System.Windows.Forms.Button();
            this.pictureBoxControlCenter = new System.Windows.Forms.PictureBox();
            this.label25 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.label35 = new System.Windows.Forms.Label();
            this.textBoxCCCity = new System.Windows.Forms.TextBox();
            this.labelCCAddress = new System.Windows.Forms.Label();
            this.textBoxCCAddress = new System.Windows.Forms.TextBox();
            this.buttonCCSearchCoordinates = new System.Windows.Forms.Button();
            this.webBrowserControlCenter = new System.Windows.Forms.WebBrowser();
            this.TextBoxGPSY = new System.Windows.Forms.TextBox();
            this.label29 = new System.Windows.Forms.Label();
            this.TextBoxGPSX = new System.Windows.Forms.TextBox();
            this.label30 = new System.Windows.Forms.Label();
            this.TextHeight = new System.Windows.Forms.TextBox();
            this.label31 = new System.Windows.Forms.Label();
            this.groupBoxCCValueMeasured = new System.Windows.Forms.GroupBox();
            this.LabelUnits = new System.Windows.Forms.Label();
            this.labelCCSerial = new System.Windows.Forms.Label();
            this.labelCCProbe = new System.Windows.Forms.Label();
            this.LabelCCFieldValue = new System.Windows.Forms.Label();
            this.TextBoxSerial = new System.Windows.Forms.TextBox();
            this.TextBoxProbe = new System.Windows.Forms.TextBox();
            this.TextBoxField = new System.Windows.Forms.TextBox();
            this.TextBoxDate = new System.Windows.Forms.TextBox();
            this.TextBoxTime = new System.Windows.Forms.TextBox();
            this.labelCCTime = new System.Windows.Forms.Label();
            this.labelCCDate = new System.Windows.Forms.Label();
            this.openFileDialogUpdateFirmware = new System.Windows.Forms.OpenFileDialog();
            this.backgroundWorkerHTTPrequest = new System.ComponentModel.BackgroundWorker();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.saveFileDialogDeviceLog = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.groupBoxLiveMode.SuspendLayout();
            this.groupBoxLiveFieldValues.SuspendLayout();
            this.groupBoxLiveSpan.SuspendLayout();
            this.groupBoxLiveGain.SuspendLayout();
            this.groupBoxLiveFilter.SuspendLayout();
            this.groupBoxLiveViewStaticVariable.SuspendLayout();
            this.groupBoxLiveLimitList.SuspendLayout();
            this.groupBoxLiveField.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_FFT_Spectrogram)).BeginInit();
            this.splitContainer_FFT_Spectrogram.Panel1.SuspendLayout();
            this.splitContainer_FFT_Spectrogram.Panel2.SuspendLayout();
            this.splitContainer_FFT_Spectrogram.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxUnCollapseSpectrogram)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxUnCollapse)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartLive)).BeginInit();
            this.panelSpectrogram.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSpectrogramLegend)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSpectrogram)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerVerticalList_Data)).BeginInit();
            this.splitContainerVerticalList_Data.Panel1.SuspendLayout();
            this.splitContainerVerticalList_Data.Panel2.SuspendLayout();
            this.splitContainerVerticalList_Data.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMeasurmentAll)).BeginInit();
            this.splitContainerMeasurmentAll.Panel1.SuspendLayout();
            this.splitContainerMeasurmentAll.Panel2.SuspendLayout();
            this.splitContainerMeasurmentAll.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerInfoMeasurementDataGrid)).BeginInit();
            this.splitContainerInfoMeasurementDataGrid.Panel1.SuspendLayout();
            this.splitContainerInfoMeasurementDataGrid.Panel2.SuspendLayout();
            this.splitContainerInfoMeasurementDataGrid.SuspendLayout();
            this.panelValuesHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GridViewSamples)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxScreenshots)).BeginInit();
            this.menuStripMain.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.tabControlMain.SuspendLayout();
            this.tabPageMeasurement.SuspendLayout();
            this.tabPageSnapshots.SuspendLayout();
            this.tabPageSMP.SuspendLayout();
            this.groupBoxFactoryDevice.SuspendLayout();
            this.groupBoxInfoStatistic.SuspendLayout();
            this.groupBoxInfoBattery.SuspendLayout();
            this.groupBoxInfoDiscUsage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chartDiskUse)).BeginInit();
            this.tabPageLive.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerVertical)).BeginInit();
            this.splitContainerVertical.Panel1.SuspendLayout();
            this.splitContainerVertical.Panel2.SuspendLayout();
            this.splitContainerVertical.SuspendLayout();
            this.groupBoxVoltage.SuspendLayout();
            this.tabPageControlCenter.SuspendLayout();
            this.groupBoxCCSiteInformation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxControlCenter)).BeginInit();
            this.groupBoxCCValueMeasured.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer3
            // 
            this.splitContainer3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.splitContainer3, "splitContainer3");
            this.splitContainer3.Name = "splitContainer3";
            // 
            // splitContainer3.Panel1
            // 
            this.splitContainer3.Panel1.Controls.Add(this.labelLiveDate);
            this.splitContainer3.Panel1.Controls.Add(this.labelMeasurementName);
            this.splitContainer3.Panel1.Controls.Add(this.groupBoxLiveMode);
            this.splitContainer3.Panel1.Controls.Add(this.indicatorBatteryLive);
            this.splitContainer3.Panel1.Controls.Add(this.textBoxMeasurementName);
            this.splitContainer3.Panel1.Controls.Add(this.buttonLiveMaxhold);
            this.splitContainer3.Panel1.Controls.Add(this.groupBoxLiveFieldValues);
            this.splitContainer3.Panel1.Controls.Add(this.groupBoxLiveSpan);
            this.splitContainer3.Panel1.Controls.Add(this.button1);
            this.splitContainer3.Panel1.Controls.Add(this.buttonFreeze);
            this.splitContainer3.Panel1.Controls.Add(this.panel3);
            this.splitContainer3.Panel1.Controls.Add(this.listBoxUnits);
            this.splitContainer3.Panel1.Controls.Add(this.buttonLiveLimitLines);
            this.splitContainer3.Panel1.Controls.Add(this.groupBoxLiveGain);
            this.splitContainer3.Panel1.Controls.Add(this.buttonStartStopMeasurement);
            this.splitContainer3.Panel1.Controls.Add(this.labelEllapsedTimeValue);
            this.splitContainer3.Panel1.Controls.Add(this.listViewLiveChartLimitLines);
            this.splitContainer3.Panel1.Controls.Add(this.labelEllapsedTime);
            this.splitContainer3.Panel1.Controls.Add(this.labelLiveProbe);
            this.splitContainer3.Panel1.Controls.Add(this.groupBoxLiveFilter);
            this.splitContainer3.Panel1.Controls.Add(this.Label_Max_hold_seconds);
            this.splitContainer3.Panel1.Controls.Add(this.groupBoxLiveViewStaticVariable);
            this.splitContainer3.Panel1.Controls.Add(this.labelLiveProbeSerial);
            this.splitContainer3.Panel1.Controls.Add(this.groupBoxLiveLimitList);
            this.splitContainer3.Panel1.Controls.Add(this.buttonLiveReset_FAKE);
            this.splitContainer3.Panel1.Controls.Add(this.groupBoxLiveField);
            this.splitContainer3.Panel1.Controls.Add(this.buttonMakeScreenshot);
            this.splitContainer3.Panel1.Controls.Add(this.buttonWPH_DC_Zero_FAKE);
            // 
            // splitContainer3.Panel2
            // 
            this.splitContainer3.Panel2.Controls.Add(this.splitContainer_FFT_Spectrogram);
            this.splitContainer3.DoubleClick += new System.EventHandler(this.splitContainer3_DoubleClick);
            // 
            // labelLiveDate
            // 
            resources.ApplyResources(this.labelLiveDate, "labelLiveDate");
            this.labelLiveDate.Name = "labelLiveDate";
            // 
            // labelMeasurementName
            // 
            resources.ApplyResources(this.labelMeasurementName, "labelMeasurementName");
            this.labelMeasurementName.Name = "labelMeasurementName";
            // 
            // groupBoxLiveMode
            // 
            this.groupBoxLiveMode.Controls.Add(this.buttonLiveFrequencialLog);
            this.groupBoxLiveMode.Controls.Add(this.buttonLiveFrequencial);
            this.groupBoxLiveMode.Controls.Add(this.buttonLiveTemporal);
            resources.ApplyResources(this.groupBoxLiveMode, "groupBoxLiveMode");
            this.groupBoxLiveMode.Name = "groupBoxLiveMode";
            this.groupBoxLiveMode.TabStop = false;
            // 
            // buttonLiveFrequencialLog
            // 
            resources.ApplyResources(this.buttonLiveFrequencialLog, "buttonLiveFrequencialLog");
            this.buttonLiveFrequencialLog.Name = "buttonLiveFrequencialLog";
            this.buttonLiveFrequencialLog.UseVisualStyleBackColor = true;
            this.buttonLiveFrequencialLog.Click += new System.EventHandler(this.buttonLiveFrequencialLog_Click);
            // 
            // buttonLiveFrequencial
            // 
            resources.ApplyResources(this.buttonLiveFrequencial, "buttonLiveFrequencial");
            this.buttonLiveFrequencial.Name = "buttonLiveFrequencial";
            this.buttonLiveFrequencial.UseVisualStyleBackColor = true;
            this.buttonLiveFrequencial.Click += new System.EventHandler(this.buttonLiveFrequencial_Click);
            // 
            // buttonLiveTemporal
            // 
            resources.ApplyResources(this.buttonLiveTemporal, "buttonLiveTemporal");
            this.buttonLiveTemporal.Name = "buttonLiveTemporal";
            this.buttonLiveTemporal.UseVisualStyleBackColor = true;
            this.buttonLiveTemporal.Click += new System.EventHandler(this.buttonLiveTemporal_Click);
            // 
            // indicatorBatteryLive
            // 
            this.indicatorBatteryLive.BackColor = System.Drawing.SystemColors.Control;
            this.indicatorBatteryLive.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.indicatorBatteryLive.Caption = " ";
            resources.ApplyResources(this.indicatorBatteryLive, "indicatorBatteryLive");
            this.indicatorBatteryLive.Name = "indicatorBatteryLive";
            this.indicatorBatteryLive.Value = 0;
            // 
            // textBoxMeasurementName
            // 
            resources.ApplyResources(this.textBoxMeasurementName, "textBoxMeasurementName");
            this.textBoxMeasurementName.Name = "textBoxMeasurementName";
            // 
            // buttonLiveMaxhold
            // 
            resources.ApplyResources(this.buttonLiveMaxhold, "buttonLiveMaxhold");
            this.buttonLiveMaxhold.Name = "buttonLiveMaxhold";
            this.buttonLiveMaxhold.UseVisualStyleBackColor = true;
            this.buttonLiveMaxhold.Click += new System.EventHandler(this.buttonLiveMaxhold_Click);
            // 
            // groupBoxLiveFieldValues
            // 
            this.groupBoxLiveFieldValues.Controls.Add(this.labelLiveOverRange);
            this.groupBoxLiveFieldValues.Controls.Add(this.labelLiveAdicionalValue);
            this.groupBoxLiveFieldValues.Controls.Add(this.labelMAxFastRMS);
            this.groupBoxLiveFieldValues.Controls.Add(this.labelAdicionalText);
            this.groupBoxLiveFieldValues.Controls.Add(this.labelLiveField);
            this.groupBoxLiveFieldValues.Controls.Add(this.label19);
            this.groupBoxLiveFieldValues.Controls.Add(this.labelLiveUnits);
            this.groupBoxLiveFieldValues.Controls.Add(this.label18);
            this.groupBoxLiveFieldValues.Controls.Add(this.labelLiveX);
            this.groupBoxLiveFieldValues.Controls.Add(this.label17);
            this.groupBoxLiveFieldValues.Controls.Add(this.labelLiveY);
            this.groupBoxLiveFieldValues.Controls.Add(this.labelLiveZ);
            resources.ApplyResources(this.groupBoxLiveFieldValues, "groupBoxLiveFieldValues");
            this.groupBoxLiveFieldValues.Name = "groupBoxLiveFieldValues";
            this.groupBoxLiveFieldValues.TabStop = false;
            // 
            // labelLiveOverRange
            // 
            resources.ApplyResources(this.labelLiveOverRange, "labelLiveOverRange");
            this.labelLiveOverRange.Name = "labelLiveOverRange";
            // 
            // labelLiveAdicionalValue
            // 
            resources.ApplyResources(this.labelLiveAdicionalValue, "labelLiveAdicionalValue");
            this.labelLiveAdicionalValue.Name = "labelLiveAdicionalValue";
            // 
            // labelMAxFastRMS
            // 
            resources.ApplyResources(this.labelMAxFastRMS, "labelMAxFastRMS");
            this.labelMAxFastRMS.Name = "labelMAxFastRMS";
            // 
            // labelAdicionalText
            // 
            resources.ApplyResources(this.labelAdicionalText, "labelAdicionalText");
            this.labelAdicionalText.Name = "labelAdicionalText";
            // 
            // labelLiveField
            // 
            resources.ApplyResources(this.labelLiveField, "labelLiveField");
            this.labelLiveField.Name = "labelLiveField";
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // labelLiveUnits
            // 
            resources.ApplyResources(this.labelLiveUnits, "labelLiveUnits");
            this.labelLiveUnits.Name = "labelLiveUnits";
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // labelLiveX
            // 
            resources.ApplyResources(this.labelLiveX, "labelLiveX");
            this.labelLiveX.Name = "labelLiveX";
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // labelLiveY
            // 
            resources.ApplyResources(this.labelLiveY, "labelLiveY");
            this.labelLiveY.Name = "labelLiveY";
            // 
            // labelLiveZ
            // 
            resources.ApplyResources(this.labelLiveZ, "labelLiveZ");
            this.labelLiveZ.Name = "labelLiveZ";
            // 
            // groupBoxLiveSpan
            // 
            this.groupBoxLiveSpan.Controls.Add(this.comboBoxExpBoardSpan);
            resources.ApplyResources(this.groupBoxLiveSpan, "groupBoxLiveSpan");
            this.groupBoxLiveSpan.Name = "groupBoxLiveSpan";
            this.groupBoxLiveSpan.TabStop = false;
            // 
            // comboBoxExpBoardSpan
            // 
            this.comboBoxExpBoardSpan.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxExpBoardSpan, "comboBoxExpBoardSpan");
            this.comboBoxExpBoardSpan.Name = "comboBoxExpBoardSpan";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.buttonLiveLogAxis_Click);
            // 
            // buttonFreeze
            // 
            resources.ApplyResources(this.buttonFreeze, "buttonFreeze");
            this.buttonFreeze.Name = "buttonFreeze";
            this.buttonFreeze.Tag = "Freeze";
            this.buttonFreeze.UseVisualStyleBackColor = true;
            this.buttonFreeze.Click += new System.EventHandler(this.buttonFreeze_click);
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.Black;
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // listBoxUnits
            // 
            this.listBoxUnits.FormattingEnabled = true;
            this.listBoxUnits.Items.AddRange(new object[] {
            resources.GetString("listBoxUnits.Items"),
            resources.GetString("listBoxUnits.Items1")});
            resources.ApplyResources(this.listBoxUnits, "listBoxUnits");
            this.listBoxUnits.Name = "listBoxUnits";
            this.listBoxUnits.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listBoxUnits_MouseDown);
            // 
            // buttonLiveLimitLines
            // 
            resources.ApplyResources(this.buttonLiveLimitLines, "buttonLiveLimitLines");
            this.buttonLiveLimitLines.Name = "buttonLiveLimitLines";
            this.buttonLiveLimitLines.UseVisualStyleBackColor = true;
            this.buttonLiveLimitLines.Click += new System.EventHandler(this.buttonLiveLimitLines_Click);
            // 
            // groupBoxLiveGain
            // 
            this.groupBoxLiveGain.Controls.Add(this.labelProbeGainValue);
            this.groupBoxLiveGain.Controls.Add(this.comboBoxProbeGainMode);
            this.groupBoxLiveGain.Controls.Add(this.labelProbeGainMode);
            this.groupBoxLiveGain.Controls.Add(this.comboBoxProbeGainValue);
            resources.ApplyResources(this.groupBoxLiveGain, "groupBoxLiveGain");
            this.groupBoxLiveGain.Name = "groupBoxLiveGain";
            this.groupBoxLiveGain.TabStop = false;
            // 
            // labelProbeGainValue
            // 
            resources.ApplyResources(this.labelProbeGainValue, "labelProbeGainValue");
            this.labelProbeGainValue.Name = "labelProbeGainValue";
            // 
            // comboBoxProbeGainMode
            // 
            this.comboBoxProbeGainMode.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxProbeGainMode, "comboBoxProbeGainMode");
            this.comboBoxProbeGainMode.Name = "comboBoxProbeGainMode";
            this.comboBoxProbeGainMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxProbeGainMode_SelectedIndexChanged);
            // 
            // labelProbeGainMode
            // 
            resources.ApplyResources(this.labelProbeGainMode, "labelProbeGainMode");
            this.labelProbeGainMode.Name = "labelProbeGainMode";
            // 
            // comboBoxProbeGainValue
            // 
            this.comboBoxProbeGainValue.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxProbeGainValue, "comboBoxProbeGainValue");
            this.comboBoxProbeGainValue.Name = "comboBoxProbeGainValue";
            this.comboBoxProbeGainValue.SelectedIndexChanged += new System.EventHandler(this.comboBoxProbeGainValue_SelectedIndexChanged);
            // 
            // buttonStartStopMeasurement
            // 
            resources.ApplyResources(this.buttonStartStopMeasurement, "buttonStartStopMeasurement");
            this.buttonStartStopMeasurement.Name = "buttonStartStopMeasurement";
            this.buttonStartStopMeasurement.Tag = "stoped";
            this.buttonStartStopMeasurement.UseVisualStyleBackColor = true;
            this.buttonStartStopMeasurement.Click += new System.EventHandler(this.buttonStartStopMeasurement_Click);
            // 
            // labelEllapsedTimeValue
            // 
            resources.ApplyResources(this.labelEllapsedTimeValue, "labelEllapsedTimeValue");
            this.labelEllapsedTimeValue.Name = "labelEllapsedTimeValue";
            // 
            // listViewLiveChartLimitLines
            // 
            this.listViewLiveChartLimitLines.CheckBoxes = true;
            resources.ApplyResources(this.listViewLiveChartLimitLines, "listViewLiveChartLimitLines");
            this.listViewLiveChartLimitLines.Name = "listViewLiveChartLimitLines";
            this.listViewLiveChartLimitLines.UseCompatibleStateImageBehavior = false;
            this.listViewLiveChartLimitLines.View = System.Windows.Forms.View.List;
            // 
            // labelEllapsedTime
            // 
            resources.ApplyResources(this.labelEllapsedTime, "labelEllapsedTime");
            this.labelEllapsedTime.Name = "labelEllapsedTime";
            // 
            // labelLiveProbe
            // 
            resources.ApplyResources(this.labelLiveProbe, "labelLiveProbe");
            this.labelLiveProbe.Name = "labelLiveProbe";
            // 
            // groupBoxLiveFilter
            // 
            this.groupBoxLiveFilter.Controls.Add(this.buttonExpansionFilter100Hz);
            this.groupBoxLiveFilter.Controls.Add(this.buttonExpansionFilter25Hz);
            this.groupBoxLiveFilter.Controls.Add(this.buttonExpansionFilter10Hz);
            this.groupBoxLiveFilter.Controls.Add(this.buttonExpansionFilter1Hz);
            resources.ApplyResources(this.groupBoxLiveFilter, "groupBoxLiveFilter");
            this.groupBoxLiveFilter.Name = "groupBoxLiveFilter";
            this.groupBoxLiveFilter.TabStop = false;
            // 
            // buttonExpansionFilter100Hz
            // 
            resources.ApplyResources(this.buttonExpansionFilter100Hz, "buttonExpansionFilter100Hz");
            this.buttonExpansionFilter100Hz.Name = "buttonExpansionFilter100Hz";
            this.buttonExpansionFilter100Hz.UseVisualStyleBackColor = true;
            this.buttonExpansionFilter100Hz.Click += new System.EventHandler(this.buttonExpansionFilter100Hz_Click);
            // 
            // buttonExpansionFilter25Hz
            // 
            resources.ApplyResources(this.buttonExpansionFilter25Hz, "buttonExpansionFilter25Hz");
            this.buttonExpansionFilter25Hz.Name = "buttonExpansionFilter25Hz";
            this.buttonExpansionFilter25Hz.UseVisualStyleBackColor = true;
            this.buttonExpansionFilter25Hz.Click += new System.EventHandler(this.buttonExpansionFilter25Hz_Click);
            // 
            // buttonExpansionFilter10Hz
            // 
            this.buttonExpansionFilter10Hz.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.buttonExpansionFilter10Hz, "buttonExpansionFilter10Hz");
            this.buttonExpansionFilter10Hz.Name = "buttonExpansionFilter10Hz";
            this.buttonExpansionFilter10Hz.UseVisualStyleBackColor = true;
            this.buttonExpansionFilter10Hz.Click += new System.EventHandler(this.buttonExpansionFilter10Hz_Click);
            // 
            // buttonExpansionFilter1Hz
            // 
            resources.ApplyResources(this.buttonExpansionFilter1Hz, "buttonExpansionFilter1Hz");
            this.buttonExpansionFilter1Hz.Name = "buttonExpansionFilter1Hz";
            this.buttonExpansionFilter1Hz.UseVisualStyleBackColor = true;
            this.buttonExpansionFilter1Hz.Click += new System.EventHandler(this.buttonExpansionFilter1Hz_Click);
            // 
            // Label_Max_hold_seconds
            // 
            resources.ApplyResources(this.Label_Max_hold_seconds, "Label_Max_hold_seconds");
            this.Label_Max_hold_seconds.Name = "Label_Max_hold_seconds";
            // 
            // groupBoxLiveViewStaticVariable
            // 
            this.groupBoxLiveViewStaticVariable.Controls.Add(this.buttonLiveVariableField);
            this.groupBoxLiveViewStaticVariable.Controls.Add(this.buttonLiveStaticVariableField);
            this.groupBoxLiveViewStaticVariable.Controls.Add(this.buttonLiveStaticField);
            resources.ApplyResources(this.groupBoxLiveViewStaticVariable, "groupBoxLiveViewStaticVariable");
            this.groupBoxLiveViewStaticVariable.Name = "groupBoxLiveViewStaticVariable";
            this.groupBoxLiveViewStaticVariable.TabStop = false;
            // 
            // buttonLiveVariableField
            // 
            resources.ApplyResources(this.buttonLiveVariableField, "buttonLiveVariableField");
            this.buttonLiveVariableField.Name = "buttonLiveVariableField";
            this.buttonLiveVariableField.UseVisualStyleBackColor = true;
            this.buttonLiveVariableField.Click += new System.EventHandler(this.buttonLiveVariableField_Click);
            // 
            // buttonLiveStaticVariableField
            // 
            resources.ApplyResources(this.buttonLiveStaticVariableField, "buttonLiveStaticVariableField");
            this.buttonLiveStaticVariableField.Name = "buttonLiveStaticVariableField";
            this.buttonLiveStaticVariableField.UseVisualStyleBackColor = true;
            this.buttonLiveStaticVariableField.Click += new System.EventHandler(this.buttonLiveStaticVariableField_Click);
            // 
            // buttonLiveStaticField
            // 
            resources.ApplyResources(this.buttonLiveStaticField, "buttonLiveStaticField");
            this.buttonLiveStaticField.Name = "buttonLiveStaticField";
            this.buttonLiveStaticField.UseVisualStyleBackColor = true;
            this.buttonLiveStaticField.Click += new System.EventHandler(this.buttonLiveStaticField_Click);
            // 
            // labelLiveProbeSerial
            // 
            resources.ApplyResources(this.labelLiveProbeSerial, "labelLiveProbeSerial");
            this.labelLiveProbeSerial.Name = "labelLiveProbeSerial";
            // 
            // groupBoxLiveLimitList
            // 
            this.groupBoxLiveLimitList.Controls.Add(this.listBoxLimit);
            resources.ApplyResources(this.groupBoxLiveLimitList, "groupBoxLiveLimitList");
            this.groupBoxLiveLimitList.Name = "groupBoxLiveLimitList";
            this.groupBoxLiveLimitList.TabStop = false;
            // 
            // listBoxLimit
            // 
            this.listBoxLimit.FormattingEnabled = true;
            this.listBoxLimit.Items.AddRange(new object[] {
            resources.GetString("listBoxLimit.Items"),
            resources.GetString("listBoxLimit.Items1"),
            resources.GetString("listBoxLimit.Items2"),
            resources.GetString("listBoxLimit.Items3"),
            resources.GetString("listBoxLimit.Items4"),
            resources.GetString("listBoxLimit.Items5"),
            resources.GetString("listBoxLimit.Items6"),
            resources.GetString("listBoxLimit.Items7"),
            resources.GetString("listBoxLimit.Items8")});
            resources.ApplyResources(this.listBoxLimit, "listBoxLimit");
            this.listBoxLimit.Name = "listBoxLimit";
            this.listBoxLimit.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listBoxLimit_MouseDown);
            // 
            // buttonLiveReset_FAKE
            // 
            resources.ApplyResources(this.buttonLiveReset_FAKE, "buttonLiveReset_FAKE");
            this.buttonLiveReset_FAKE.Name = "buttonLiveReset_FAKE";
            this.buttonLiveReset_FAKE.UseVisualStyleBackColor = true;
            this.buttonLiveReset_FAKE.Click += new System.EventHandler(this.buttonLiveReset_FAKE_Click);
            // 
            // groupBoxLiveField
            // 
            this.groupBoxLiveField.Controls.Add(this.buttonExpansionFieldH);
            this.groupBoxLiveField.Controls.Add(this.buttonExpansionFieldE);
            resources.ApplyResources(this.groupBoxLiveField, "groupBoxLiveField");
            this.groupBoxLiveField.Name = "groupBoxLiveField";
            this.groupBoxLiveField.TabStop = false;
            // 
            // buttonExpansionFieldH
            // 
            resources.ApplyResources(this.buttonExpansionFieldH, "buttonExpansionFieldH");
            this.buttonExpansionFieldH.Name = "buttonExpansionFieldH";
            this.buttonExpansionFieldH.UseVisualStyleBackColor = true;
            this.buttonExpansionFieldH.Click += new System.EventHandler(this.buttonExpansionFieldH_Click);
            // 
            // buttonExpansionFieldE
            // 
            resources.ApplyResources(this.buttonExpansionFieldE, "buttonExpansionFieldE");
            this.buttonExpansionFieldE.Name = "buttonExpansionFieldE";
            this.buttonExpansionFieldE.UseVisualStyleBackColor = true;
            this.buttonExpansionFieldE.Click += new System.EventHandler(this.buttonExpansionFieldE_Click);
            // 
            // buttonMakeScreenshot
            // 
            this.buttonMakeScreenshot.Image = global::SMP2_reader.Properties.Resources.screenshotbutton1;
            resources.ApplyResources(this.buttonMakeScreenshot, "buttonMakeScreenshot");
            this.buttonMakeScreenshot.Name = "buttonMakeScreenshot";
            this.buttonMakeScreenshot.UseVisualStyleBackColor = true;
            this.buttonMakeScreenshot.Click += new System.EventHandler(this.buttonMakeSnapshot_Click);
            // 
            // buttonWPH_DC_Zero_FAKE
            // 
            resources.ApplyResources(this.buttonWPH_DC_Zero_FAKE, "buttonWPH_DC_Zero_FAKE");
            this.buttonWPH_DC_Zero_FAKE.Name = "buttonWPH_DC_Zero_FAKE";
            this.buttonWPH_DC_Zero_FAKE.UseVisualStyleBackColor = true;
            this.buttonWPH_DC_Zero_FAKE.Click += new System.EventHandler(this.buttonWPH_DC_Zero_FAKE_Click);
            // 
            // splitContainer_FFT_Spectrogram
            // 
            this.splitContainer_FFT_Spectrogram.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.splitContainer_FFT_Spectrogram, "splitContainer_FFT_Spectrogram");
            this.splitContainer_FFT_Spectrogram.Name = "splitContainer_FFT_Spectrogram";
            // 
            // splitContainer_FFT_Spectrogram.Panel1
            // 
            this.splitContainer_FFT_Spectrogram.Panel1.Controls.Add(this.buttonExportChart);
            this.splitContainer_FFT_Spectrogram.Panel1.Controls.Add(this.pictureBoxUnCollapseSpectrogram);
            this.splitContainer_FFT_Spectrogram.Panel1.Controls.Add(this.pictureBoxUnCollapse);
            this.splitContainer_FFT_Spectrogram.Panel1.Controls.Add(this.labelFftAdvanced);
            this.splitContainer_FFT_Spectrogram.Panel1.Controls.Add(this.toggleSwitchFFTStats);
            this.splitContainer_FFT_Spectrogram.Panel1.Controls.Add(this.spectrumAveragerViewerControl_Live);
            this.splitContainer_FFT_Spectrogram.Panel1.Controls.Add(this.labelFFTAxis);
            this.splitContainer_FFT_Spectrogram.Panel1.Controls.Add(this.radioButtonFFTAxisY);
            this.splitContainer_FFT_Spectrogram.Panel1.Controls.Add(this.radioButtonFFTAxisX);
            this.splitContainer_FFT_Spectrogram.Panel1.Controls.Add(this.radioButtonFFTAxisT);
            this.splitContainer_FFT_Spectrogram.Panel1.Controls.Add(this.radioButtonFFTAxisZ);
            this.splitContainer_FFT_Spectrogram.Panel1.Controls.Add(this.labelCursorFFT);
            this.splitContainer_FFT_Spectrogram.Panel1.Controls.Add(this.chartLive);
            // 
            // splitContainer_FFT_Spectrogram.Panel2
            // 
            this.splitContainer_FFT_Spectrogram.Panel2.Controls.Add(this.panelSpectrogram);
            this.splitContainer_FFT_Spectrogram.DoubleClick += new System.EventHandler(this.splitContainer_FFT_Spectrogram_DoubleClick);
            // 
            // buttonExportChart
            // 
            resources.ApplyResources(this.buttonExportChart, "buttonExportChart");
            this.buttonExportChart.Name = "buttonExportChart";
            this.buttonExportChart.UseVisualStyleBackColor = true;
            this.buttonExportChart.Click += new System.EventHandler(this.buttonExportChart_Click);
            // 
            // pictureBoxUnCollapseSpectrogram
            // 
            resources.ApplyResources(this.pictureBoxUnCollapseSpectrogram, "pictureBoxUnCollapseSpectrogram");
            this.pictureBoxUnCollapseSpectrogram.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(130)))), ((int)(((byte)(146)))), ((int)(((byte)(150)))));
            this.pictureBoxUnCollapseSpectrogram.Image = global::SMP2_reader.Properties.Resources.Up_arrow;
            this.pictureBoxUnCollapseSpectrogram.Name = "pictureBoxUnCollapseSpectrogram";
            this.pictureBoxUnCollapseSpectrogram.TabStop = false;
            this.pictureBoxUnCollapseSpectrogram.Click += new System.EventHandler(this.pictureBoxUnCollapseSpectrogram_Click);
            // 
            // pictureBoxUnCollapse
            // 
            this.pictureBoxUnCollapse.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(130)))), ((int)(((byte)(146)))), ((int)(((byte)(150)))));
            this.pictureBoxUnCollapse.Image = global::SMP2_reader.Properties.Resources.Down_arrow;
            resources.ApplyResources(this.pictureBoxUnCollapse, "pictureBoxUnCollapse");
            this.pictureBoxUnCollapse.Name = "pictureBoxUnCollapse";
            this.pictureBoxUnCollapse.TabStop = false;
            this.pictureBoxUnCollapse.Click += new System.EventHandler(this.pictureBoxUnCollapse_Click);
            // 
            // labelFftAdvanced
            // 
            resources.ApplyResources(this.labelFftAdvanced, "labelFftAdvanced");
            this.labelFftAdvanced.BackColor = System.Drawing.Color.White;
            this.labelFftAdvanced.Name = "labelFftAdvanced";
            // 
            // toggleSwitchFFTStats
            // 
            resources.ApplyResources(this.toggleSwitchFFTStats, "toggleSwitchFFTStats");
            this.toggleSwitchFFTStats.BackColor = System.Drawing.Color.White;
            this.toggleSwitchFFTStats.Name = "toggleSwitchFFTStats";
            this.toggleSwitchFFTStats.UseVisualStyleBackColor = false;
            // 
            // spectrumAveragerViewerControl_Live
            // 
            resources.ApplyResources(this.spectrumAveragerViewerControl_Live, "spectrumAveragerViewerControl_Live");
            this.spectrumAveragerViewerControl_Live.BackColor = System.Drawing.Color.White;
            this.spectrumAveragerViewerControl_Live.Name = "spectrumAveragerViewerControl_Live";
            // 
            // labelFFTAxis
            // 
            resources.ApplyResources(this.labelFFTAxis, "labelFFTAxis");
            this.labelFFTAxis.BackColor = System.Drawing.Color.White;
            this.labelFFTAxis.Name = "labelFFTAxis";
            // 
            // radioButtonFFTAxisY
            // 
            resources.ApplyResources(this.radioButtonFFTAxisY, "radioButtonFFTAxisY");
            this.radioButtonFFTAxisY.BackColor = System.Drawing.Color.White;
            this.radioButtonFFTAxisY.Name = "radioButtonFFTAxisY";
            this.radioButtonFFTAxisY.UseVisualStyleBackColor = false;
            // 
            // radioButtonFFTAxisX
            // 
            resources.ApplyResources(this.radioButtonFFTAxisX, "radioButtonFFTAxisX");
            this.radioButtonFFTAxisX.BackColor = System.Drawing.Color.White;
            this.radioButtonFFTAxisX.Name = "radioButtonFFTAxisX";
            this.radioButtonFFTAxisX.UseVisualStyleBackColor = false;
            // 
            // radioButtonFFTAxisT
            // 
            resources.ApplyResources(this.radioButtonFFTAxisT, "radioButtonFFTAxisT");
            this.radioButtonFFTAxisT.BackColor = System.Drawing.Color.White;
            this.radioButtonFFTAxisT.Checked = true;
            this.radioButtonFFTAxisT.Name = "radioButtonFFTAxisT";
            this.radioButtonFFTAxisT.TabStop = true;
            this.radioButtonFFTAxisT.UseVisualStyleBackColor = false;
            // 
            // radioButtonFFTAxisZ
            // 
            resources.ApplyResources(this.radioButtonFFTAxisZ, "radioButtonFFTAxisZ");
            this.radioButtonFFTAxisZ.BackColor = System.Drawing.Color.White;
            this.radioButtonFFTAxisZ.Name = "radioButtonFFTAxisZ";
            this.radioButtonFFTAxisZ.UseVisualStyleBackColor = false;
            // 
            // labelCursorFFT
            // 
            resources.ApplyResources(this.labelCursorFFT, "labelCursorFFT");
            this.labelCursorFFT.BackColor = System.Drawing.Color.White;
            this.labelCursorFFT.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.labelCursorFFT.Name = "labelCursorFFT";
            // 
            // chartLive
            // 
            resources.ApplyResources(this.chartLive, "chartLive");
            chartArea1.AxisX.IsLabelAutoFit = false;
            chartArea1.AxisY.IsLabelAutoFit = false;
            chartArea1.Name = "ChartArea1";
            this.chartLive.ChartAreas.Add(chartArea1);
            legend1.Alignment = System.Drawing.StringAlignment.Center;
            legend1.Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Top;
            legend1.MaximumAutoSize = 10F;
            legend1.Name = "Legend1";
            this.chartLive.Legends.Add(legend1);
            this.chartLive.Name = "chartLive";
            series1.ChartArea = "ChartArea1";
            series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            series1.Legend = "Legend1";
            series1.Name = "FFT";
            this.chartLive.Series.Add(series1);
            this.chartLive.MouseDown += new System.Windows.Forms.MouseEventHandler(this.chartLiveFFT_MouseDown);
            this.chartLive.MouseMove += new System.Windows.Forms.MouseEventHandler(this.chartLiveFFT_MouseMove);
            this.chartLive.MouseUp += new System.Windows.Forms.MouseEventHandler(this.chartLiveFFT_MouseUp);
            // 
            // panelSpectrogram
            // 
            this.panelSpectrogram.Controls.Add(this.labelSpectrogramMinLevel);
            this.panelSpectrogram.Controls.Add(this.labelSpectrogramMaxLevel);
            this.panelSpectrogram.Controls.Add(this.pictureBoxSpectrogramLegend);
            this.panelSpectrogram.Controls.Add(this.pictureBoxSpectrogram);
            resources.ApplyResources(this.panelSpectrogram, "panelSpectrogram");
            this.panelSpectrogram.Name = "panelSpectrogram";
            // 
            // labelSpectrogramMinLevel
            // 
            resources.ApplyResources(this.labelSpectrogramMinLevel, "labelSpectrogramMinLevel");
            this.labelSpectrogramMinLevel.Name = "labelSpectrogramMinLevel";
            // 
            // labelSpectrogramMaxLevel
            // 
            resources.ApplyResources(this.labelSpectrogramMaxLevel, "labelSpectrogramMaxLevel");
            this.labelSpectrogramMaxLevel.Name = "labelSpectrogramMaxLevel";
            // 
            // pictureBoxSpectrogramLegend
            // 
            resources.ApplyResources(this.pictureBoxSpectrogramLegend, "pictureBoxSpectrogramLegend");
            this.pictureBoxSpectrogramLegend.BackColor = System.Drawing.Color.White;
            this.pictureBoxSpectrogramLegend.Name = "pictureBoxSpectrogramLegend";
            this.pictureBoxSpectrogramLegend.TabStop = false;
            // 
            // pictureBoxSpectrogram
            // 
            resources.ApplyResources(this.pictureBoxSpectrogram, "pictureBoxSpectrogram");
            this.pictureBoxSpectrogram.BackColor = System.Drawing.Color.White;
            this.pictureBoxSpectrogram.Name = "pictureBoxSpectrogram";
            this.pictureBoxSpectrogram.TabStop = false;
            // 
            // splitContainerVerticalList_Data
            // 
            resources.ApplyResources(this.splitContainerVerticalList_Data, "splitContainerVerticalList_Data");
            this.splitContainerVerticalList_Data.Name = "splitContainerVerticalList_Data";
            // 
            // splitContainerVerticalList_Data.Panel1
            // 
            this.splitContainerVerticalList_Data.Panel1.Controls.Add(this.listViewMeasurement);
            this.splitContainerVerticalList_Data.Panel1.Controls.Add(this.panel2);
            // 
            // splitContainerVerticalList_Data.Panel2
            // 
            this.splitContainerVerticalList_Data.Panel2.Controls.Add(this.splitContainerMeasurmentAll);
            // 
            // listViewMeasurement
            // 
            this.listViewMeasurement.CheckBoxes = true;
            this.listViewMeasurement.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            resources.ApplyResources(this.listViewMeasurement, "listViewMeasurement");
            this.listViewMeasurement.FullRowSelect = true;
            this.listViewMeasurement.HideSelection = false;
            this.listViewMeasurement.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("listViewMeasurement.Items")))});
            this.listViewMeasurement.MultiSelect = false;
            this.listViewMeasurement.Name = "listViewMeasurement";
            this.listViewMeasurement.UseCompatibleStateImageBehavior = false;
            this.listViewMeasurement.View = System.Windows.Forms.View.Details;
            this.listViewMeasurement.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView_ColumnClick);
            this.listViewMeasurement.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewMeasurement_ItemChecked);
            this.listViewMeasurement.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listViewMeasurement_MouseDown);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.buttonSendControlCenter);
            this.panel2.Controls.Add(this.buttonEraseMeasurement);
            this.panel2.Controls.Add(this.buttonExportMeasurement);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // buttonSendControlCenter
            // 
            resources.ApplyResources(this.buttonSendControlCenter, "buttonSendControlCenter");
            this.buttonSendControlCenter.Name = "buttonSendControlCenter";
            this.buttonSendControlCenter.UseVisualStyleBackColor = true;
            this.buttonSendControlCenter.Click += new System.EventHandler(this.buttonSendControlCenter_Click);
            // 
            // buttonEraseMeasurement
            // 
            resources.ApplyResources(this.buttonEraseMeasurement, "buttonEraseMeasurement");
            this.buttonEraseMeasurement.Name = "buttonEraseMeasurement";
            this.buttonEraseMeasurement.UseVisualStyleBackColor = true;
            this.buttonEraseMeasurement.Click += new System.EventHandler(this.buttonEraseMeasurment_Click);
            // 
            // buttonExportMeasurement
            // 
            resources.ApplyResources(this.buttonExportMeasurement, "buttonExportMeasurement");
            this.buttonExportMeasurement.Name = "buttonExportMeasurement";
            this.buttonExportMeasurement.UseVisualStyleBackColor = true;
            this.buttonExportMeasurement.Click += new System.EventHandler(this.buttonExportMeasurement_Click);
            // 
            // splitContainerMeasurmentAll
            // 
            resources.ApplyResources(this.splitContainerMeasurmentAll, "splitContainerMeasurmentAll");
            this.splitContainerMeasurmentAll.Name = "splitContainerMeasurmentAll";
            // 
            // splitContainerMeasurmentAll.Panel1
            // 
            this.splitContainerMeasurmentAll.Panel1.Controls.Add(this.splitContainerInfoMeasurementDataGrid);
            // 
            // splitContainerMeasurmentAll.Panel2
            // 
            this.splitContainerMeasurmentAll.Panel2.Controls.Add(this.checkedListBoxFFTAxes);
            this.splitContainerMeasurmentAll.Panel2.Controls.Add(this.buttonResetZoom);
            this.splitContainerMeasurmentAll.Panel2.Controls.Add(this.chart1);
            // 
            // splitContainerInfoMeasurementDataGrid
            // 
            resources.ApplyResources(this.splitContainerInfoMeasurementDataGrid, "splitContainerInfoMeasurementDataGrid");
            this.splitContainerInfoMeasurementDataGrid.Name = "splitContainerInfoMeasurementDataGrid";
            // 
            // splitContainerInfoMeasurementDataGrid.Panel1
            // 
            this.splitContainerInfoMeasurementDataGrid.Panel1.Controls.Add(this.panelValuesHeader);
            // 
            // splitContainerInfoMeasurementDataGrid.Panel2
            // 
            this.splitContainerInfoMeasurementDataGrid.Panel2.Controls.Add(this.GridViewSamples);
            // 
            // panelValuesHeader
            // 
            this.panelValuesHeader.BackColor = System.Drawing.SystemColors.Control;
            this.panelValuesHeader.Controls.Add(this.textBoxValuesHeaderLongitude);
            this.panelValuesHeader.Controls.Add(this.textBoxValuesHeaderLatitude);
            this.panelValuesHeader.Controls.Add(this.labelHeaderRMSorPeak);
            this.panelValuesHeader.Controls.Add(this.labelValuesHeaderProbe);
            this.panelValuesHeader.Controls.Add(this.textBoxValuesHeaderProbe);
            this.panelValuesHeader.Controls.Add(this.labelValuesHeaderFrequencies);
            this.panelValuesHeader.Controls.Add(this.textBoxValuesHeaderFrequencies);
            this.panelValuesHeader.Controls.Add(this.labelValuesHeaderMeasurementInformation);
            this.panelValuesHeader.Controls.Add(this.labelValuesHeaderLongitude);
            this.panelValuesHeader.Controls.Add(this.labelValuesHeaderLatitude);
            this.panelValuesHeader.Controls.Add(this.panelMeasurementInformation);
            this.panelValuesHeader.Controls.Add(this.webBrowserMeasurementInformation);
            this.panelValuesHeader.Controls.Add(this.buttonShowSnapshots);
            this.panelValuesHeader.Controls.Add(this.buttonCancelDownload);
            resources.ApplyResources(this.panelValuesHeader, "panelValuesHeader");
            this.panelValuesHeader.Name = "panelValuesHeader";
            // 
            // textBoxValuesHeaderLongitude
            // 
            resources.ApplyResources(this.textBoxValuesHeaderLongitude, "textBoxValuesHeaderLongitude");
            this.textBoxValuesHeaderLongitude.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxValuesHeaderLongitude.ForeColor = System.Drawing.SystemColors.InfoText;
            this.textBoxValuesHeaderLongitude.Name = "textBoxValuesHeaderLongitude";
            this.textBoxValuesHeaderLongitude.ReadOnly = true;
            // 
            // textBoxValuesHeaderLatitude
            // 
            resources.ApplyResources(this.textBoxValuesHeaderLatitude, "textBoxValuesHeaderLatitude");
            this.textBoxValuesHeaderLatitude.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxValuesHeaderLatitude.ForeColor = System.Drawing.SystemColors.InfoText;
            this.textBoxValuesHeaderLatitude.Name = "textBoxValuesHeaderLatitude";
            this.textBoxValuesHeaderLatitude.ReadOnly = true;
            // 
            // labelHeaderRMSorPeak
            // 
            resources.ApplyResources(this.labelHeaderRMSorPeak, "labelHeaderRMSorPeak");
            this.labelHeaderRMSorPeak.Name = "labelHeaderRMSorPeak";
            // 
            // labelValuesHeaderProbe
            // 
            resources.ApplyResources(this.labelValuesHeaderProbe, "labelValuesHeaderProbe");
            this.labelValuesHeaderProbe.Name = "labelValuesHeaderProbe";
            // 
            // textBoxValuesHeaderProbe
            // 
            this.textBoxValuesHeaderProbe.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.textBoxValuesHeaderProbe, "textBoxValuesHeaderProbe");
            this.textBoxValuesHeaderProbe.Name = "textBoxValuesHeaderProbe";
            this.textBoxValuesHeaderProbe.ReadOnly = true;
            // 
            // labelValuesHeaderFrequencies
            // 
            resources.ApplyResources(this.labelValuesHeaderFrequencies, "labelValuesHeaderFrequencies");
            this.labelValuesHeaderFrequencies.Name = "labelValuesHeaderFrequencies";
            // 
            // textBoxValuesHeaderFrequencies
            // 
            this.textBoxValuesHeaderFrequencies.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.textBoxValuesHeaderFrequencies, "textBoxValuesHeaderFrequencies");
            this.textBoxValuesHeaderFrequencies.Name = "textBoxValuesHeaderFrequencies";
            this.textBoxValuesHeaderFrequencies.ReadOnly = true;
            // 
            // labelValuesHeaderMeasurementInformation
            // 
            resources.ApplyResources(this.labelValuesHeaderMeasurementInformation, "labelValuesHeaderMeasurementInformation");
            this.labelValuesHeaderMeasurementInformation.Name = "labelValuesHeaderMeasurementInformation";
            // 
            // labelValuesHeaderLongitude
            // 
            resources.ApplyResources(this.labelValuesHeaderLongitude, "labelValuesHeaderLongitude");
            this.labelValuesHeaderLongitude.Name = "labelValuesHeaderLongitude";
            // 
            // labelValuesHeaderLatitude
            // 
            resources.ApplyResources(this.labelValuesHeaderLatitude, "labelValuesHeaderLatitude");
            this.labelValuesHeaderLatitude.Name = "labelValuesHeaderLatitude";
            // 
            // panelMeasurementInformation
            // 
            resources.ApplyResources(this.panelMeasurementInformation, "panelMeasurementInformation");
            this.panelMeasurementInformation.Name = "panelMeasurementInformation";
            // 
            // webBrowserMeasurementInformation
            // 
            resources.ApplyResources(this.webBrowserMeasurementInformation, "webBrowserMeasurementInformation");
            this.webBrowserMeasurementInformation.IsWebBrowserContextMenuEnabled = false;
            this.webBrowserMeasurementInformation.Name = "webBrowserMeasurementInformation";
            this.webBrowserMeasurementInformation.ScrollBarsEnabled = false;
            // 
            // buttonShowSnapshots
            // 
            resources.ApplyResources(this.buttonShowSnapshots, "buttonShowSnapshots");
            this.buttonShowSnapshots.Name = "buttonShowSnapshots";
            this.buttonShowSnapshots.UseVisualStyleBackColor = true;
            this.buttonShowSnapshots.Click += new System.EventHandler(this.buttonShowSnapshots_Click);
            // 
            // buttonCancelDownload
            // 
            resources.ApplyResources(this.buttonCancelDownload, "buttonCancelDownload");
            this.buttonCancelDownload.Name = "buttonCancelDownload";
            this.buttonCancelDownload.UseVisualStyleBackColor = true;
            this.buttonCancelDownload.Click += new System.EventHandler(this.buttonCancelDownload_Click);
            // 
            // GridViewSamples
            // 
            this.GridViewSamples.AllowUserToAddRows = false;
            this.GridViewSamples.AllowUserToDeleteRows = false;
            this.GridViewSamples.BackgroundColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.GridViewSamples.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.GridViewSamples.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.GridViewSamples.DefaultCellStyle = dataGridViewCellStyle3;
            resources.ApplyResources(this.GridViewSamples, "GridViewSamples");
            this.GridViewSamples.Name = "GridViewSamples";
            this.GridViewSamples.ReadOnly = true;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.GridViewSamples.RowHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.GridViewSamples.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.GridViewSamples.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.GridViewSamples_ColumnHeaderMouseClick);
            this.GridViewSamples.SelectionChanged += new System.EventHandler(this.GridViewSamples_SelectionChanged);
            this.GridViewSamples.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GridViewSamples_MouseUp);
            // 
            // checkedListBoxFFTAxes
            // 
            resources.ApplyResources(this.checkedListBoxFFTAxes, "checkedListBoxFFTAxes");
            this.checkedListBoxFFTAxes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.checkedListBoxFFTAxes.CheckOnClick = true;
            this.checkedListBoxFFTAxes.FormattingEnabled = true;
            this.checkedListBoxFFTAxes.Items.AddRange(new object[] {
            resources.GetString("checkedListBoxFFTAxes.Items"),
            resources.GetString("checkedListBoxFFTAxes.Items1"),
            resources.GetString("checkedListBoxFFTAxes.Items2"),
            resources.GetString("checkedListBoxFFTAxes.Items3")});
            this.checkedListBoxFFTAxes.Name = "checkedListBoxFFTAxes";
            this.checkedListBoxFFTAxes.SelectedIndexChanged += new System.EventHandler(this.checkedListBoxFFTAxes_SelectedIndexChanged);
            // 
            // buttonResetZoom
            // 
            resources.ApplyResources(this.buttonResetZoom, "buttonResetZoom");
            this.buttonResetZoom.Name = "buttonResetZoom";
            this.buttonResetZoom.UseVisualStyleBackColor = true;
            this.buttonResetZoom.Click += new System.EventHandler(this.buttonResetZoom_Click);
            // 
            // chart1
            // 
            resources.ApplyResources(this.chart1, "chart1");
            chartArea2.AxisY.Title = "V/m";
            chartArea2.AxisY2.MajorTickMark.LineColor = System.Drawing.Color.DarkRed;
            chartArea2.CursorX.IsUserEnabled = true;
            chartArea2.CursorX.LineColor = System.Drawing.Color.Black;
            chartArea2.CursorX.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.DashDot;
            chartArea2.Name = "ChartArea1";
            this.chart1.ChartAreas.Add(chartArea2);
            legend2.Name = "Legend1";
            this.chart1.Legends.Add(legend2);
            this.chart1.Name = "chart1";
            series2.ChartArea = "ChartArea1";
            series2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;
            series2.Label = "V/m";
            series2.Legend = "Legend1";
            series2.Name = "field";
            series2.Points.Add(dataPoint1);
            series2.YValuesPerPoint = 6;
            series3.ChartArea = "ChartArea1";
            series3.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;
            series3.Legend = "Legend1";
            series3.Name = "average";
            series3.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.DateTime;
            this.chart1.Series.Add(series2);
            this.chart1.Series.Add(series3);
            this.chart1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.chart1_MouseClick);
            this.chart1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.chart1_MouseDown);
            this.chart1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.chart1_MouseMove);
            this.chart1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.chart1_MouseUp);
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.listViewSnapshots);
            this.splitContainer1.Panel1.Controls.Add(this.panel1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.pictureBoxScreenshots);
            // 
            // listViewSnapshots
            // 
            resources.ApplyResources(this.listViewSnapshots, "listViewSnapshots");
            this.listViewSnapshots.FullRowSelect = true;
            this.listViewSnapshots.HideSelection = false;
            this.listViewSnapshots.MultiSelect = false;
            this.listViewSnapshots.Name = "listViewSnapshots";
            this.listViewSnapshots.UseCompatibleStateImageBehavior = false;
            this.listViewSnapshots.View = System.Windows.Forms.View.Details;
            this.listViewSnapshots.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView_ColumnClick);
            this.listViewSnapshots.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewSnapshots_ItemSelectionChanged);
            this.listViewSnapshots.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listViewSnapshots_KeyUp);
            this.listViewSnapshots.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listViewSnapshots_MouseDown);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.buttonSeeAllSnapshots);
            this.panel1.Controls.Add(this.buttonEraseSnapshots);
            this.panel1.Controls.Add(this.buttonSaveSnapshots);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // buttonSeeAllSnapshots
            // 
            resources.ApplyResources(this.buttonSeeAllSnapshots, "buttonSeeAllSnapshots");
            this.buttonSeeAllSnapshots.Name = "buttonSeeAllSnapshots";
            this.buttonSeeAllSnapshots.UseVisualStyleBackColor = true;
            this.buttonSeeAllSnapshots.Click += new System.EventHandler(this.buttonSeeAllSnapshots_Click);
            // 
            // buttonEraseSnapshots
            // 
            resources.ApplyResources(this.buttonEraseSnapshots, "buttonEraseSnapshots");
            this.buttonEraseSnapshots.Name = "buttonEraseSnapshots";
            this.buttonEraseSnapshots.UseVisualStyleBackColor = true;
            this.buttonEraseSnapshots.Click += new System.EventHandler(this.buttonEraseSnapshots_Click);
            // 
            // buttonSaveSnapshots
            // 
            resources.ApplyResources(this.buttonSaveSnapshots, "buttonSaveSnapshots");
            this.buttonSaveSnapshots.Name = "buttonSaveSnapshots";
            this.buttonSaveSnapshots.UseVisualStyleBackColor = true;
            this.buttonSaveSnapshots.Click += new System.EventHandler(this.buttonSaveSnapshots_Click);
            // 
            // pictureBoxScreenshots
            // 
            resources.ApplyResources(this.pictureBoxScreenshots, "pictureBoxScreenshots");
            this.pictureBoxScreenshots.Name = "pictureBoxScreenshots";
            this.pictureBoxScreenshots.TabStop = false;
            // 
            // menuStripMain
            // 
            this.menuStripMain.BackColor = System.Drawing.SystemColors.Control;
            this.menuStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.toolStripMenuItemHelp,
            this.maintenanceToolStripMenuItem});
            resources.ApplyResources(this.menuStripMain, "menuStripMain");
            this.menuStripMain.Name = "menuStripMain";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.ForeColor = System.Drawing.SystemColors.ControlText;
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsToolStripMenuItem,
            this.reloadMeasurementsToolStripMenuItem,
            this.reloadSnapshotsToolStripMenuItem,
            this.testToolStripMenuItem,
            this.productRegistrationToolStripMenuItem,
            this.updateToolStripMenuItem,
            this.testToolStripMenuItem1});
            this.toolsToolStripMenuItem.ForeColor = System.Drawing.SystemColors.ControlText;
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            resources.ApplyResources(this.toolsToolStripMenuItem, "toolsToolStripMenuItem");
            this.toolsToolStripMenuItem.DropDownOpened += new System.EventHandler(this.toolsToolStripMenuItem_DropDownOpened);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            resources.ApplyResources(this.settingsToolStripMenuItem, "settingsToolStripMenuItem");
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // reloadMeasurementsToolStripMenuItem
            // 
            this.reloadMeasurementsToolStripMenuItem.Name = "reloadMeasurementsToolStripMenuItem";
            resources.ApplyResources(this.reloadMeasurementsToolStripMenuItem, "reloadMeasurementsToolStripMenuItem");
            this.reloadMeasurementsToolStripMenuItem.Click += new System.EventHandler(this.reloadMeasurementsToolStripMenuItem_Click);
            // 
            // reloadSnapshotsToolStripMenuItem
            // 
            this.reloadSnapshotsToolStripMenuItem.Name = "reloadSnapshotsToolStripMenuItem";
            resources.ApplyResources(this.reloadSnapshotsToolStripMenuItem, "reloadSnapshotsToolStripMenuItem");
            this.reloadSnapshotsToolStripMenuItem.Click += new System.EventHandler(this.reloadSnapshotsToolStripMenuItem_Click);
            // 
            // testToolStripMenuItem
            // 
            this.testToolStripMenuItem.Name = "testToolStripMenuItem";
            resources.ApplyResources(this.testToolStripMenuItem, "testToolStripMenuItem");
            this.testToolStripMenuItem.Click += new System.EventHandler(this.testToolStripMenuItem_Click);
            // 
            // productRegistrationToolStripMenuItem
            // 
            resources.ApplyResources(this.productRegistrationToolStripMenuItem, "productRegistrationToolStripMenuItem");
            this.productRegistrationToolStripMenuItem.Name = "productRegistrationToolStripMenuItem";
            this.productRegistrationToolStripMenuItem.Click += new System.EventHandler(this.productRegistrationToolStripMenuItem_Click);
            // 
            // updateToolStripMenuItem
            // 
            this.updateToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.updateFirmwareToolStripMenuItem,
            this.updateExpBoardToolStripMenuItem});
            this.updateToolStripMenuItem.Name = "updateToolStripMenuItem";
            resources.ApplyResources(this.updateToolStripMenuItem, "updateToolStripMenuItem");
            // 
            // updateFirmwareToolStripMenuItem
            // 
            this.updateFirmwareToolStripMenuItem.Name = "updateFirmwareToolStripMenuItem";
            resources.ApplyResources(this.updateFirmwareToolStripMenuItem, "updateFirmwareToolStripMenuItem");
            this.updateFirmwareToolStripMenuItem.Click += new System.EventHandler(this.updateFirmwareToolStripMenuItem_Click);
            // 
            // updateExpBoardToolStripMenuItem
            // 
            resources.ApplyResources(this.updateExpBoardToolStripMenuItem, "updateExpBoardToolStripMenuItem");
            this.updateExpBoardToolStripMenuItem.Name = "updateExpBoardToolStripMenuItem";
            this.updateExpBoardToolStripMenuItem.Click += new System.EventHandler(this.updateExpBoardToolStripMenuItem_Click);
            // 
            // testToolStripMenuItem1
            // 
            this.testToolStripMenuItem1.Name = "testToolStripMenuItem1";
            resources.ApplyResources(this.testToolStripMenuItem1, "testToolStripMenuItem1");
            // 
            // toolStripMenuItemHelp
            // 
            this.toolStripMenuItemHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.toolStripMenuItemHelp.Name = "toolStripMenuItemHelp";
            resources.ApplyResources(this.toolStripMenuItemHelp, "toolStripMenuItemHelp");
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // maintenanceToolStripMenuItem
            // 
            this.maintenanceToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.logDebugTracesToolStripMenuItem,
            this.deviceLogToolStripMenuItem});
            this.maintenanceToolStripMenuItem.Name = "maintenanceToolStripMenuItem";
            resources.ApplyResources(this.maintenanceToolStripMenuItem, "maintenanceToolStripMenuItem");
            // 
            // logDebugTracesToolStripMenuItem
            // 
            this.logDebugTracesToolStripMenuItem.Name = "logDebugTracesToolStripMenuItem";
            resources.ApplyResources(this.logDebugTracesToolStripMenuItem, "logDebugTracesToolStripMenuItem");
            this.logDebugTracesToolStripMenuItem.Click += new System.EventHandler(this.logDebugTracesToolStripMenuItem_Click);
            // 
            // deviceLogToolStripMenuItem
            // 
            this.deviceLogToolStripMenuItem.Name = "deviceLogToolStripMenuItem";
            resources.ApplyResources(this.deviceLogToolStripMenuItem, "deviceLogToolStripMenuItem");
            this.deviceLogToolStripMenuItem.Click += new System.EventHandler(this.deviceLogToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelGeneral,
            this.toolStripStatusLabel2,
            this.toolStripProgressBarDownload,
            this.toolStripStatusLabelnbsp1,
            this.toolStripStatusLabelIconConnectionState});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            // 
            // toolStripStatusLabelGeneral
            // 
            this.toolStripStatusLabelGeneral.Name = "toolStripStatusLabelGeneral";
            resources.ApplyResources(this.toolStripStatusLabelGeneral, "toolStripStatusLabelGeneral");
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            resources.ApplyResources(this.toolStripStatusLabel2, "toolStripStatusLabel2");
            this.toolStripStatusLabel2.Spring = true;
            // 
            // toolStripProgressBarDownload
            // 
            this.toolStripProgressBarDownload.Name = "toolStripProgressBarDownload";
            resources.ApplyResources(this.toolStripProgressBarDownload, "toolStripProgressBarDownload");
            this.toolStripProgressBarDownload.Value = 100;
            // 
            // toolStripStatusLabelnbsp1
            // 
            this.toolStripStatusLabelnbsp1.Name = "toolStripStatusLabelnbsp1";
            resources.ApplyResources(this.toolStripStatusLabelnbsp1, "toolStripStatusLabelnbsp1");
            // 
            // toolStripStatusLabelIconConnectionState
            // 
            this.toolStripStatusLabelIconConnectionState.Image = global::SMP2_reader.Properties.Resources.disconnected;
            this.toolStripStatusLabelIconConnectionState.Name = "toolStripStatusLabelIconConnectionState";
            resources.ApplyResources(this.toolStripStatusLabelIconConnectionState, "toolStripStatusLabelIconConnectionState");
            // 
            // tabControlMain
            // 
            this.tabControlMain.Controls.Add(this.tabPageMeasurement);
            this.tabControlMain.Controls.Add(this.tabPageSnapshots);
            this.tabControlMain.Controls.Add(this.tabPageSMP);
            this.tabControlMain.Controls.Add(this.tabPageLive);
            this.tabControlMain.Controls.Add(this.tabPageControlCenter);
            resources.ApplyResources(this.tabControlMain, "tabControlMain");
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.SelectedIndex = 0;
            this.tabControlMain.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControlMain_Selecting);
            // 
            // tabPageMeasurement
            // 
            this.tabPageMeasurement.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(130)))), ((int)(((byte)(146)))), ((int)(((byte)(150)))));
            this.tabPageMeasurement.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tabPageMeasurement.Controls.Add(this.splitContainerVerticalList_Data);
            resources.ApplyResources(this.tabPageMeasurement, "tabPageMeasurement");
            this.tabPageMeasurement.Name = "tabPageMeasurement";
            // 
            // tabPageSnapshots
            // 
            this.tabPageSnapshots.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(130)))), ((int)(((byte)(146)))), ((int)(((byte)(150)))));
            this.tabPageSnapshots.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tabPageSnapshots.Controls.Add(this.splitContainer1);
            resources.ApplyResources(this.tabPageSnapshots, "tabPageSnapshots");
            this.tabPageSnapshots.Name = "tabPageSnapshots";
            // 
            // tabPageSMP
            // 
            this.tabPageSMP.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(130)))), ((int)(((byte)(146)))), ((int)(((byte)(150)))));
            this.tabPageSMP.Controls.Add(this.groupBoxFactoryDevice);
            resources.ApplyResources(this.tabPageSMP, "tabPageSMP");
            this.tabPageSMP.Name = "tabPageSMP";
            // 
            // groupBoxFactoryDevice
            // 
            this.groupBoxFactoryDevice.Controls.Add(this.clockTextBoxFactoryDateTime);
            this.groupBoxFactoryDevice.Controls.Add(this.labelFactoryFirmExpV);
            this.groupBoxFactoryDevice.Controls.Add(this.textBoxFactoryFirmExpVersion);
            this.groupBoxFactoryDevice.Controls.Add(this.labelFactoryFirmV);
            this.groupBoxFactoryDevice.Controls.Add(this.labelFactoryDate);
            this.groupBoxFactoryDevice.Controls.Add(this.textBoxFactoryMicroSerial);
            this.groupBoxFactoryDevice.Controls.Add(this.buttonFactorySyncDate);
            this.groupBoxFactoryDevice.Controls.Add(this.labelFactoryUcSerial);
            this.groupBoxFactoryDevice.Controls.Add(this.textBoxFactoryFirmVersion);
            this.groupBoxFactoryDevice.Controls.Add(this.groupBoxInfoStatistic);
            this.groupBoxFactoryDevice.Controls.Add(this.groupBoxInfoBattery);
            this.groupBoxFactoryDevice.Controls.Add(this.groupBoxInfoDiscUsage);
            this.groupBoxFactoryDevice.Controls.Add(this.labelFactoryHWVersion);
            this.groupBoxFactoryDevice.Controls.Add(this.textBoxFactoryHWVersion);
            this.groupBoxFactoryDevice.Controls.Add(this.textBoxFactoryModel);
            this.groupBoxFactoryDevice.Controls.Add(this.labelFactoryModel);
            this.groupBoxFactoryDevice.Controls.Add(this.textBoxFactoryDevSerial);
            this.groupBoxFactoryDevice.Controls.Add(this.labelFactoryDevice);
            resources.ApplyResources(this.groupBoxFactoryDevice, "groupBoxFactoryDevice");
            this.groupBoxFactoryDevice.Name = "groupBoxFactoryDevice";
            this.groupBoxFactoryDevice.TabStop = false;
            // 
            // clockTextBoxFactoryDateTime
            // 
            resources.ApplyResources(this.clockTextBoxFactoryDateTime, "clockTextBoxFactoryDateTime");
            this.clockTextBoxFactoryDateTime.Name = "clockTextBoxFactoryDateTime";
            // 
            // labelFactoryFirmExpV
            // 
            resources.ApplyResources(this.labelFactoryFirmExpV, "labelFactoryFirmExpV");
            this.labelFactoryFirmExpV.Name = "labelFactoryFirmExpV";
            // 
            // textBoxFactoryFirmExpVersion
            // 
            this.textBoxFactoryFirmExpVersion.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.textBoxFactoryFirmExpVersion, "textBoxFactoryFirmExpVersion");
            this.textBoxFactoryFirmExpVersion.Name = "textBoxFactoryFirmExpVersion";
            this.textBoxFactoryFirmExpVersion.ReadOnly = true;
            // 
            // labelFactoryFirmV
            // 
            resources.ApplyResources(this.labelFactoryFirmV, "labelFactoryFirmV");
            this.labelFactoryFirmV.Name = "labelFactoryFirmV";
            // 
            // labelFactoryDate
            // 
            resources.ApplyResources(this.labelFactoryDate, "labelFactoryDate");
            this.labelFactoryDate.Name = "labelFactoryDate";
            // 
            // textBoxFactoryMicroSerial
            // 
            this.textBoxFactoryMicroSerial.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.textBoxFactoryMicroSerial, "textBoxFactoryMicroSerial");
            this.textBoxFactoryMicroSerial.Name = "textBoxFactoryMicroSerial";
            this.textBoxFactoryMicroSerial.ReadOnly = true;
            // 
            // buttonFactorySyncDate
            // 
            resources.ApplyResources(this.buttonFactorySyncDate, "buttonFactorySyncDate");
            this.buttonFactorySyncDate.Name = "buttonFactorySyncDate";
            this.buttonFactorySyncDate.UseVisualStyleBackColor = true;
            this.buttonFactorySyncDate.Click += new System.EventHandler(this.buttonFactorySyncDate_Click);
            // 
            // labelFactoryUcSerial
            // 
            resources.ApplyResources(this.labelFactoryUcSerial, "labelFactoryUcSerial");
            this.labelFactoryUcSerial.Name = "labelFactoryUcSerial";
            // 
            // textBoxFactoryFirmVersion
            // 
            this.textBoxFactoryFirmVersion.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.textBoxFactoryFirmVersion, "textBoxFactoryFirmVersion");
            this.textBoxFactoryFirmVersion.Name = "textBoxFactoryFirmVersion";
            this.textBoxFactoryFirmVersion.ReadOnly = true;
            // 
            // groupBoxInfoStatistic
            // 
            this.groupBoxInfoStatistic.Controls.Add(this.textBoxDiskTotal);
            this.groupBoxInfoStatistic.Controls.Add(this.textBoxDiskFree);
            this.groupBoxInfoStatistic.Controls.Add(this.labelTotalDisk);
            this.groupBoxInfoStatistic.Controls.Add(this.labelDiskUsed);
            this.groupBoxInfoStatistic.Controls.Add(this.labelDiskFree);
            this.groupBoxInfoStatistic.Controls.Add(this.textBoxDiskUsed);
            resources.ApplyResources(this.groupBoxInfoStatistic, "groupBoxInfoStatistic");
            this.groupBoxInfoStatistic.Name = "groupBoxInfoStatistic";
            this.groupBoxInfoStatistic.TabStop = false;
            // 
            // textBoxDiskTotal
            // 
            this.textBoxDiskTotal.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.textBoxDiskTotal, "textBoxDiskTotal");
            this.textBoxDiskTotal.Name = "textBoxDiskTotal";
            this.textBoxDiskTotal.ReadOnly = true;
            // 
            // textBoxDiskFree
            // 
            this.textBoxDiskFree.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.textBoxDiskFree, "textBoxDiskFree");
            this.textBoxDiskFree.Name = "textBoxDiskFree";
            this.textBoxDiskFree.ReadOnly = true;
            // 
            // labelTotalDisk
            // 
            resources.ApplyResources(this.labelTotalDisk, "labelTotalDisk");
            this.labelTotalDisk.Name = "labelTotalDisk";
            // 
            // labelDiskUsed
            // 
            resources.ApplyResources(this.labelDiskUsed, "labelDiskUsed");
            this.labelDiskUsed.Name = "labelDiskUsed";
            // 
            // labelDiskFree
            // 
            resources.ApplyResources(this.labelDiskFree, "labelDiskFree");
            this.labelDiskFree.Name = "labelDiskFree";
            // 
            // textBoxDiskUsed
            // 
            this.textBoxDiskUsed.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.textBoxDiskUsed, "textBoxDiskUsed");
            this.textBoxDiskUsed.Name = "textBoxDiskUsed";
            this.textBoxDiskUsed.ReadOnly = true;
            // 
            // groupBoxInfoBattery
            // 
            this.groupBoxInfoBattery.Controls.Add(this.indicatorBattery);
            this.groupBoxInfoBattery.Controls.Add(this.panel4);
            resources.ApplyResources(this.groupBoxInfoBattery, "groupBoxInfoBattery");
            this.groupBoxInfoBattery.Name = "groupBoxInfoBattery";
            this.groupBoxInfoBattery.TabStop = false;
            // 
            // indicatorBattery
            // 
            this.indicatorBattery.BackColor = System.Drawing.SystemColors.Control;
            this.indicatorBattery.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.indicatorBattery.Caption = "En charge";
            resources.ApplyResources(this.indicatorBattery, "indicatorBattery");
            this.indicatorBattery.Name = "indicatorBattery";
            this.indicatorBattery.Value = 0;
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.Color.Black;
            this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // 
            // groupBoxInfoDiscUsage
            // 
            this.groupBoxInfoDiscUsage.Controls.Add(this.labelInfoMaxSamples);
            this.groupBoxInfoDiscUsage.Controls.Add(this.textBox1);
            this.groupBoxInfoDiscUsage.Controls.Add(this.labelInfoSamples);
            this.groupBoxInfoDiscUsage.Controls.Add(this.buttonFactoryEraseAllData);
            this.groupBoxInfoDiscUsage.Controls.Add(this.textBoxSamples);
            this.groupBoxInfoDiscUsage.Controls.Add(this.labelInfoMeasurement);
            this.groupBoxInfoDiscUsage.Controls.Add(this.chartDiskUse);
            this.groupBoxInfoDiscUsage.Controls.Add(this.textBoxMeasurements);
            resources.ApplyResources(this.groupBoxInfoDiscUsage, "groupBoxInfoDiscUsage");
            this.groupBoxInfoDiscUsage.Name = "groupBoxInfoDiscUsage";
            this.groupBoxInfoDiscUsage.TabStop = false;
            // 
            // labelInfoMaxSamples
            // 
            resources.ApplyResources(this.labelInfoMaxSamples, "labelInfoMaxSamples");
            this.labelInfoMaxSamples.Name = "labelInfoMaxSamples";
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            // 
            // labelInfoSamples
            // 
            resources.ApplyResources(this.labelInfoSamples, "labelInfoSamples");
            this.labelInfoSamples.Name = "labelInfoSamples";
            // 
            // buttonFactoryEraseAllData
            // 
            resources.ApplyResources(this.buttonFactoryEraseAllData, "buttonFactoryEraseAllData");
            this.buttonFactoryEraseAllData.Name = "buttonFactoryEraseAllData";
            this.buttonFactoryEraseAllData.UseVisualStyleBackColor = true;
            this.buttonFactoryEraseAllData.Click += new System.EventHandler(this.buttonFactoryEraseAllData_Click);
            // 
            // textBoxSamples
            // 
            this.textBoxSamples.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.textBoxSamples, "textBoxSamples");
            this.textBoxSamples.Name = "textBoxSamples";
            this.textBoxSamples.ReadOnly = true;
            // 
            // labelInfoMeasurement
            // 
            resources.ApplyResources(this.labelInfoMeasurement, "labelInfoMeasurement");
            this.labelInfoMeasurement.Name = "labelInfoMeasurement";
            // 
            // chartDiskUse
            // 
            this.chartDiskUse.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(130)))), ((int)(((byte)(146)))), ((int)(((byte)(150)))));
            this.chartDiskUse.BackSecondaryColor = System.Drawing.Color.FromArgb(((int)(((byte)(130)))), ((int)(((byte)(146)))), ((int)(((byte)(150)))));
            chartArea3.BackColor = System.Drawing.Color.Transparent;
            chartArea3.Name = "ChartArea1";
            this.chartDiskUse.ChartAreas.Add(chartArea3);
            legend3.Name = "Legend1";
            this.chartDiskUse.Legends.Add(legend3);
            resources.ApplyResources(this.chartDiskUse, "chartDiskUse");
            this.chartDiskUse.Name = "chartDiskUse";
            series4.ChartArea = "ChartArea1";
            series4.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Pie;
            series4.Legend = "Legend1";
            series4.Name = "Series1";
            this.chartDiskUse.Series.Add(series4);
            // 
            // textBoxMeasurements
            // 
            this.textBoxMeasurements.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.textBoxMeasurements, "textBoxMeasurements");
            this.textBoxMeasurements.Name = "textBoxMeasurements";
            this.textBoxMeasurements.ReadOnly = true;
            // 
            // labelFactoryHWVersion
            // 
            resources.ApplyResources(this.labelFactoryHWVersion, "labelFactoryHWVersion");
            this.labelFactoryHWVersion.Name = "labelFactoryHWVersion";
            // 
            // textBoxFactoryHWVersion
            // 
            this.textBoxFactoryHWVersion.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.textBoxFactoryHWVersion, "textBoxFactoryHWVersion");
            this.textBoxFactoryHWVersion.Name = "textBoxFactoryHWVersion";
            this.textBoxFactoryHWVersion.ReadOnly = true;
            // 
            // textBoxFactoryModel
            // 
            this.textBoxFactoryModel.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.textBoxFactoryModel, "textBoxFactoryModel");
            this.textBoxFactoryModel.Name = "textBoxFactoryModel";
            this.textBoxFactoryModel.ReadOnly = true;
            // 
            // labelFactoryModel
            // 
            resources.ApplyResources(this.labelFactoryModel, "labelFactoryModel");
            this.labelFactoryModel.Name = "labelFactoryModel";
            // 
            // textBoxFactoryDevSerial
            // 
            this.textBoxFactoryDevSerial.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.textBoxFactoryDevSerial, "textBoxFactoryDevSerial");
            this.textBoxFactoryDevSerial.Name = "textBoxFactoryDevSerial";
            this.textBoxFactoryDevSerial.ReadOnly = true;
            // 
            // labelFactoryDevice
            // 
            resources.ApplyResources(this.labelFactoryDevice, "labelFactoryDevice");
            this.labelFactoryDevice.Name = "labelFactoryDevice";
            // 
            // tabPageLive
            // 
            this.tabPageLive.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(130)))), ((int)(((byte)(146)))), ((int)(((byte)(150)))));
            this.tabPageLive.Controls.Add(this.splitContainerVertical);
            resources.ApplyResources(this.tabPageLive, "tabPageLive");
            this.tabPageLive.Name = "tabPageLive";
            // 
            // splitContainerVertical
            // 
            this.splitContainerVertical.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.splitContainerVertical, "splitContainerVertical");
            this.splitContainerVertical.Name = "splitContainerVertical";
            // 
            // splitContainerVertical.Panel1
            // 
            this.splitContainerVertical.Panel1.Controls.Add(this.splitContainer3);
            // 
            // splitContainerVertical.Panel2
            // 
            this.splitContainerVertical.Panel2.Controls.Add(this.labelLiveLatitude);
            this.splitContainerVertical.Panel2.Controls.Add(this.textBoxLiveH);
            this.splitContainerVertical.Panel2.Controls.Add(this.groupBoxVoltage);
            this.splitContainerVertical.Panel2.Controls.Add(this.webBrowserLive);
            this.splitContainerVertical.Panel2.Controls.Add(this.labelLiveLongitude);
            this.splitContainerVertical.Panel2.Controls.Add(this.textBoxLiveLong);
            this.splitContainerVertical.Panel2.Controls.Add(this.labelLiveHeight);
            this.splitContainerVertical.Panel2.Controls.Add(this.checkBoxLiveAutoCenterMap);
            this.splitContainerVertical.Panel2.Controls.Add(this.textBoxLiveLat);
            this.splitContainerVertical.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainerVertical_SplitterMoved);
            // 
            // labelLiveLatitude
            // 
            resources.ApplyResources(this.labelLiveLatitude, "labelLiveLatitude");
            this.labelLiveLatitude.Name = "labelLiveLatitude";
            // 
            // textBoxLiveH
            // 
            resources.ApplyResources(this.textBoxLiveH, "textBoxLiveH");
            this.textBoxLiveH.Name = "textBoxLiveH";
            // 
            // groupBoxVoltage
            // 
            this.groupBoxVoltage.Controls.Add(this.labelLiveZmVNoise);
            this.groupBoxVoltage.Controls.Add(this.labelLiveYmVNoise);
            this.groupBoxVoltage.Controls.Add(this.label38);
            this.groupBoxVoltage.Controls.Add(this.labelLiveXmVNoise);
            this.groupBoxVoltage.Controls.Add(this.label13);
            this.groupBoxVoltage.Controls.Add(this.label23);
            this.groupBoxVoltage.Controls.Add(this.label37);
            this.groupBoxVoltage.Controls.Add(this.labelLiveXmV);
            this.groupBoxVoltage.Controls.Add(this.label39);
            this.groupBoxVoltage.Controls.Add(this.labelLiveYmV);
            this.groupBoxVoltage.Controls.Add(this.labelLiveZmV);
            resources.ApplyResources(this.groupBoxVoltage, "groupBoxVoltage");
            this.groupBoxVoltage.Name = "groupBoxVoltage";
            this.groupBoxVoltage.TabStop = false;
            // 
            // labelLiveZmVNoise
            // 
            resources.ApplyResources(this.labelLiveZmVNoise, "labelLiveZmVNoise");
            this.labelLiveZmVNoise.Name = "labelLiveZmVNoise";
            // 
            // labelLiveYmVNoise
            // 
            resources.ApplyResources(this.labelLiveYmVNoise, "labelLiveYmVNoise");
            this.labelLiveYmVNoise.Name = "labelLiveYmVNoise";
            // 
            // label38
            // 
            resources.ApplyResources(this.label38, "label38");
            this.label38.Name = "label38";
            // 
            // labelLiveXmVNoise
            // 
            resources.ApplyResources(this.labelLiveXmVNoise, "labelLiveXmVNoise");
            this.labelLiveXmVNoise.Name = "labelLiveXmVNoise";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // label23
            // 
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            // 
            // label37
            // 
            resources.ApplyResources(this.label37, "label37");
            this.label37.Name = "label37";
            // 
            // labelLiveXmV
            // 
            resources.ApplyResources(this.labelLiveXmV, "labelLiveXmV");
            this.labelLiveXmV.Name = "labelLiveXmV";
            // 
            // label39
            // 
            resources.ApplyResources(this.label39, "label39");
            this.label39.Name = "label39";
            // 
            // labelLiveYmV
            // 
            resources.ApplyResources(this.labelLiveYmV, "labelLiveYmV");
            this.labelLiveYmV.Name = "labelLiveYmV";
            // 
            // labelLiveZmV
            // 
            resources.ApplyResources(this.labelLiveZmV, "labelLiveZmV");
            this.labelLiveZmV.Name = "labelLiveZmV";
            // 
            // webBrowserLive
            // 
            this.webBrowserLive.AllowWebBrowserDrop = false;
            resources.ApplyResources(this.webBrowserLive, "webBrowserLive");
            this.webBrowserLive.IsWebBrowserContextMenuEnabled = false;
            this.webBrowserLive.Name = "webBrowserLive";
            this.webBrowserLive.ScriptErrorsSuppressed = true;
            this.webBrowserLive.ScrollBarsEnabled = false;
            // 
            // labelLiveLongitude
            // 
            resources.ApplyResources(this.labelLiveLongitude, "labelLiveLongitude");
            this.labelLiveLongitude.Name = "labelLiveLongitude";
            // 
            // textBoxLiveLong
            // 
            resources.ApplyResources(this.textBoxLiveLong, "textBoxLiveLong");
            this.textBoxLiveLong.Name = "textBoxLiveLong";
            // 
            // labelLiveHeight
            // 
            resources.ApplyResources(this.labelLiveHeight, "labelLiveHeight");
            this.labelLiveHeight.Name = "labelLiveHeight";
            // 
            // checkBoxLiveAutoCenterMap
            // 
            resources.ApplyResources(this.checkBoxLiveAutoCenterMap, "checkBoxLiveAutoCenterMap");
            this.checkBoxLiveAutoCenterMap.Name = "checkBoxLiveAutoCenterMap";
            this.checkBoxLiveAutoCenterMap.UseVisualStyleBackColor = true;
            // 
            // textBoxLiveLat
            // 
            resources.ApplyResources(this.textBoxLiveLat, "textBoxLiveLat");
            this.textBoxLiveLat.Name = "textBoxLiveLat";
            // 
            // tabPageControlCenter
            // 
            this.tabPageControlCenter.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(130)))), ((int)(((byte)(146)))), ((int)(((byte)(150)))));
            this.tabPageControlCenter.Controls.Add(this.buttonCCCancel);
            this.tabPageControlCenter.Controls.Add(this.buttonCCSendControlCenter);
            this.tabPageControlCenter.Controls.Add(this.groupBoxCCSiteInformation);
            this.tabPageControlCenter.Controls.Add(this.groupBoxCCValueMeasured);
            resources.ApplyResources(this.tabPageControlCenter, "tabPageControlCenter");
            this.tabPageControlCenter.Name = "tabPageControlCenter";
            // 
            // buttonCCCancel
            // 
            resources.ApplyResources(this.buttonCCCancel, "buttonCCCancel");
            this.buttonCCCancel.Name = "buttonCCCancel";
            this.buttonCCCancel.UseVisualStyleBackColor = true;
            this.buttonCCCancel.Click += new System.EventHandler(this.buttonCCCancel_Click);
            // 
            // buttonCCSendControlCenter
            // 
            resources.ApplyResources(this.buttonCCSendControlCenter, "buttonCCSendControlCenter");
            this.buttonCCSendControlCenter.Name = "buttonCCSendControlCenter";
            this.buttonCCSendControlCenter.UseVisualStyleBackColor = true;
            this.buttonCCSendControlCenter.Click += new System.EventHandler(this.buttonCCSendControlCenter_Click);
            // 
            // groupBoxCCSiteInformation
            // 
            resources.ApplyResources(this.groupBoxCCSiteInformation, "groupBoxCCSiteInformation");
            this.groupBoxCCSiteInformation.Controls.Add(this.buttonRemovePicture);
            this.groupBoxCCSiteInformation.Controls.Add(this.buttonCCSearchAddress);
            this.groupBoxCCSiteInformation.Controls.Add(this.label24);
            this.groupBoxCCSiteInformation.Controls.Add(this.buttonCCUploadPicture);
            this.groupBoxCCSiteInformation.Controls.Add(this.pictureBoxControlCenter);
            this.groupBoxCCSiteInformation.Controls.Add(this.label25);
            this.groupBoxCCSiteInformation.Controls.Add(this.label26);
            this.groupBoxCCSiteInformation.Controls.Add(this.label35);
            this.groupBoxCCSiteInformation.Controls.Add(this.textBoxCCCity);
            this.groupBoxCCSiteInformation.Controls.Add(this.labelCCAddress);
            this.groupBoxCCSiteInformation.Controls.Add(this.textBoxCCAddress);
            this.groupBoxCCSiteInformation.Controls.Add(this.buttonCCSearchCoordinates);
            this.groupBoxCCSiteInformation.Controls.Add(this.webBrowserControlCenter);
            this.groupBoxCCSiteInformation.Controls.Add(this.TextBoxGPSY);
            this.groupBoxCCSiteInformation.Controls.Add(this.label29);
            this.groupBoxCCSiteInformation.Controls.Add(this.TextBoxGPSX);
            this.groupBoxCCSiteInformation.Controls.Add(this.label30);
            this.groupBoxCCSiteInformation.Controls.Add(this.TextHeight);
            this.groupBoxCCSiteInformation.Controls.Add(this.label31);
            this.groupBoxCCSiteInformation.Name = "groupBoxCCSiteInformation";
            this.groupBoxCCSiteInformation.TabStop = false;
            // 
            // buttonRemovePicture
            // 
            resources.ApplyResources(this.buttonRemovePicture, "buttonRemovePicture");
            this.buttonRemovePicture.Name = "buttonRemovePicture";
            this.buttonRemovePicture.UseVisualStyleBackColor = true;
            this.buttonRemovePicture.Click += new System.EventHandler(this.buttonRemovePicture_Click);
            // 
            // buttonCCSearchAddress
            // 
            resources.ApplyResources(this.buttonCCSearchAddress, "buttonCCSearchAddress");
            this.buttonCCSearchAddress.Name = "buttonCCSearchAddress";
            this.buttonCCSearchAddress.UseVisualStyleBackColor = true;
            this.buttonCCSearchAddress.Click += new System.EventHandler(this.buttonCCSearchAddress_Click);
            // 
            // label24
            // 
            resources.ApplyResources(this.label24, "label24");
            this.label24.Name = "label24";
            // 
            // buttonCCUploadPicture
            // 
            resources.ApplyResources(this.buttonCCUploadPicture, "buttonCCUploadPicture");
            this.buttonCCUploadPicture.Name = "buttonCCUploadPicture";
            this.buttonCCUploadPicture.UseVisualStyleBackColor = true;
            this.buttonCCUploadPicture.Click += new System.EventHandler(this.buttonCCUploadPicture_Click);
            // 
            // pictureBoxControlCenter
            // 
            resources.ApplyResources(this.pictureBoxControlCenter, "pictureBoxControlCenter");
            this.pictureBoxControlCenter.Image = global::SMP2_reader.Properties.Resources.SMP2_frontal_Sin_Sonda_mesures_para_software;
            this.pictureBoxControlCenter.Name = "pictureBoxControlCenter";
            this.pictureBoxControlCenter.TabStop = false;
            // 
            // label25
            // 
            resources.ApplyResources(this.label25, "label25");
            this.label25.Name = "label25";
            // 
            // label26
            // 
            resources.ApplyResources(this.label26, "label26");
            this.label26.Name = "label26";
            // 
            // label35
            // 
            resources.ApplyResources(this.label35, "label35");
            this.label35.Name = "label35";
            // 
            // textBoxCCCity
            // 
            this.textBoxCCCity.ForeColor = System.Drawing.SystemColors.InfoText;
            resources.ApplyResources(this.textBoxCCCity, "textBoxCCCity");
            this.textBoxCCCity.Name = "textBoxCCCity";
            // 
            // labelCCAddress
            // 
            resources.ApplyResources(this.labelCCAddress, "labelCCAddress");
            this.labelCCAddress.Name = "labelCCAddress";
            // 
            // textBoxCCAddress
            // 
            this.textBoxCCAddress.ForeColor = System.Drawing.SystemColors.InfoText;
            resources.ApplyResources(this.textBoxCCAddress, "textBoxCCAddress");
            this.textBoxCCAddress.Name = "textBoxCCAddress";
            // 
            // buttonCCSearchCoordinates
            // 
            resources.ApplyResources(this.buttonCCSearchCoordinates, "buttonCCSearchCoordinates");
            this.buttonCCSearchCoordinates.Name = "buttonCCSearchCoordinates";
            this.buttonCCSearchCoordinates.UseVisualStyleBackColor = true;
            this.buttonCCSearchCoordinates.Click += new System.EventHandler(this.buttonCCSearchCoordinates_Click);
            // 
            // webBrowserControlCenter
            // 
            this.webBrowserControlCenter.AllowWebBrowserDrop = false;
            resources.ApplyResources(this.webBrowserControlCenter, "webBrowserControlCenter");
            this.webBrowserControlCenter.IsWebBrowserContextMenuEnabled = false;
            this.webBrowserControlCenter.Name = "webBrowserControlCenter";
            this.webBrowserControlCenter.ScriptErrorsSuppressed = true;
            this.webBrowserControlCenter.ScrollBarsEnabled = false;
            // 
            // TextBoxGPSY
            // 
            this.TextBoxGPSY.BackColor = System.Drawing.SystemColors.Control;
            this.TextBoxGPSY.ForeColor = System.Drawing.SystemColors.InfoText;
            resources.ApplyResources(this.TextBoxGPSY, "TextBoxGPSY");
            this.TextBoxGPSY.Name = "TextBoxGPSY";
            this.TextBoxGPSY.ReadOnly = true;
            // 
            // label29
            // 
            resources.ApplyResources(this.label29, "label29");
            this.label29.Name = "label29";
            // 
            // TextBoxGPSX
            // 
            this.TextBoxGPSX.BackColor = System.Drawing.SystemColors.Control;
            this.TextBoxGPSX.ForeColor = System.Drawing.SystemColors.InfoText;
            resources.ApplyResources(this.TextBoxGPSX, "TextBoxGPSX");
            this.TextBoxGPSX.Name = "TextBoxGPSX";
            this.TextBoxGPSX.ReadOnly = true;
            // 
            // label30
            // 
            resources.ApplyResources(this.label30, "label30");
            this.label30.Name = "label30";
            // 
            // TextHeight
            // 
            this.TextHeight.BackColor = System.Drawing.SystemColors.Window;
            this.TextHeight.ForeColor = System.Drawing.SystemColors.InfoText;
            resources.ApplyResources(this.TextHeight, "TextHeight");
            this.TextHeight.Name = "TextHeight";
            // 
            // label31
            // 
            resources.ApplyResources(this.label31, "label31");
            this.label31.Name = "label31";
            // 
            // groupBoxCCValueMeasured
            // 
            this.groupBoxCCValueMeasured.Controls.Add(this.LabelUnits);
            this.groupBoxCCValueMeasured.Controls.Add(this.labelCCSerial);
            this.groupBoxCCValueMeasured.Controls.Add(this.labelCCProbe);
            this.groupBoxCCValueMeasured.Controls.Add(this.LabelCCFieldValue);
            this.groupBoxCCValueMeasured.Controls.Add(this.TextBoxSerial);
            this.groupBoxCCValueMeasured.Controls.Add(this.TextBoxProbe);
            this.groupBoxCCValueMeasured.Controls.Add(this.TextBoxField);
            this.groupBoxCCValueMeasured.Controls.Add(this.TextBoxDate);
            this.groupBoxCCValueMeasured.Controls.Add(this.TextBoxTime);
            this.groupBoxCCValueMeasured.Controls.Add(this.labelCCTime);
            this.groupBoxCCValueMeasured.Controls.Add(this.labelCCDate);
            resources.ApplyResources(this.groupBoxCCValueMeasured, "groupBoxCCValueMeasured");
            this.groupBoxCCValueMeasured.Name = "groupBoxCCValueMeasured";
            this.groupBoxCCValueMeasured.TabStop = false;
            // 
            // LabelUnits
            // 
            resources.ApplyResources(this.LabelUnits, "LabelUnits");
            this.LabelUnits.Name = "LabelUnits";
            // 
            // labelCCSerial
            // 
            resources.ApplyResources(this.labelCCSerial, "labelCCSerial");
            this.labelCCSerial.Name = "labelCCSerial";
            // 
            // labelCCProbe
            // 
            resources.ApplyResources(this.labelCCProbe, "labelCCProbe");
            this.labelCCProbe.Name = "labelCCProbe";
            // 
            // LabelCCFieldValue
            // 
            resources.ApplyResources(this.LabelCCFieldValue, "LabelCCFieldValue");
            this.LabelCCFieldValue.Name = "LabelCCFieldValue";
            // 
            // TextBoxSerial
            // 
            this.TextBoxSerial.BackColor = System.Drawing.Color.White;
            this.TextBoxSerial.ForeColor = System.Drawing.SystemColors.InfoText;
            resources.ApplyResources(this.TextBoxSerial, "TextBoxSerial");
            this.TextBoxSerial.Name = "TextBoxSerial";
            this.TextBoxSerial.ReadOnly = true;
            // 
            // TextBoxProbe
            // 
            this.TextBoxProbe.BackColor = System.Drawing.Color.White;
            this.TextBoxProbe.ForeColor = System.Drawing.SystemColors.InfoText;
            resources.ApplyResources(this.TextBoxProbe, "TextBoxProbe");
            this.TextBoxProbe.Name = "TextBoxProbe";
            this.TextBoxProbe.ReadOnly = true;
            // 
            // TextBoxField
            // 
            this.TextBoxField.BackColor = System.Drawing.Color.White;
            this.TextBoxField.ForeColor = System.Drawing.SystemColors.InfoText;
            resources.ApplyResources(this.TextBoxField, "TextBoxField");
            this.TextBoxField.Name = "TextBoxField";
            this.TextBoxField.ReadOnly = true;
            // 
            // TextBoxDate
            // 
            this.TextBoxDate.BackColor = System.Drawing.Color.White;
            this.TextBoxDate.ForeColor = System.Drawing.SystemColors.InfoText;
            resources.ApplyResources(this.TextBoxDate, "TextBoxDate");
            this.TextBoxDate.Name = "TextBoxDate";
            this.TextBoxDate.ReadOnly = true;
            // 
            // TextBoxTime
            // 
            this.TextBoxTime.BackColor = System.Drawing.Color.White;
            this.TextBoxTime.ForeColor = System.Drawing.SystemColors.InfoText;
            resources.ApplyResources(this.TextBoxTime, "TextBoxTime");
            this.TextBoxTime.Name = "TextBoxTime";
            this.TextBoxTime.ReadOnly = true;
            // 
            // labelCCTime
            // 
            resources.ApplyResources(this.labelCCTime, "labelCCTime");
            this.labelCCTime.Name = "labelCCTime";
            // 
            // labelCCDate
            // 
            resources.ApplyResources(this.labelCCDate, "labelCCDate");
            this.labelCCDate.Name = "labelCCDate";
            // 
            // openFileDialogUpdateFirmware
            // 
            this.openFileDialogUpdateFirmware.FileName = "openFileDialog1";
            // 
            // backgroundWorkerHTTPrequest
            // 
            this.backgroundWorkerHTTPrequest.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerHTTPrequest_DoWork);
            // 
            // saveFileDialogDeviceLog
            // 
            this.saveFileDialogDeviceLog.FileName = "device_log.txt";
            // 
            // Smp2Reader
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(132)))), ((int)(((byte)(38)))));
            this.Controls.Add(this.tabControlMain);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStripMain);
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStripMain;
            this.Name = "Smp2Reader";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosingPopUp);
            this.Shown += new System.EventHandler(this.Main_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Main_KeyDown);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel1.PerformLayout();
            this.splitContainer3.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            this.groupBoxLiveMode.ResumeLayout(false);
            this.groupBoxLiveFieldValues.ResumeLayout(false);
            this.groupBoxLiveFieldValues.PerformLayout();
            this.groupBoxLiveSpan.ResumeLayout(false);
            this.groupBoxLiveGain.ResumeLayout(false);
            this.groupBoxLiveGain.PerformLayout();
            this.groupBoxLiveFilter.ResumeLayout(false);
            this.groupBoxLiveViewStaticVariable.ResumeLayout(false);
            this.groupBoxLiveLimitList.ResumeLayout(false);
            this.groupBoxLiveField.ResumeLayout(false);
            this.splitContainer_FFT_Spectrogram.Panel1.ResumeLayout(false);
            this.splitContainer_FFT_Spectrogram.Panel1.PerformLayout();
            this.splitContainer_FFT_Spectrogram.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_FFT_Spectrogram)).EndInit();
            this.splitContainer_FFT_Spectrogram.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxUnCollapseSpectrogram)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxUnCollapse)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartLive)).EndInit();
            this.panelSpectrogram.ResumeLayout(false);
            this.panelSpectrogram.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSpectrogramLegend)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSpectrogram)).EndInit();
            this.splitContainerVerticalList_Data.Panel1.ResumeLayout(false);
            this.splitContainerVerticalList_Data.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerVerticalList_Data)).EndInit();
            this.splitContainerVerticalList_Data.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.splitContainerMeasurmentAll.Panel1.ResumeLayout(false);
            this.splitContainerMeasurmentAll.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMeasurmentAll)).EndInit();
            this.splitContainerMeasurmentAll.ResumeLayout(false);
            this.splitContainerInfoMeasurementDataGrid.Panel1.ResumeLayout(false);
            this.splitContainerInfoMeasurementDataGrid.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerInfoMeasurementDataGrid)).EndInit();
            this.splitContainerInfoMeasurementDataGrid.ResumeLayout(false);
            this.panelValuesHeader.ResumeLayout(false);
            this.panelValuesHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GridViewSamples)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxScreenshots)).EndInit();
            this.menuStripMain.ResumeLayout(false);
            this.menuStripMain.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.tabControlMain.ResumeLayout(false);
            this.tabPageMeasurement.ResumeLayout(false);
            this.tabPageSnapshots.ResumeLayout(false);
            this.tabPageSMP.ResumeLayout(false);
            this.groupBoxFactoryDevice.ResumeLayout(false);
            this.groupBoxFactoryDevice.PerformLayout();
            this.groupBoxInfoStatistic.ResumeLayout(false);
            this.groupBoxInfoStatistic.PerformLayout();
            this.groupBoxInfoBattery.ResumeLayout(false);
            this.groupBoxInfoDiscUsage.ResumeLayout(false);
            this.groupBoxInfoDiscUsage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chartDiskUse)).EndInit();
            this.tabPageLive.ResumeLayout(false);
            this.splitContainerVertical.Panel1.ResumeLayout(false);
            this.splitContainerVertical.Panel2.ResumeLayout(false);
            this.splitContainerVertical.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerVertical)).EndInit();
            this.splitContainerVertical.ResumeLayout(false);
            this.groupBoxVoltage.ResumeLayout(false);
            this.groupBoxVoltage.PerformLayout();
            this.tabPageControlCenter.ResumeLayout(false);
            this.groupBoxCCSiteInformation.ResumeLayout(false);
            this.groupBoxCCSiteInformation.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxControlCenter)).EndInit();
            this.groupBoxCCValueMeasured.ResumeLayout(false);
            this.groupBoxCCValueMeasured.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
