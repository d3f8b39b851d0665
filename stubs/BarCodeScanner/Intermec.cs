// Stand-in for the Intermec device SDK (Intermec.DataCollection). Only the members that
// IntermecBarCodeReader calls; no device is behind them, so no code is ever read.
// Compiled into the BarCodeScanner assembly (BarCodeScanner.csproj).
using System;

namespace Intermec.DataCollection
{
    static class SymbologyOptions
    {
        public enum SymbologyType { CODABAR, CODE128, CODE39, CODE93, UPCA, UPCE, PDF417, PLESSEY, TRIOPTICCODE39 }
    }

    class BarcodeReadEventArgs : EventArgs
    {
        public int SymbologyDetail;
        public string strDataBuffer;
    }

    delegate void BarcodeReadEventHandler(object sender, BarcodeReadEventArgs bre);

    class BarcodeReader : IDisposable
    {
        public event BarcodeReadEventHandler BarcodeRead;
        public void ThreadedRead(bool start) { }
        public void Dispose() { }
    }
}
