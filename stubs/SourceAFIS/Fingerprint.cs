// Stand-in for the SourceAFIS fingerprint matcher: no minutiae are extracted; two prints match only
// when their encoded images are byte for byte the same.
namespace SourceAFIS
{
    public class FingerprintImage
    {
        internal byte[] Image { get; }

        public FingerprintImage(byte[] image)
        {
            Image = image ?? throw new ArgumentNullException(nameof(image));
        }
    }

    public class FingerprintTemplate
    {
        internal byte[] Image { get; }

        public FingerprintTemplate(FingerprintImage image)
        {
            Image = image.Image;
        }
    }

    public class FingerprintMatcher
    {
        /// <summary>The score of a match; SourceAFIS callers treat 40 and above as the same finger.</summary>
        public const double SameImageScore = 100;
        private readonly FingerprintTemplate probe;

        public FingerprintMatcher(FingerprintTemplate probe)
        {
            this.probe = probe;
        }

        public double Match(FingerprintTemplate candidate)
            => probe.Image.AsSpan().SequenceEqual(candidate.Image) ? SameImageScore : 0;
    }
}
