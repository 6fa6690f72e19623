namespace Data.Services.AI;

/// <summary>
/// One OCR run: the scanned file, the document its result goes into (an invoice or an order) and
/// the progress message the run updates for the screen.
/// </summary>
public class OCRService
{
    public byte[] File { get; set; }
    public object Model { get; set; }
    public string Message { get; set; }
}
