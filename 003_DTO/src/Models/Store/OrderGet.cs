using Data.VO.Store;
using System.Text.Json.Serialization;

namespace DTO.Models.Store
{
    public class OrderGet : GetBase
    {


        /// <summary>
        /// استهلاك - فاتورة - إرجاع علي استهلاك - ارجاع علي فاتورة - طلب
        /// </summary>
        [JsonIgnore]
        public OrderVO.OrderTypes OrderType { get; set; }


        public string PropertyCode { get; set; }



    }

}
