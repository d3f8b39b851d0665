// Stand-in for the Windows CE point-to-point message queues (P2PMessageQueue, ReadWriteResult)
// that MessagingCEForm uses on Windows CE only. Queues with the same name share their messages
// inside this process; a reader blocks in Receive until a message comes or its queue is closed.
// Compiled into Base through Base.csproj.
using System.Collections.Generic;
using System.Threading;

namespace Base.MessagingCE
{
    public enum ReadWriteResult
    {
        OK,
        InvalidHandle
    }

    public class P2PMessageQueue
    {
        private static Dictionary<string, Queue<Message>> _Queues = new Dictionary<string, Queue<Message>>();
        private readonly Queue<Message> _Queue;
        private bool _Closed = false;

        public P2PMessageQueue(bool readAccess, string name)
        {
            QueueName = name;
            lock (_Queues)
            {
                if (!_Queues.TryGetValue(name, out _Queue))
                {
                    _Queue = new Queue<Message>();
                    _Queues.Add(name, _Queue);
                }
            }
        }

        public string QueueName { get; private set; }

        public ReadWriteResult Receive(Message message)
        {
            lock (_Queue)
            {
                while (_Queue.Count == 0 && !_Closed) Monitor.Wait(_Queue);
                if (_Closed) return ReadWriteResult.InvalidHandle;
                Message m = _Queue.Dequeue();
                message.MessageBytes = m.MessageBytes;
                message.IsAlert = m.IsAlert;
                return ReadWriteResult.OK;
            }
        }

        public ReadWriteResult Send(Message message, int timeoutMillis)
        {
            if (_Closed) return ReadWriteResult.InvalidHandle;
            lock (_Queue)
            {
                _Queue.Enqueue(new Message((byte[])message.MessageBytes.Clone(), message.IsAlert));
                Monitor.PulseAll(_Queue);
            }
            return ReadWriteResult.OK;
        }

        public void Close()
        {
            lock (_Queue)
            {
                _Closed = true;
                Monitor.PulseAll(_Queue);
            }
        }
    }
}
