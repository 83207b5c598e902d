/*
 * Writes the series of an FFT chart into a new spreadsheet, saves it to the export path and then
 * edits the saved file's chart parts so blank cells are drawn as gaps instead of zeros.
 * exportGraph drives the sequence: a fresh SLDocument is created, filled by exportSeriesFFT only
 * when the data type is FFT, and written by exportSaveFile. exportSaveFile records in _saved
 * whether SaveAs succeeded. Only then does ExcelSetChartsToPaintEmptyCellsAsGaps reopen the file
 * on disk as a zip archive.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using Utils;
using System.Windows.Forms;

using SpreadsheetLight;

using System.Windows.Forms.DataVisualization.Charting;

namespace SMP2_reader
{
    class ExportGraphToExcel
    {
        protected string _longDateTimeFormat;
        protected string _longDateTimeFormatWithMillisecond;
        protected bool _heightInFeet;
        protected string _serial;
        protected string _fimrwareVersion;
        protected string _model;
        protected string _exportPath;

        private List<string[]> measurementList = new List<string[]>();
        protected string Report = "Report";
        protected string Data = "Data";
        protected string ScreenShots = "ScreenShots";
        protected const string _report = "Report";



        /// <summary>
        /// Workbook being built; exportGraph replaces it on every call, so no content carries over
        /// between exports.
        /// </summary>
        protected SLDocument sl;
        /// <summary>
        /// Set only by exportSaveFile; exportGraph uses it to decide whether the saved file exists
        /// to be edited afterwards.
        /// </summary>
        private bool _saved;
        public ExportGraphToExcel(string exportPath,
                            string serial, string firmwareVersion, string model, 
                            string longDateTimeFormat, string longDateTimeFormatWithMillisecond, 
                            bool heigthInFeet)
        {
            _serial = serial;
            _fimrwareVersion = firmwareVersion;
            _model = model;
            _longDateTimeFormat = longDateTimeFormat;
            _longDateTimeFormatWithMillisecond = longDateTimeFormatWithMillisecond;
            _exportPath = exportPath;
            _heightInFeet = heigthInFeet;
        }


        public void exportGraph(Chart _chart, ProbeSpecs.Probes.DataType _dataType)
        {

            // For data types other than FFT nothing is written, so an empty workbook is saved.
            sl = new SLDocument();
            if (_dataType == ProbeSpecs.Probes.DataType.FFT) //FFT
            {
                exportSeriesFFT(_chart);
            }
            exportSaveFile(_exportPath);
            // Must run after the save, because it opens the file already on disk; it is skipped
            // if the save failed.
            if (_saved)
                ExcelSetChartsToPaintEmptyCellsAsGaps(_exportPath);
        }

        /// <summary>
        /// Lays the chart out as one table: row 1 holds "Freq" and the series names, and each later
        /// row holds one point index. For example, two series of three points fill A2:A4 with
        /// frequencies, B2:B4 with the first series and C2:C4 with the second.
        /// </summary>
        private void exportSeriesFFT(Chart _chart)
        {
            int row = 1;
            SLStyle fontStyleHeader = sl.CreateStyle();
            fontStyleHeader.Font.Bold = true;

            sl.SetCellValue(row, 1, "Freq");
            for (int series = 0; series < _chart.Series.Count; series++)
            {
                sl.SetCellValue(row, 2 + series, _chart.Series[series].Name);
                for (int point = 0; point < _chart.Series[series].Points.Count; point++)
                {
                    // Frequencies come from the first series only, so every other series is
                    // written against the first one's X values, point by point.
                    if (series == 0)
                    {
                        sl.SetCellValue(row + 1 + point, 1, _chart.Series[series].Points[point].XValue);
                    }

                    // Only the first Y value of each point is exported.
                    sl.SetCellValue(row + 1 + point, 2 + series, _chart.Series[series].Points[point].YValues[0]);
                }
            }
        }

        /// <summary>
        /// Treats the saved .xlsx as a zip archive and rewrites each chart part under
        /// xl/drawings/charts/ that contains the exact text of a dispBlanksAs element set to zero,
        /// changing it to gap. Parts without that exact text are left untouched.
        /// </summary>
        public void ExcelSetChartsToPaintEmptyCellsAsGaps(string filename)
        {
            using (var archive = ZipFile.Open(filename, ZipArchiveMode.Update))
            {
                // Names are gathered first because deleting and creating entries while enumerating
                // archive.Entries would change the collection during the loop.
                List<string> list_of_names = new List<string>();

                foreach (ZipArchiveEntry ziparchiveentry in archive.Entries)
                {
                    if (ziparchiveentry != null)
                    {
                        if (ziparchiveentry.FullName.StartsWith("xl/drawings/charts/"))
                            list_of_names.Add(ziparchiveentry.FullName);
                    }
                }

                foreach (string name in list_of_names)
                {
                    ZipArchiveEntry entry = archive.GetEntry(name);
                    if (entry != null)
                    {
                        string entryFullName = entry.FullName;

                        var tempPath = Path.GetTempFileName();


                        // Each entry is copied to a temp file, edited as text and written back
                        // from there.
                        entry.ExtractToFile(tempPath, true);
                        string text = File.ReadAllText(tempPath);

                        // replace content of xml file at given entry                            
                        if (text.Contains("<c:dispBlanksAs val=\"zero\" />"))
                        {
                            File.WriteAllText(tempPath, text.Replace("<c:dispBlanksAs val=\"zero\" />", "<c:dispBlanksAs val=\"gap\" />"));
                            // The old entry is deleted and recreated under the same full name,
                            // which replaces the chart part's content inside the archive.
                            entry.Delete();
                            archive.CreateEntryFromFile(tempPath, entryFullName);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// The prompt about a file that is already open only asks the user to close it. The save is
        /// attempted afterwards whichever button is pressed.
        /// </summary>
        public void exportSaveFile(string filename)
        {
            if (File.Exists(filename) && FileSystem.FileUtils.FileIsBeingUsed(new FileInfo(filename)))
            {
                Form o = new Form() { TopMost = true };
                MessageBox.Show(o,
                    string.Format(Properties.Resources.File_0_is_already_opened_please_close_it_and_click_OK, filename),
                    "Error", MessageBoxButtons.OKCancel);
            }

            // Reset before each attempt so that a failed save never leaves a true value from an
            // earlier export.
            _saved = false;
            try
            {
                // Any exception from the save is shown to the user, and _saved stays false.
                sl.SaveAs(filename);
                _saved = true;
            }
            catch (Exception ex)
            {
                Form o = new Form() { TopMost = true };
                MessageBox.Show(o, Properties.Resources.Error + ":" + ex.ToString());
            }
        }

    }


}
