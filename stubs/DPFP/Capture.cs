// Stand-in for the DigitalPersona fingerprint reader SDK (DPFP), a device driver that no registry
// serves. No reader is ever attached: capture starts and stops without reporting a reader or a
// sample, so the program's fingerprint pages run and show the reader as disconnected.
using System.Drawing;

namespace DPFP
{
    /// <summary>A fingerprint scan taken by the reader.</summary>
    public class Sample
    {
    }
}

namespace DPFP.Capture
{
    /// <summary>The reader's verdict on the quality of a scan.</summary>
    public enum CaptureFeedback
    {
        Good,
    }

    /// <summary>Receives the reader's notices while a capture runs.</summary>
    public interface EventHandler
    {
        void OnComplete(object Capture, string ReaderSerialNumber, Sample Sample);
        void OnFingerGone(object Capture, string ReaderSerialNumber);
        void OnFingerTouch(object Capture, string ReaderSerialNumber);
        void OnReaderConnect(object Capture, string ReaderSerialNumber);
        void OnReaderDisconnect(object Capture, string ReaderSerialNumber);
        void OnSampleQuality(object Capture, string ReaderSerialNumber, CaptureFeedback CaptureFeedback);
    }

    /// <summary>A capture from the readers attached to this machine: none here.</summary>
    public class Capture
    {
        public EventHandler EventHandler { get; set; }

        public bool IsCapturing { get; private set; }

        public void StartCapture() => IsCapturing = true;

        public void StopCapture() => IsCapturing = false;
    }

    public class SampleConversion
    {
        /// <summary>Only a reader's own samples convert, and no reader is attached.</summary>
        public void ConvertToPicture(Sample sample, ref Bitmap bitmap) =>
            throw new NotSupportedException("No fingerprint reader is attached to this machine.");
    }
}
