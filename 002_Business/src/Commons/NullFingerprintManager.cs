/*
 * Stands in for a fingerprint device when none is used: capture calls do nothing,
 * FingerprintCaptured is never raised, every comparison returns false, and image conversion yields
 * an empty array.
 */
using Data.Manager;
using System;
using System.Drawing;

namespace Business.Commons
{
    public class NullFingerprintManager : IFingerprintManager
    {
        public event EventHandler<ImageEventArgs> FingerprintCaptured;

        public IFingerprintManager.DeviceStatus Status { get; set; }

        public event EventHandler StatusChanged;

        public void OnFingerprintCaptured(Image img)
        {
        }

        public void OnStatusChanged(IFingerprintManager.DeviceStatus deviceStatus)
        {
            // Status updates still take effect and notify listeners, so code watching device
            // status behaves the same as with a real device.
            Status = deviceStatus;
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        public void StartCapturing()
        {

        }
        public void StopCapturing()
        {

        }

        public bool CompareFingerprints(byte[] capturedFingerprint, byte[] fingerPrint)
        {
            return false;
        }

        public bool CompareFingerprints(Image capturedFingerprint, byte[] fingerPrint)
        {
            return false;
        }

        public bool CompareFingerprints(Image capturedFingerprint, Image fingerPrint)
        {
            return false;
        }

        public byte[] ConvertImageToByteArray(Image image)
        {
            return new byte[0];
        }
    }
}
