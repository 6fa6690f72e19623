/*
 * Describes one store node, its node type with text, and its parent store, so stores nest.
 */
using Data.VO.Store;

namespace DTO.Models.Store
{
    public class StoreDTO : DTOBaseWithName
    {
        public string Code { get; set; }
        public StoreVO.NodeTypes Type { get; set; }
        public string TypeDescription { get; set; }
        public StoreDTO Parent { get; set; }
    }
}
