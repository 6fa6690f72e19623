/*
 * Gives out the IFingerprintManager supplied by a FingerprintBE created once with this object.
 */
using Business;
using Business.Commons;
using Data.Manager;

namespace FDM.Commons
{
    public class FingerprintFDM
    {
        FingerprintBE _be = new FingerprintBE();
        public IFingerprintManager GetFingerprintManager()
        {
            return _be.GetFingerprintManager();
        }
    }
}
