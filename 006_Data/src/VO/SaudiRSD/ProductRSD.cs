/*
 * Holds a prescription record with its identifier fields and a list of PRODUCTLIST entries, each
 * carrying four string fields.
 */
using System.Collections.Generic;

namespace Data.VO.SaudiRSD
{
    public class ProductRSD
    {

        public string TOGLN { get; set; }
        public object DOCTORID { get; set; }
        public object PATIENTNATIONALID { get; set; }
        public string PRESCRIPTIONID { get; set; }
        public string PRESCRIPTIONDATE { get; set; }
        /// <summary>
        /// Starts as an empty list, so items can be added without creating the list first.
        /// </summary>
        public List<PRODUCTLIST> PRODUCTLIST { get; set; } = new List<PRODUCTLIST>();
    }
    public class PRODUCTLIST
    {
        public string GTIN { get; set; }
        public string SN { get; set; }
        public string BN { get; set; }
        public string XD { get; set; }
        /// <summary>
        /// Starts as true on each new item.
        /// </summary>
        public bool XDSPECIFIED { get; set; } = true;
    }
}
