// Stand-in for iTextSharp's PDF reader and text extractor: the reading is done by PdfPig.
using UglyToad.PdfPig;

namespace iTextSharp.text.pdf
{
    public class PdfReader : IDisposable
    {
        internal PdfDocument Document { get; }

        public PdfReader(string filename)
        {
            Document = PdfDocument.Open(filename);
        }

        public int NumberOfPages => Document.NumberOfPages;

        public void Close() => Document.Dispose();

        public void Dispose() => Close();
    }
}

namespace iTextSharp.text.pdf.parser
{
    public static class PdfTextExtractor
    {
        /// <summary>The text of the page (numbered from 1), one line per line of words.</summary>
        public static string GetTextFromPage(PdfReader reader, int pageNumber)
        {
            var words = reader.Document.GetPage(pageNumber).GetWords();
            // Words on one baseline make a line; lines run from the top of the page down.
            var lines = words.GroupBy(w => Math.Round(w.BoundingBox.Bottom, 1))
                .OrderByDescending(g => g.Key)
                .Select(g => string.Join(" ", g.OrderBy(w => w.BoundingBox.Left).Select(w => w.Text)));
            return string.Join("\n", lines);
        }
    }
}
