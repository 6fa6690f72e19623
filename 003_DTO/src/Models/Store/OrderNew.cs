using Data.VO.Store;
using System.Text.Json.Serialization;

namespace DTO.Models.Store
{
    /// <summary>
    /// OrderType is JSON-ignored, so the caller sets it in code; only PropertyCode arrives from the
    /// client.
    /// </summary>
    public class OrderNew
    {
        /// <summary>
        /// استهلاك - فاتورة - إرجاع علي استهلاك - ارجاع علي فاتورة
        /// </summary>
        [JsonIgnore]
        public OrderVO.OrderTypes OrderType { get; set; }

        public string PropertyCode { get; set; }


    }
}
