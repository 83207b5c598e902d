#!/usr/bin/env python3
# Writes the plainest Excel export template the SMP2 reader needs (template/Template_SMP2.xlsx next to
# the exe): one sheet "Report" (the export fills it from row 8, column B, its table from row 80). No
# "Data" sheet: the export's SelectWorksheet("Data") then fails and the chart reads the report's table.
# Usage: python3 make_template.py [OUT.xlsx]
import sys, zipfile

NS = 'xmlns="http://schemas.openxmlformats.org/spreadsheetml/2006/main"'
RNS = 'xmlns:r="http://schemas.openxmlformats.org/officeDocument/2006/relationships"'
REL = 'http://schemas.openxmlformats.org/officeDocument/2006/relationships'
CT = 'application/vnd.openxmlformats-officedocument.spreadsheetml'
HEAD = '<?xml version="1.0" encoding="UTF-8" standalone="yes"?>\n'

def sheet(selected, cols):
    return (HEAD + '<worksheet %s><sheetViews><sheetView workbookViewId="0"%s/></sheetViews>'
            '<sheetFormatPr defaultRowHeight="15"/>%s<sheetData/></worksheet>'
            % (NS, ' tabSelected="1"' if selected else '', cols))

parts = {
    '[Content_Types].xml': HEAD + '<Types xmlns="http://schemas.openxmlformats.org/package/2006/content-types">'
        '<Default Extension="rels" ContentType="application/vnd.openxmlformats-package.relationships+xml"/>'
        '<Default Extension="xml" ContentType="application/xml"/>'
        '<Override PartName="/xl/workbook.xml" ContentType="%s.sheet.main+xml"/>'
        '<Override PartName="/xl/worksheets/sheet1.xml" ContentType="%s.worksheet+xml"/>'
        '<Override PartName="/xl/styles.xml" ContentType="%s.styles+xml"/></Types>' % (CT, CT, CT),
    '_rels/.rels': HEAD + '<Relationships xmlns="http://schemas.openxmlformats.org/package/2006/relationships">'
        '<Relationship Id="rId1" Type="%s/officeDocument" Target="xl/workbook.xml"/></Relationships>' % REL,
    'xl/workbook.xml': HEAD + '<workbook %s %s><bookViews><workbookView activeTab="0"/></bookViews><sheets>'
        '<sheet name="Report" sheetId="1" r:id="rId1"/>'
        '</sheets></workbook>' % (NS, RNS),
    'xl/_rels/workbook.xml.rels': HEAD + '<Relationships xmlns="http://schemas.openxmlformats.org/package/2006/relationships">'
        '<Relationship Id="rId1" Type="%s/worksheet" Target="worksheets/sheet1.xml"/>'
        '<Relationship Id="rId2" Type="%s/styles" Target="styles.xml"/></Relationships>' % (REL, REL),
    'xl/worksheets/sheet1.xml': sheet(True, '<cols><col min="2" max="2" width="22" customWidth="1"/>'
                                            '<col min="3" max="3" width="20" customWidth="1"/></cols>'),
    'xl/styles.xml': HEAD + '<styleSheet %s><fonts count="1"><font><sz val="11"/><name val="Calibri"/></font></fonts>'
        '<fills count="2"><fill><patternFill patternType="none"/></fill><fill><patternFill patternType="gray125"/></fill></fills>'
        '<borders count="1"><border><left/><right/><top/><bottom/><diagonal/></border></borders>'
        '<cellStyleXfs count="1"><xf numFmtId="0" fontId="0" fillId="0" borderId="0"/></cellStyleXfs>'
        '<cellXfs count="1"><xf numFmtId="0" fontId="0" fillId="0" borderId="0" xfId="0"/></cellXfs>'
        '<cellStyles count="1"><cellStyle name="Normal" xfId="0" builtinId="0"/></cellStyles></styleSheet>' % NS,
}

out = sys.argv[1] if len(sys.argv) > 1 else 'Template_SMP2.xlsx'
with zipfile.ZipFile(out, 'w', zipfile.ZIP_DEFLATED) as z:
    for name, text in parts.items():
        z.writestr(zipfile.ZipInfo(name, (1980, 1, 1, 0, 0, 0)), text, zipfile.ZIP_DEFLATED)
