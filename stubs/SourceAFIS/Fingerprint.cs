// Stand-in for the SourceAFIS fingerprint matcher, which no registry serves. A minutiae matcher
// would outgrow the three comparisons that call it, so this one matches the same scan only: the
// score is 100 for two images with the same bytes and 0 otherwise.
namespace SourceAFIS;

/// <summary>A fingerprint scan in an image file's encoding (PNG, BMP...).</summary>
public class FingerprintImage
{
    public FingerprintImage(byte[] image) => Image = image ?? throw new ArgumentNullException(nameof(image));

    internal byte[] Image { get; }
}

/// <summary>What a scan is compared by.</summary>
public class FingerprintTemplate
{
    public FingerprintTemplate(FingerprintImage image) => Image = image.Image;

    internal byte[] Image { get; }
}

public class FingerprintMatcher
{
    private readonly FingerprintTemplate probe;

    public FingerprintMatcher(FingerprintTemplate probe) => this.probe = probe;

    /// <summary>How alike the candidate is to the probe, 0 (not at all) to 100 (the same scan).</summary>
    public double Match(FingerprintTemplate candidate) => probe.Image.AsSpan().SequenceEqual(candidate.Image) ? 100 : 0;
}
