// Stands in for SpreadsheetLight's SLDocument (not served by any registry here): the members the SMP2
// reader's Excel exports call, handed on to ClosedXML. Charts, which ClosedXML cannot write, are added
// to the saved file by ChartParts (DocumentFormat.OpenXml).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using SpreadsheetLight.Charts;
using SpreadsheetLight.Drawing;

namespace SpreadsheetLight
{
    public class SLDocument
    {
        readonly XLWorkbook wb;
        IXLWorksheet cur;   // SpreadsheetLight's "selected" sheet: every cell call acts on it
        readonly List<SLChart> charts = new List<SLChart>();
        public SLDocumentProperties DocumentProperties { get; private set; }

        /// <summary>A new workbook with one sheet "Sheet1", selected.</summary>
        public SLDocument()
        {
            wb = new XLWorkbook();
            cur = wb.AddWorksheet("Sheet1");
            DocumentProperties = new SLDocumentProperties(wb);
        }

        /// <summary>Opens an .xlsx (throws when missing or unreadable); its active tab is selected.</summary>
        public SLDocument(string path)
        {
            wb = new XLWorkbook(path);
            cur = wb.Worksheets.FirstOrDefault(w => w.TabActive) ?? wb.Worksheets.First();
            DocumentProperties = new SLDocumentProperties(wb);
        }

        IXLWorksheet Find(string name)
        {
            return wb.Worksheets.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public string GetCurrentWorksheetName() { return cur.Name; }

        public bool SelectWorksheet(string name)
        {
            var w = Find(name);
            if (w == null) return false;
            cur = w;
            return true;
        }

        public bool RenameWorksheet(string existing, string newName)
        {
            var w = Find(existing);
            if (w == null || Find(newName) != null) return false;
            try { w.Name = newName; return true; } catch (ArgumentException) { return false; }
        }

        /// <summary>Adds the sheet and selects it; false (nothing changed) when the name exists.</summary>
        public bool AddWorksheet(string name)
        {
            if (Find(name) != null) return false;
            try { cur = wb.AddWorksheet(name); return true; } catch (ArgumentException) { return false; }
        }

        /// <summary>Copies cells, styles, columns and drawings; refuses when either name is the selected sheet.</summary>
        public bool CopyWorksheet(string existing, string newName)
        {
            var w = Find(existing);
            if (w == null || w == cur || Find(newName) != null || string.Equals(cur.Name, newName, StringComparison.OrdinalIgnoreCase)) return false;
            IXLWorksheet copy;
            try { copy = w.CopyTo(newName); } catch (ArgumentException) { return false; }
            foreach (var c in charts.Where(c => c.Host == w).ToList()) charts.Add(c.Copy(copy));
            return true;
        }

        /// <summary>Refuses to delete the selected sheet.</summary>
        public bool DeleteWorksheet(string name)
        {
            var w = Find(name);
            if (w == null || w == cur) return false;
            charts.RemoveAll(c => c.Host == w);
            w.Delete();
            return true;
        }

        public SLStyle CreateStyle() { return new SLStyle(); }

        /// <summary>Applies the style's set values to the cell; its value stays.</summary>
        public bool SetCellStyle(int row, int col, SLStyle style)
        {
            var st = cur.Cell(row, col).Style;
            if (style.Font.Bold.HasValue) st.Font.Bold = style.Font.Bold.Value;
            if (style.Font.FontSize.HasValue) st.Font.FontSize = style.Font.FontSize.Value;
            if (style.FormatCode != null) st.NumberFormat.Format = style.FormatCode;
            return true;
        }

        /// <summary>Text, or a formula when it starts with "=" (e.g. "=NA()").</summary>
        public bool SetCellValue(int row, int col, string value)
        {
            if (value != null && value.StartsWith("=")) cur.Cell(row, col).FormulaA1 = value.Substring(1);
            else cur.Cell(row, col).Value = value;
            return true;
        }

        public bool SetCellValue(int row, int col, double value) { cur.Cell(row, col).Value = value; return true; }
        public bool SetCellValue(int row, int col, int value) { cur.Cell(row, col).Value = value; return true; }
        public bool SetCellValue(int row, int col, decimal value) { cur.Cell(row, col).Value = value; return true; }
        public bool SetCellValue(int row, int col, DateTime value) { cur.Cell(row, col).Value = value; return true; }

        public bool SetColumnWidth(int col, double width) { cur.Column(col).Width = width; return true; }
        public bool HideColumn(int startCol, int endCol) { cur.Columns(startCol, endCol).Hide(); return true; }
        public bool UnhideColumn(int startCol, int endCol) { cur.Columns(startCol, endCol).Unhide(); return true; }
        public bool UnhideColumn(int col) { return UnhideColumn(col, col); }

        /// <summary>Adds the range to the selected sheet's Print_Area.</summary>
        public void AddToPrintArea(string startRef, string endRef) { cur.PageSetup.PrintAreas.Add(startRef + ":" + endRef); }

        /// <summary>
        /// A chart over a range of the selected sheet: the first row holds the series names, the first
        /// column the categories (X values), each other column not hidden now is one series.
        /// </summary>
        public SLChart CreateChart(int startRow, int startCol, int endRow, int endCol)
        {
            var cols = Enumerable.Range(startCol + 1, Math.Max(0, endCol - startCol)).Where(c => !cur.Column(c).IsHidden).ToList();
            return new SLChart(cur, startRow, startCol, endRow, cols);
        }

        /// <summary>Inserts a copy of the chart (as it is now) into the selected sheet.</summary>
        public bool InsertChart(SLChart chart)
        {
            charts.Add(chart.Copy(cur));
            return true;
        }

        /// <summary>Inserts the picture into the selected sheet; the file is read now, at its natural size.</summary>
        public bool InsertPicture(SLPicture pic)
        {
            var p = cur.AddPicture(new MemoryStream(File.ReadAllBytes(pic.FileName)));
            p.MoveTo(cur.Cell((int)pic.Top + 1, (int)pic.Left + 1),
                     (int)((pic.Left % 1) * 64), (int)((pic.Top % 1) * 20));
            return true;
        }

        /// <summary>Writes the .xlsx (overwriting), with the selected sheet as active tab, then its charts.</summary>
        public void SaveAs(string path)
        {
            foreach (var w in wb.Worksheets) w.TabSelected = w == cur;
            cur.SetTabActive();
            wb.SaveAs(path);
            var live = charts.Where(c => wb.Worksheets.Any(w => w == c.Host)).ToList();
            if (live.Count > 0) ChartParts.AddTo(path, live);
        }
    }

    public class SLDocumentProperties
    {
        readonly XLWorkbook wb;
        internal SLDocumentProperties(XLWorkbook wb) { this.wb = wb; }
        public string Creator { set { wb.Properties.Author = value; } }
        public string ContentStatus { set { wb.Properties.Status = value; } }
        public string Title { set { wb.Properties.Title = value; } }
        public string Description { set { wb.Properties.Comments = value; } }
    }

    /// <summary>Only the values set are applied (null leaves the cell's own).</summary>
    public class SLStyle
    {
        public SLFont Font { get; private set; }
        public string FormatCode { get; set; }
        public SLStyle() { Font = new SLFont(); }
    }

    public class SLFont
    {
        public bool? Bold { get; set; }
        public double? FontSize { get; set; }
    }
}
