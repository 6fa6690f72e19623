/*
 * An empty class deriving from FDMBase; it adds no members of its own.
 */
using Business.Commons;
using Data.Search;
using Data.VO.Commons;

namespace FDM.Commons
{
    public class DashBoardFDM:FDMBase
    {
     }
}
