// Stand-in for OfficeIMO.Word: a Word document of plain paragraphs, written with DocumentFormat.OpenXml.
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace OfficeIMO.Word
{
    public class WordParagraph
    {
        private readonly Paragraph paragraph;

        internal WordParagraph(Paragraph paragraph)
        {
            this.paragraph = paragraph;
        }

        public JustificationValues? ParagraphAlignment
        {
            get => paragraph.ParagraphProperties?.Justification?.Val?.Value;
            set => (paragraph.ParagraphProperties ??= new ParagraphProperties()).Justification = value == null ? null : new Justification { Val = value.Value };
        }
    }

    public class WordDocument : IDisposable
    {
        private readonly WordprocessingDocument document;
        private readonly Body body;

        /// <summary>
        /// Only a main part holding an empty body is created; OfficeIMO also adds parts such as
        /// styles and settings.
        /// </summary>
        private WordDocument(WordprocessingDocument document)
        {
            this.document = document;
            var main = document.AddMainDocumentPart();
            main.Document = new Document(body = new Body());
        }

        public static WordDocument Create(string filePath)
        {
            return new WordDocument(WordprocessingDocument.Create(filePath, DocumentFormat.OpenXml.WordprocessingDocumentType.Document));
        }

        public WordParagraph AddParagraph(string text)
        {
            var paragraph = body.AppendChild(new Paragraph(new Run(new Text(text) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve })));
            return new WordParagraph(paragraph);
        }

        /// <summary>Writes the document; openWord (show it in Word) has no meaning here.</summary>
        public void Save(bool openWord = false)
        {
            document.MainDocumentPart.Document.Save();
            document.Save();
        }

        public void Dispose() => document.Dispose();
    }
}
