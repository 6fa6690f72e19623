/*
 * Converts a PDF's text, pulled page by page with iTextSharp, into either an Excel workbook or a
 * Word document. Both public methods first call folderPathVerify, which fills an empty output path
 * with a file named after the PDF in a ReadFiles folder beside the executing assembly. The Excel
 * conversion turns each text line into a row and each space-separated piece into a string cell on
 * one sheet, then saves the file and opens it through the shell. The Word conversion writes each
 * text line as a left-aligned paragraph and saves the document.
 */
using System;
using System.IO;
using System.Reflection;
using iTextSharp.text.pdf;  // for pdf
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Diagnostics;
using OfficeIMO.Word;
using iTextSharp.text.pdf.parser;
using Path = System.IO.Path;



// for collecting all the text from PDF (including tables and images)

namespace Business.Commons.PDF
{
    public class PdfBE
    {
        /// <summary>
        /// Output format for folderPathVerify; only DOCX changes the default extension, so both PDF
        /// and XLSX produce a .xlsx name.
        /// </summary>
        enum FileTypes
        {
            PDF,
            DOCX,
            XLSX
        }

        /// <summary>
        /// Every page goes onto the single Sheet1, with rows appended in page order, so page 2's
        /// first line follows page 1's last line directly.
        /// </summary>
        public  void convertPdfToExcel(string pdfPath,string excelPath="")
        {

            folderPathVerify(ref excelPath, pdfPath, FileTypes.XLSX);

            SpreadsheetDocument excelDocument = SpreadsheetDocument.Create(excelPath, SpreadsheetDocumentType.Workbook);
            WorkbookPart workbookPart = excelDocument.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();

            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet(new SheetData());
            // The Sheet below links the workbook to worksheetPart through the relationship id from
            // GetIdOfPart; without that entry the workbook would list no sheets.
            Sheets sheets = excelDocument.WorkbookPart.Workbook.AppendChild<Sheets>(new Sheets());

            // we add sheets 
            Sheet sheet = new Sheet()
            {
                Id = excelDocument.WorkbookPart.GetIdOfPart(worksheetPart),
                SheetId = 1,
                Name = "Sheet1"
            };

            sheets.Append(sheet);


            // iTextSharp numbers pages from 1, which is why the loop runs from 1 to NumberOfPages
            // inclusive.
            PdfReader reader = new PdfReader(pdfPath);

            for (int i = 1; i <= reader.NumberOfPages; i++)
            {
                string pdfText = PdfTextExtractor.GetTextFromPage(reader, i);
                string[] rows = pdfText.Split('\n');   // each Row is seperate by new line in pdf

                for (int r = 0; r < rows.Length; r++)
                {
                    // StringSplitOptions.None keeps empty entries, so "Item  5.00" with two spaces
                    // becomes three cells: "Item", an empty cell and "5.00".
                    string[] cols = rows[r].Split(new string[] { " " },StringSplitOptions.None);
                    int length = cols.Length;
                    Row row = new Row();
                    for (int c = 0; c < length; c++)
                    {
                        Cell cell = new Cell();
                        // Every cell is typed as a string, so numbers found in the PDF are stored
                        // in Excel as text.
                        cell.DataType = CellValues.String;
                        if (c < cols.Length)
                        {
                            cell.CellValue = new CellValue(cols[c].Trim());
                        }
                        else
                        {
                            cell.CellValue = new CellValue("");  // this will add Blank cell
                        }
                        // add cell to each row
                        row.Append(cell);
                    }
                    // add row to each page in pdf
                    worksheetPart.Worksheet.GetFirstChild<SheetData>().Append(row);
                }
            }
            // Save the Excel document
            excelDocument.Save();
            // The document is saved and disposed before the shell is asked to open the file.
            excelDocument.Dispose();
            reader.Close();
            // UseShellExecute makes the operating system open the .xlsx with its associated
            // application.
            Process.Start(new ProcessStartInfo(excelPath) { UseShellExecute = true });
        }

        /// <summary>
        /// Acts only when the path is null or empty, and leaves a path the caller supplied
        /// untouched. For example, pdfPath "C:\in\report.pdf" with DOCX gives "&lt;assembly
        /// folder&gt;\ReadFiles\report.docx".
        /// </summary>
        private void folderPathVerify(ref string excelPath, string pdfPath, FileTypes fileType)
        {
            if(string.IsNullOrEmpty(excelPath))
            {
                var exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                exePath += "\\ReadFiles";
                if (!Directory.Exists(exePath))
                {
                    Directory.CreateDirectory(exePath);
                }
                // default as same pdf file name
                var fileName = Path.GetFileNameWithoutExtension(pdfPath);
                var type = "xlsx";
                if(fileType ==FileTypes.DOCX) 
                {
                    type = "docx";
                }

                excelPath = Path.Combine(exePath, fileName + "."+ type); 
            }
        }

        /// <summary>
        /// Each text line of each page becomes its own paragraph, so blank lines in the extracted
        /// text become empty paragraphs.
        /// </summary>
        public void ExtractPdfTextToWordDoc(string pdfFilePath, string docxFilePath="")
        {
            folderPathVerify(ref docxFilePath, pdfFilePath, FileTypes.DOCX);
            PdfReader pdfReader = new PdfReader(pdfFilePath);

            using (WordDocument wordDoc = WordDocument.Create(docxFilePath))
            {
                for (int i = 1; i <= pdfReader.NumberOfPages; i++)
                {
                    string pdfText = PdfTextExtractor.GetTextFromPage(pdfReader, i);
                    string[] paragraphs = pdfText.Split('\n');

                    for (int par = 0; par < paragraphs.Length; par++)
                    {
                        string[] lines = paragraphs[par].Split(new string[] { "\n" },StringSplitOptions.None);
                        for (int l = 0; l < lines.Length; l++)
                        {
                            var p= wordDoc.AddParagraph(lines[l].Trim());
                            p.ParagraphAlignment = DocumentFormat.OpenXml.Wordprocessing.JustificationValues.Left;

                        }
                    }
                }
                 
                wordDoc.Save(true);
                pdfReader.Close();
               

            }
           
        }


    }
}
