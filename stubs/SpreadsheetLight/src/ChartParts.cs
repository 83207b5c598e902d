// Part of the SpreadsheetLight stand-in: ClosedXML cannot write charts, so after it has saved the
// workbook this opens the package with DocumentFormat.OpenXml and adds, per chart, a chart part
// (c:chartSpace, series referencing the sheet ranges) and a two-cell anchor in the sheet's drawing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Packaging;
using SpreadsheetLight.Charts;
using S = DocumentFormat.OpenXml.Spreadsheet;
using Xdr = DocumentFormat.OpenXml.Drawing.Spreadsheet;

namespace SpreadsheetLight
{
    internal static class ChartParts
    {
        static readonly XNamespace C = "http://schemas.openxmlformats.org/drawingml/2006/chart";
        static readonly XNamespace A = "http://schemas.openxmlformats.org/drawingml/2006/main";
        const string R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        const string XdrNs = "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing";
        // Worksheet children that must follow <drawing> (schema order).
        static readonly string[] AfterDrawing = { "legacyDrawing", "legacyDrawingHF", "drawingHF", "picture", "oleObjects", "controls", "webPublishItems", "tableParts", "extLst" };

        public static void AddTo(string path, List<SLChart> charts)
        {
            using (var doc = SpreadsheetDocument.Open(path, true))
            {
                var wbp = doc.WorkbookPart;
                foreach (var g in charts.GroupBy(c => c.Host))
                {
                    var sheet = wbp.Workbook.Sheets.Elements<S.Sheet>().First(s => s.Name == g.Key.Name);
                    var wsp = (WorksheetPart)wbp.GetPartById(sheet.Id);
                    var dp = wsp.DrawingsPart;
                    if (dp == null)
                    {
                        dp = wsp.AddNewPart<DrawingsPart>();
                        dp.WorksheetDrawing = new Xdr.WorksheetDrawing();
                        var ws = wsp.Worksheet;
                        var drawing = new S.Drawing { Id = wsp.GetIdOfPart(dp) };
                        var next = ws.ChildElements.FirstOrDefault(e => AfterDrawing.Contains(e.LocalName));
                        if (next != null) ws.InsertBefore(drawing, next); else ws.Append(drawing);
                        ws.Save();
                    }
                    var wd = dp.WorksheetDrawing;
                    uint id = wd.Descendants<Xdr.NonVisualDrawingProperties>().Select(p => p.Id.Value).DefaultIfEmpty(1u).Max();
                    foreach (var chart in g)
                    {
                        var cp = dp.AddNewPart<ChartPart>();
                        using (var s = cp.GetStream(FileMode.Create))
                        using (var w = XmlWriter.Create(s, new XmlWriterSettings { Indent = false }))
                            ChartSpace(chart).Save(w);
                        wd.Append(new Xdr.TwoCellAnchor(Anchor(chart, dp.GetIdOfPart(cp), ++id)));
                    }
                    wd.Save();
                }
            }
        }

        static string Anchor(SLChart c, string rid, uint id)
        {
            return "<xdr:twoCellAnchor xmlns:xdr=\"" + XdrNs + "\" xmlns:a=\"" + A.NamespaceName + "\">"
                + Marker("from", c.Top, c.Left) + Marker("to", c.Bottom, c.Right)
                + "<xdr:graphicFrame macro=\"\"><xdr:nvGraphicFramePr><xdr:cNvPr id=\"" + id + "\" name=\"Chart " + id + "\"/><xdr:cNvGraphicFramePr/></xdr:nvGraphicFramePr>"
                + "<xdr:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"0\" cy=\"0\"/></xdr:xfrm>"
                + "<a:graphic><a:graphicData uri=\"" + C.NamespaceName + "\"><c:chart xmlns:c=\"" + C.NamespaceName + "\" xmlns:r=\"" + R + "\" r:id=\"" + rid + "\"/></a:graphicData></a:graphic>"
                + "</xdr:graphicFrame><xdr:clientData/></xdr:twoCellAnchor>";
        }

        // 0-based fractional row/column; the fraction becomes an offset in a default-sized cell (EMU).
        static string Marker(string tag, double row, double col)
        {
            return "<xdr:" + tag + "><xdr:col>" + (int)col + "</xdr:col><xdr:colOff>" + (long)(col % 1 * 609600) + "</xdr:colOff>"
                + "<xdr:row>" + (int)row + "</xdr:row><xdr:rowOff>" + (long)(row % 1 * 190500) + "</xdr:rowOff></xdr:" + tag + ">";
        }

        static XElement V(string name, object val) { return new XElement(C + name, new XAttribute("val", val)); }

        static string Ref(IXLWorksheet ws, int col, int r1, int r2)
        {
            string l = XLHelper.GetColumnLetterFromNumber(col);
            return "'" + ws.Name.Replace("'", "''") + "'!$" + l + "$" + r1 + (r2 > r1 ? ":$" + l + "$" + r2 : "");
        }

        static XElement NumRef(string name, string f) { return new XElement(C + name, new XElement(C + "numRef", new XElement(C + "f", f))); }

