/*
 * Holds an optional signature image together with a flag. Storing or reading a non-null image
 * forces HasSignature to true. Setting the image to null does not clear the flag, and the flag can
 * also be set on its own.
 */
using Newtonsoft.Json;
using System.Drawing;

namespace Data.VO.Commons
{
    public class SignatureBase
    {
        public virtual bool HasSignature
        {
            get => _hasSignature;
            set => _hasSignature = value;
        }
        private bool _hasSignature;

        public virtual Image Signature
        {
            get
            {
                if (_signature != null)
                {
                    _hasSignature = true;
                }
                return _signature;
            }
            set
            {
                _signature = value;
                if (value != null)
                {
                    _hasSignature = true;
                }
            }
        }
        [JsonIgnore]
        private Image _signature;
    }
}
