using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Principal;

namespace Data.Manager
{
    /// <summary>
    /// Contract for a fingerprint reader. It tracks device status with a change event, starts and
    /// stops capture with an event for each captured image, and matches prints given as images,
    /// byte arrays or a mix of the two.
    /// </summary>
    public interface IFingerprintManager
    {
        /// <summary>
        /// Gets or sets the current status of the fingerprint device.
        /// </summary>
        DeviceStatus Status { get; set; }

        /// <summary>
        /// Occurs when the status of the fingerprint device changes.
        /// </summary>
        event EventHandler StatusChanged;

        /// <summary>
        /// Triggers the <see cref="StatusChanged"/> event with the specified device status.
        /// </summary>
        /// <param name="deviceStatus">The new status of the fingerprint device.</param>
        void OnStatusChanged(DeviceStatus deviceStatus);

        /// <summary>
        /// Starts capturing fingerprints.
        /// </summary>
        void StartCapturing();

        /// <summary>
        /// Stops capturing fingerprints.
        /// </summary>
        void StopCapturing();

        /// <summary>
        /// Occurs when a fingerprint is successfully captured.
        /// </summary>
        event EventHandler<ImageEventArgs> FingerprintCaptured;

        /// <summary>
        /// Triggers the FingerprintCaptured event.
        /// </summary>
        /// <param name="img">The fingerprint image that was captured.</param>
        void OnFingerprintCaptured(Image img);

        /// <summary>
        /// Compares a captured fingerprint with a stored fingerprint represented by a byte array.
        /// </summary>
        /// <param name="capturedFingerprint">The captured fingerprint as a byte array.</param>
        /// <param name="fingerPrint">The stored fingerprint as a byte array to compare against.</param>
        /// <returns>True if the fingerprints match; otherwise, false.</returns>
        bool CompareFingerprints(byte[] capturedFingerprint, byte[] fingerPrint);

        /// <summary>
        /// Compares a captured fingerprint image with a stored fingerprint byte array.
        /// </summary>
        /// <param name="capturedFingerprint">The captured fingerprint as an Image.</param>
        /// <param name="fingerPrint">The stored fingerprint as a byte array.</param>
        /// <returns>True if the fingerprints match; otherwise, false.</returns>
        bool CompareFingerprints(Image capturedFingerprint, byte[] fingerPrint);

        /// <summary>
        /// Compares two fingerprint images.
        /// </summary>
        /// <param name="capturedFingerprint">The captured fingerprint image.</param>
        /// <param name="fingerPrint">The stored fingerprint image to compare against.</param>
        /// <returns>True if the fingerprints match; otherwise, false.</returns>
        bool CompareFingerprints(Image capturedFingerprint, Image fingerPrint);

        /// <summary>
        /// Converts an Image object to a byte array.
        /// </summary>
        /// <param name="image">The Image to convert.</param>
        /// <returns>A byte array representing the image.</returns>

        byte[] ConvertImageToByteArray(Image image);

        /// <summary>
        /// Nested inside the interface, so outside code writes IFingerprintManager.DeviceStatus.
        /// Disconnected is value 0, so an unset status reads as Disconnected.
        /// </summary>
        enum DeviceStatus
        {
            Disconnected,
            Connected,

        }
    }
}

namespace Data.Manager
{
    /// <summary>The fingerprint image a reader captured.</summary>
    public class ImageEventArgs : EventArgs
    {
        public ImageEventArgs(Image image) => Image = image;

        public Image Image { get; }
    }
}