        static XDocument ChartSpace(SLChart ch)
        {
            bool scatter = ch.Kind == ChartKind.Scatter;
            var sers = ch.SeriesCols.Select((col, i) =>
            {
                var ser = new XElement(C + "ser", V("idx", i), V("order", i),
                    new XElement(C + "tx", new XElement(C + "strRef", new XElement(C + "f", Ref(ch.Source, col, ch.StartRow, ch.StartRow)))));
                if (ch.Kind == ChartKind.Column) ser.Add(V("invertIfNegative", 0));
                else ser.Add(new XElement(C + "marker", V("symbol", "none")));
                ser.Add(NumRef(scatter ? "xVal" : "cat", Ref(ch.Source, ch.CatCol, ch.StartRow + 1, ch.EndRow)),
                        NumRef(scatter ? "yVal" : "val", Ref(ch.Source, col, ch.StartRow + 1, ch.EndRow)));
                if (ch.Kind != ChartKind.Column) ser.Add(V("smooth", 0));
                return ser;
            });

            XElement plot;
            // Only column, line and scatter plots are written in this stub, and every other kind
            // falls through to a scatter chart; SpreadsheetLight writes each of its chart types
            // with its own plot element.
            if (ch.Kind == ChartKind.Column)
                plot = new XElement(C + "barChart", V("barDir", "col"), V("grouping", "clustered"), V("varyColors", 0), sers, V("gapWidth", 150));
            else if (ch.Kind == ChartKind.Line)
                plot = new XElement(C + "lineChart", V("grouping", "standard"), V("varyColors", 0), sers, V("marker", 1));
            else
                plot = new XElement(C + "scatterChart", V("scatterStyle", "lineMarker"), V("varyColors", 0), sers);
            plot.Add(V("axId", 1), V("axId", 2));

            var y = ch.PrimaryValueAxis;
            var x = ch.PrimaryTextAxis;
            var xAx = new XElement(C + (scatter ? "valAx" : "catAx"), V("axId", 1),
                new XElement(C + "scaling", V("orientation", "minMax")), V("delete", 0), V("axPos", "b"),
                Title(x),
                x.FormatCode == null ? null : new XElement(C + "numFmt", new XAttribute("formatCode", x.FormatCode), new XAttribute("sourceLinked", x.SourceLinked ? 1 : 0)),
                V("majorTickMark", "out"), V("minorTickMark", "none"), V("tickLblPos", "nextTo"), V("crossAx", 2),
                y.OtherAxisCrossing.HasValue ? V("crossesAt", XmlConvert.ToString(y.OtherAxisCrossing.Value)) : V("crosses", "autoZero"));
            if (scatter) xAx.Add(V("crossBetween", "midCat"));
            else xAx.Add(V("auto", 1), V("lblAlgn", "ctr"), V("lblOffset", 100), V("noMultiLvlLbl", 0));

            // The value axis always gets the General format linked to its source here, whatever
            // format is set on it; SpreadsheetLight writes the format code set on that axis.
            var yAx = new XElement(C + "valAx", V("axId", 2),
                new XElement(C + "scaling", y.LogarithmicScale.HasValue ? V("logBase", XmlConvert.ToString(y.LogarithmicScale.Value)) : null, V("orientation", "minMax")),
                V("delete", 0), V("axPos", "l"), new XElement(C + "majorGridlines"), Title(y),
                new XElement(C + "numFmt", new XAttribute("formatCode", "General"), new XAttribute("sourceLinked", 1)),
                V("majorTickMark", "out"), V("minorTickMark", "none"), V("tickLblPos", "nextTo"), V("crossAx", 1),
                V("crosses", "autoZero"), V("crossBetween", scatter ? "midCat" : "between"));

            return new XDocument(new XDeclaration("1.0", "UTF-8", "yes"),
                new XElement(C + "chartSpace",
                    new XAttribute(XNamespace.Xmlns + "c", C.NamespaceName), new XAttribute(XNamespace.Xmlns + "a", A.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "r", R),
                    V("roundedCorners", 0),
                    new XElement(C + "chart", V("autoTitleDeleted", 1),
                        new XElement(C + "plotArea", new XElement(C + "layout"), plot, xAx, yAx),
                        new XElement(C + "legend", V("legendPos", "r"), V("overlay", 0)),
                        V("plotVisOnly", 1),
                        V("dispBlanksAs", "zero"))));   // the export rewrites exactly <c:dispBlanksAs val="zero" />
        }

        static XElement Title(SLAxis ax)
        {
            if (!ax.ShowTitle || ax.Title.Text == null) return null;
            var lines = ax.Title.Text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            return new XElement(C + "title",
                new XElement(C + "tx", new XElement(C + "rich",
                    new XElement(A + "bodyPr", ax.Title.Rotated270 ? new object[] { new XAttribute("rot", -5400000), new XAttribute("vert", "horz") } : null),
                    new XElement(A + "lstStyle"),
                    lines.Select(l => new XElement(A + "p", new XElement(A + "r", new XElement(A + "t", l)))))),
                V("overlay", 0));
        }
    }
}
