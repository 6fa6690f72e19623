/*
 * Connects a capture device object to the rest of the program and compares fingerprints with the
 * SourceAFIS library. Start and stop requests pass straight to the wrapped FingerprintBE. Captured
 * frames and device status changes come back through OnFingerprintCaptured and OnStatusChanged,
 * which copy or store the data and raise the matching events. Each comparison turns both inputs
 * into templates and checks the match score against one fixed threshold.
 */
using Data.Manager;
using SourceAFIS;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Sockets;

namespace Business.Commons
{
    public class FingerprintManager : IFingerprintManager
    {
        #region Event Delegates
        public event EventHandler<ImageEventArgs> FingerprintCaptured;
        #endregion
        private FingerprintBE fingerprintBE;

        

        /// <summary>
        /// Minimum SourceAFIS similarity score for two prints to count as a match; a score of
        /// exactly 40 passes because the comparisons use &gt;=.
        /// </summary>
        private readonly double _threshold = 40;

        internal FingerprintManager(FingerprintBE fingerprintBE)
        {
            this.fingerprintBE = fingerprintBE;
        }

        public IFingerprintManager.DeviceStatus Status { get; set; }
        public event EventHandler StatusChanged;
        public void StartCapturing()
        {
            fingerprintBE.StartCapture();
        }

        public void StopCapturing()
        { 
            fingerprintBE.StopCapturing();
        }

        public void OnFingerprintCaptured(Image img)
        {
            // Copies the frame into a new Bitmap so handlers get their own image object rather
            // than the one passed in.
            Bitmap bt = new Bitmap(img);
            FingerprintCaptured?.Invoke(this, new ImageEventArgs(bt));
        }

        public bool CompareFingerprints(Image capturedFingerprint, byte[] fingerPrint)
        {
            // The stored print is expected as encoded image bytes for FingerprintImage to decode;
            // the captured Image is first encoded as PNG so both sides take the same path.
            FingerprintTemplate dbTemplate = new FingerprintTemplate(new FingerprintImage(fingerPrint));
            FingerprintTemplate probeTemplate = new FingerprintTemplate(new FingerprintImage(ConvertImageToByteArray(capturedFingerprint)));
            // The matcher is built around the stored template and scores the probe against it; a
            // new matcher is created on every call.
            return new FingerprintMatcher(dbTemplate).Match(probeTemplate) >= _threshold;
        }

        public bool CompareFingerprints(Image capturedFingerprint, Image fingerPrint)
        {
            // Here the first argument becomes the matcher's template and the second the probe.
            FingerprintTemplate dbTemplate = new FingerprintTemplate(new FingerprintImage(ConvertImageToByteArray(capturedFingerprint)));
            FingerprintTemplate probeTemplate = new FingerprintTemplate(new FingerprintImage(ConvertImageToByteArray(fingerPrint)));
            return new FingerprintMatcher(dbTemplate).Match(probeTemplate) >= _threshold;
        }

        public bool CompareFingerprints(byte[] capturedFingerprint, byte[] fingerPrint)
        {
            FingerprintTemplate dbTemplate = new FingerprintTemplate(new FingerprintImage(fingerPrint));
            FingerprintTemplate probeTemplate = new FingerprintTemplate(new FingerprintImage(capturedFingerprint));
            return new FingerprintMatcher(dbTemplate).Match(probeTemplate) >= _threshold;
        }
        public byte[] ConvertImageToByteArray(Image image)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // PNG is a lossless encoding, so the bytes keep the captured pixels unchanged.
                image.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        public void OnStatusChanged(IFingerprintManager.DeviceStatus deviceStatus)
        {
            // Status is set before the event fires so handlers reading Status see the new value.
            Status = deviceStatus;
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
