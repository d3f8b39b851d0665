using System;

namespace Base.Trace
{
    ///<summary> Úsek trasování: při vytvoření zapíše začátek, při Dispose konec a vrátí úroveň zanoření </summary>
    public class TraceScope : IDisposable
    {
        ///<summary> Prázdný úsek bez továrny (řádky mimo úsek) </summary>
        public static readonly TraceScope Empty = new TraceScope(null, 0, -1, string.Empty, string.Empty, null, null);

        private Trace _Trace;
        private string _EndFormat = null;
        private object[] _EndArgs = null;
        private bool _Disposed = false;

        public TraceScope(Trace trace, int threadId, int depth, string methodName, string objectName, string format, params object[] args)
        {
            _Trace = trace;
            ThreadId = threadId;
            Depth = depth;
            MethodName = methodName;
            ObjectName = objectName;
            if (_Trace != null) _Trace.WriteStart(this, format, args);
        }

        ///<summary> Úroveň zanoření ve vlákně, -1 mimo sledování </summary>
        public int Depth { get; private set; }
        public int ThreadId { get; private set; }
        public long TickOnStart { get; set; }
        public uint MemoryOnStart { get; set; }
        public string MethodName { get; private set; }
        public string ObjectName { get; private set; }

        public void WriteInfo(string format, params object[] args)
        {
            if (_Trace != null) _Trace.WriteInfo(this, format, args);
        }

        public void WriteCaughtException(Exception e)
        {
            if (_Trace != null) _Trace.WriteCaughtException(this, e, null);
        }

        ///<summary> Text, který se zapíše do řádku konce úseku </summary>
        public void SetEndInfo(string format, params object[] args)
        {
            _EndFormat = format;
            _EndArgs = args;
        }

        public void Dispose()
        {
            if (_Disposed || _Trace == null) return;
            _Disposed = true;
            _Trace.WriteEnd(this, _EndFormat, _EndArgs);
            if (Depth >= 0) _Trace.DecreaseDepth(ThreadId, Depth);
        }
    }
}
