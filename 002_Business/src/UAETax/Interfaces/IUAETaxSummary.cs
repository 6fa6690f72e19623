/*
 * Total tax amount with its per-category breakdown lines.
 */
namespace Business.UAETax.Interfaces;

public interface IUAETaxSummary
{
    decimal TaxAmount { get; set; }
    List<IUAETaxLine> Breakdown { get; set; }
}
