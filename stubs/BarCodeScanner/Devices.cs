// Stand-ins for the device classes whose code is not here: the readers, keyboard manager and
// audio of Unitech, Dolphin, Denso, Psion, DataLogic, Nautiz and Casio DT-X8 devices, and the
// Symbol, Denso and Psion audio. Each behaves as the empty reader, keyboard manager or the
// default notification. Compiled into the BarCodeScanner assembly (BarCodeScanner.csproj).
namespace BarCodeScanner
{
    class UnitechBarCodeReader : EmptyBarCodeReader { }
    class DolphinBarcodeReader : EmptyBarCodeReader { }
    class DensoBarCodeReader : EmptyBarCodeReader { }
    class PsionBarCodeReader : EmptyBarCodeReader { }
    class DataLogicReader : EmptyBarCodeReader { }
    class NautizReader : EmptyBarCodeReader { }
    class CasioDTX8Reader : EmptyBarCodeReader { }
    class DolphinKeyBoardManager : EmptyKeyBoardManager { }
    class SymbolAudio : Notification { }
    class DensoAudio : Notification { }
    class PsionAudio : Notification { }
}
