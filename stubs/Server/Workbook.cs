// A minimal .xlsx writer for the stand-in server's generated downloads: one worksheet per sheet,
// numbers as numbers and text as inline strings, as ExcelDataReader reads them.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Text;

namespace StandIn
{
    public static class Workbook
    {
        const string Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        const string Relations = "http://schemas.openxmlformats.org/package/2006/relationships";
        const string Office = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        public static void Write(string path, params (string sheet, object[,] cells)[] sheets)
        {
            StringBuilder types = new StringBuilder(), list = new StringBuilder(), links = new StringBuilder();
            using (ZipArchive zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                for (int s = 1; s <= sheets.Length; s++)
                {
                    types.Append($"<Override PartName=\"/xl/worksheets/sheet{s}.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>");
                    list.Append($"<sheet name=\"{SecurityElement.Escape(sheets[s - 1].sheet)}\" sheetId=\"{s}\" r:id=\"rId{s}\"/>");
                    links.Append($"<Relationship Id=\"rId{s}\" Type=\"{Office}/worksheet\" Target=\"worksheets/sheet{s}.xml\"/>");
                    Add(zip, $"xl/worksheets/sheet{s}.xml", $"<worksheet xmlns=\"{Main}\"><sheetData>{Rows(sheets[s - 1].cells)}</sheetData></worksheet>");
                }
                Add(zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                    + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
                    + "<Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                    + "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>"
                    + types + "</Types>");
                Add(zip, "_rels/.rels", $"<Relationships xmlns=\"{Relations}\"><Relationship Id=\"rId1\" Type=\"{Office}/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                Add(zip, "xl/workbook.xml", $"<workbook xmlns=\"{Main}\" xmlns:r=\"{Office}\"><sheets>{list}</sheets></workbook>");
                Add(zip, "xl/_rels/workbook.xml.rels", $"<Relationships xmlns=\"{Relations}\">{links}</Relationships>");
            }
        }

        static string Rows(object[,] cells)
        {
            StringBuilder rows = new StringBuilder();
            for (int r = 0; r < cells.GetLength(0); r++)
            {
                rows.Append($"<row r=\"{r + 1}\">");
                for (int c = 0; c < cells.GetLength(1); c++)
                {
                    object value = cells[r, c];
                    string at = Column(c) + (r + 1);
                    if (value is string text)
                        rows.Append($"<c r=\"{at}\" t=\"inlineStr\"><is><t>{SecurityElement.Escape(text)}</t></is></c>");
                    else if (value != null)
                        rows.Append($"<c r=\"{at}\"><v>{Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture)}</v></c>");
                }
                rows.Append("</row>");
            }
            return rows.ToString();
        }

        static string Column(int index)
        {
            string name = "";
            for (index++; index > 0; index = (index - 1) / 26)
                name = (char)('A' + (index - 1) % 26) + name;
            return name;
        }

        static void Add(ZipArchive zip, string name, string xml)
        {
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
                writer.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + xml);
        }
    }
}
