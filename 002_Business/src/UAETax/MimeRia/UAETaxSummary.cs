/*
 * Holds an invoice's total tax and a breakdown list, where each breakdown line pairs a taxable
 * amount and its tax with a percent and a category.
 */
using System.Collections.Generic;
using Business.UAETax.Interfaces;

namespace Business.UAETax.MimeRia
{
    public class UAETaxSummary : IUAETaxSummary
    {
        public decimal TaxAmount { get; set; }
        public List<IUAETaxLine> Breakdown { get; set; } = new();
    }

    public class UAETaxLine : IUAETaxLine
    {
        public decimal TaxableAmount { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal TaxPercent { get; set; }
        public string TaxCategory { get; set; }
    }
}
