using Data.VO.Store;
using System.Text.Json.Serialization;

namespace DTO.Models.Store
{
    public class OrderListByType : SearchPagedBaseWithDate
    {

        /// <summary>
        /// استهلاك - فاتورة - إرجاع علي استهلاك - ارجاع علي فاتورة
        /// </summary>
        [JsonIgnore]
        public OrderVO.OrderTypes OrderType { get; set; }
        public string StoreCode { get; set; }



    }

}
