/*
 * Acts as the DPFP capture event handler and passes device events to an IFingerprintManager.
 * GetFingerprintManager must run first: it creates the Capture, registers this object for its
 * events and builds a FingerprintManager around it. If the device layer cannot be created, it
 * falls back to a NullFingerprintManager. Completed samples become bitmaps for the manager, reader
 * connect and disconnect become status changes, and StartCapture and StopCapturing drive the
 * capturer.
 */
using System.Drawing;
using Data.Manager;
using Business.Commons;
using DPFP.Capture;

namespace Business;

public class FingerprintBE : DPFP.Capture.EventHandler {
    private IFingerprintManager fingerprintManager = null!;
    private Capture? _capturer;
    private TaskCompletionSource? _tcs = new TaskCompletionSource();

    public IFingerprintManager GetFingerprintManager() {
        try {
            _capturer = new Capture();
            _capturer.EventHandler = this; //passing current class as the event handler
            fingerprintManager = new FingerprintManager(this);
            return fingerprintManager;
        } catch (Exception ex) {
            // When constructing Capture throws, no capturer exists, so StartCapture and
            // StopCapturing do nothing while callers still get a usable manager.
            fingerprintManager = new NullFingerprintManager();
            return fingerprintManager;
        }
    }

    public void OnComplete(object Capture, string ReaderSerialNumber, DPFP.Sample Sample) {
        SampleConversion conv = new SampleConversion();  // Create a sample convertor.
        Bitmap bitmap = null!;
        // The converter renders the sample and assigns the bitmap through the ref argument.
        conv.ConvertToPicture(Sample, ref bitmap);
        fingerprintManager.OnFingerprintCaptured(bitmap);
    }

    public void OnFingerGone(object Capture, string ReaderSerialNumber) { }

    public void OnFingerTouch(object Capture, string ReaderSerialNumber) { }

    public void OnReaderConnect(object Capture, string ReaderSerialNumber) {
        fingerprintManager.OnStatusChanged(IFingerprintManager.DeviceStatus.Connected);
    }

    public void OnReaderDisconnect(object Capture, string ReaderSerialNumber) {
        fingerprintManager.OnStatusChanged(IFingerprintManager.DeviceStatus.Disconnected);
    }

    public void OnSampleQuality(object Capture, string ReaderSerialNumber, CaptureFeedback CaptureFeedback) { }

    internal void StartCapture() {
        // Device errors are swallowed, so a failed start leaves capture off and the caller gets no
        // signal.
        try {
            if (_capturer != null) {
                _capturer.StartCapture();
            }
        } catch (Exception ex) {
        }
    }

    internal void StopCapturing() {
        try {
            if (_capturer != null) {
                _capturer.StopCapture();
            }
        } catch (Exception ex) {
        }
    }
}
