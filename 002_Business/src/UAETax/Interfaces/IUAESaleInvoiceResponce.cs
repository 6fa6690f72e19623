/*
 * Reply to a submitted sale invoice: its Guid, a success flag and a message.
 */
namespace Business.UAETax.Interfaces;
public interface IUAESaleInvoiceResponce
{
    Guid  Id { get; set; }
    bool Success { get; set; }
    string Message { get; set; }
}
