// Stand-in for the Symbol (Motorola) device SDK: Symbol.Barcode, Symbol.Keyboard, Symbol.Imaging2,
// Symbol.Fusion and Symbol.Fusion.WLAN. Only the members that BarCodeScanner calls; no device is
// behind them: the reader never gets data, the imager has no device, the WLAN has no adapter.
// Compiled into the BarCodeScanner assembly (BarCodeScanner.csproj).
using System;
using System.IO;
using System.Windows.Forms;

namespace Symbol.Barcode
{
    enum ReaderDataTypes { Text }
    enum ReaderDataLengths { MaximumLabel }
    enum Results { SUCCESS, E_NO_DATA }
    enum DecoderTypes
    {
        CODE39, CODABAR, CODE128, D2OF5, IATA, I2OF5, CODE93, UPCA, UPCE0, EAN8, EAN13, CODE128FNC1, UPCE1,
        TRIOPTIC, BOOKLAND, COUPON, MSI, CODE32, CODE11, PDF417, QRCODE, DATAMATRIX, AZTEC, MAXICODE, MATRIX2OF5
    }

    /// <summary>
    /// This stub never raises ReadNotify, so no scan ever arrives; in the Symbol SDK the event
    /// fires when a pending read completes.
    /// </summary>
    class Reader : IDisposable
    {
        public event EventHandler ReadNotify;
        public readonly Actions Actions = new Actions();
        public readonly Decoders Decoders = new Decoders();
        public readonly Parameters Parameters = new Parameters();

        public ReaderData GetNextReaderData()
        {
            return new ReaderData(ReaderDataTypes.Text, ReaderDataLengths.MaximumLabel);
        }

        public void Dispose() { }
    }

    class Actions
    {
        public void Enable() { }
        public void Disable() { }
        public void Flush() { }
        public void Read(ReaderData data) { }
    }

    class Decoder
    {
        /// <summary>
        /// Always false here, whereas the Symbol SDK reports whether the scanner supports this
        /// decoder; the setters below discard their values.
        /// </summary>
        public bool IsSupported { get { return false; } }
        public bool Enabled { set { } }
        public int MaximumLength { set { } }
        public int MinimumLength { set { } }
    }

    class Decoders
    {
        public readonly Decoder CODE39 = new Decoder(), D2OF5 = new Decoder(), I2OF5 = new Decoder(),
            CODE93 = new Decoder(), DATAMATRIX = new Decoder();
    }

    class Parameters
    {
        public readonly Feedback Feedback = new Feedback();
    }

    class Feedback
    {
        public readonly Success Success = new Success();
    }

    class Success
    {
        public int BeepTime { set { } }
    }

    class ReaderData : IDisposable
    {
        public ReaderData(ReaderDataTypes type, ReaderDataLengths length) { }
        public Results Result { get { return Results.E_NO_DATA; } }
        public DecoderTypes Type { get { return DecoderTypes.CODE39; } }
        public string Text { get { return ""; } }
        public void Dispose() { }
    }
}

namespace Symbol.Keyboard
{
    class KeyboardEventArgs : EventArgs
    {
        public int KeyState;
    }

    class KeyPad : IDisposable
    {
        public delegate void KeyboardEventHandler(object sender, KeyboardEventArgs e);
        public event KeyboardEventHandler KeyStateNotify;
        public event KeyboardEventHandler AlphaNotify;
        public bool AlphaMode { get { return false; } }
        public void Dispose() { }
    }
}

namespace Symbol.Imaging2
{
    enum FileFormats { Jpeg }

    class Device { }

    static class Devices
    {
        public static Device[] AvailableDevices { get { return new Device[0]; } }
    }

    class FileFormatSetting { public FileFormats Value; }
    class ImageCapability { public readonly FileFormatSetting FileFormat = new FileFormatSetting(); }
    class Config { public readonly ImageCapability ImageCapability = new ImageCapability(); }
    class CapturedImage { public MemoryStream MemoryStream; }

    class Imaging2 : IDisposable
    {
        public readonly Config Config = new Config();
        public void Enable() { throw new NotSupportedException("No imager."); }
        public void Disable() { }
        public CapturedImage CaptureImageNow() { throw new NotSupportedException("No imager."); }
        public void StartAcquisition(PictureBox view) { throw new NotSupportedException("No imager."); }
        public void StopAcquisition() { }
        public void Dispose() { }
    }
}

namespace Symbol.Fusion
{
    enum FusionAccessType { COMMAND_MODE, STATISTICS_MODE }
}

namespace Symbol.Fusion.WLAN
{
    class Adapter
    {
        public enum PowerStates { On, Off }
        public enum ConnectionStatuses { CONNECTION_STATUS_NON }
        /// <summary>
        /// The setter ignores its value and the getter always gives Off, whereas the Symbol SDK
        /// switches the radio and reports its real power state.
        /// </summary>
        public PowerStates PowerState { get { return PowerStates.Off; } set { } }
        public ConnectionStatuses ConnectionStatus { get { return ConnectionStatuses.CONNECTION_STATUS_NON; } }
        public int SignalStrength { get { return -100; } }
    }

    class Profile
    {
        public bool Enabled { get { return false; } set { } }
    }

    class Profiles
    {
        public int Length { get { return 0; } }
        public Profile this[int index] { get { throw new IndexOutOfRangeException(); } }
    }

    class Adapters
    {
        public Adapter this[int index] { get { throw new IndexOutOfRangeException("No WLAN adapter."); } }
    }

    class WLAN : IDisposable
    {
        public WLAN() { }
        public WLAN(Symbol.Fusion.FusionAccessType access) { }
        public readonly Adapters Adapters = new Adapters();
        public readonly Profiles Profiles = new Profiles();
        public void Dispose() { }
    }
}
