using Data.VO.Accounts;

namespace Business.Commons
{
    public partial class ServerSelectBE
    {
    }
}
