/*
 * Tests for the BarCodeScanner library under xUnit. One test starts the current device on a
 * desktop machine and checks the objects it exposes. Two tests use TestReader, a BarCodeReader
 * subclass with stubbed device hooks, to show when BarCodeReader's TriggerOn actually reaches the
 * device. The last test checks how a raw scanner message is split into a code and a type.
 */
using System;
using BarCodeScanner;
using Xunit;

namespace Tests
{
    /// <summary>
    /// BarCodeScanner: the device layer on this machine, the scanner rules of BarCodeReader and the scanner
    /// message.
    /// </summary>
    public class BarCodeScannerTests
    {
        /// <summary>
        /// A reader whose device enables as told and counts trigger presses.
        /// </summary>
        class TestReader : BarCodeReader
        {
            /// <summary>
            /// Sets what EnableDeviceScanner reports, so a test can make enabling the scanner fail.
            /// </summary>
            public bool DeviceEnables = true;
            /// <summary>
            /// Counts only the presses that get through to the device hook; the tests compare it
            /// with how often TriggerOn was called.
            /// </summary>
            public int Triggers;
            protected override bool Initialize() { return true; }
            protected override void Terminate() { }
            protected override void BarcodeInitialize() { }
            protected override bool EnableDeviceScanner() { return DeviceEnables; }
            protected override bool DisableDeviceScanner() { return false; }
            protected override void _TriggerOn() { Triggers++; }
            public void Scan(string code, bool allowNext)
            {
                // Each call adds one more handler and never removes any. With several scans, every
                // handler runs in the order it was added, so the last one added decides
                // AllowNextScan.
                OnScan += (s, e) => e.AllowNextScan = allowNext;
                OnBarcodeScan(new BarCodeReaderEventArgs(code, BarCodeTypes.Code39));
            }
        }

        [Fact]
        public void InitCurrentDeviceGivesTheDesktopObjects()
        {
            MobileDevice.InitCurrentDevice();

            Assert.False(MobileDevice.IsWinCE);
            Assert.False(MobileDevice.HasScanner);
            Assert.False(MobileDevice.WLAN.IsEnableWLANManager);
            Assert.False(MobileDevice.Battery.IsEnableBatteryManager);
            Assert.Equal("", MobileDevice.KeyBoard.CurrentKeyState);
            MobileDevice.Notification.BeepVibrate(MobileDevice.SoundType.Error);
            // Setting the SIP flag has no effect on the desktop: the next line still reads false.
            MobileDevice.SIP.Enabled = true;
            Assert.False(MobileDevice.SIP.Enabled);

            // The desktop reader has no imager: a request gives nothing and needs a handler.
            BarCodeReader scanner = MobileDevice.Scanner;
            scanner.TriggerOn();
            Assert.Null(scanner.ImageRequest());
            Assert.Throws<NotImplementedException>(() => scanner.GetImageAsyncRequest());
            scanner.OnImageCaptured += (s, picture) => { };
            scanner.GetImageAsyncRequest();
        }

        [Fact]
        public void ScanRefusingTheNextOneDisablesTheScannerUntilStarted()
        {
            TestReader reader = new TestReader();
            reader.TriggerOn();
            Assert.Equal(1, reader.Triggers);

            // A scan that refuses the next one turns the scanner off, so this TriggerOn never
            // reaches the hook and the count stays at 1.
            reader.Scan("123", false);
            reader.TriggerOn();
            Assert.Equal(1, reader.Triggers);

            reader.ScannerStartStop(true);
            reader.TriggerOn();
            Assert.Equal(2, reader.Triggers);
        }

        [Fact]
        public void FailedEnableLeavesTheScannerOffAndIsRetried()
        {
            TestReader reader = new TestReader();
            // The reader is stopped first, so the next call has to enable the device again.
            reader.ScannerStartStop(false);
            reader.DeviceEnables = false;
            reader.ScannerStartStop(true);
            reader.TriggerOn();
            Assert.Equal(0, reader.Triggers);

            // The enable is tried again on the next start; once the device agrees, the trigger
            // gets through.
            reader.DeviceEnables = true;
            reader.ScannerStartStop(true);
            reader.TriggerOn();
            Assert.Equal(1, reader.Triggers);
        }

        [Fact]
        public void DecodeScannerMessageReadsCodeAndType()
        {
            BarCodeReaderEventArgs e = BarCodeReaderEventArgs.DecodeScannerMessage(" 8590001 \u000Bean13");
            Assert.Equal("8590001", e.BarCode);
            Assert.Equal(BarCodeTypes.BCT_EAN_13, e.CodeType);
            Assert.True(e.AllowNextScan);

            // A message without the separator throws IndexOutOfRangeException, and a type name
            // that is not known throws ArgumentException.
            Assert.Throws<IndexOutOfRangeException>(() => BarCodeReaderEventArgs.DecodeScannerMessage("8590001"));
            Assert.Throws<ArgumentException>(() => BarCodeReaderEventArgs.DecodeScannerMessage("1\u000BNoSuchType"));
        }
    }
}
