/*
 * Holds a message as a raw byte array plus an alert flag, and the string property converts between
 * those bytes and text as ASCII.
 */
using System.Text;
namespace Base.MessagingCE
{
    public class Message
    {
        private byte[] mBytes;
        private bool mIsAlert;

        public Message()
            : this(null, false) { }
        /// <summary>
        /// A null string throws in Encoding.ASCII.GetBytes before the chained constructor runs.
        /// </summary>
        public Message(string message)
            : this(Encoding.ASCII.GetBytes(message), false) { }
        public Message(byte[] bytes, bool isAlert)
        {
            // Set the underlying message bytes:
            mBytes = bytes;

            // Set the message's alert status:
            mIsAlert = isAlert;
        }

        public bool IsAlert
        {
            get
            {
                return mIsAlert;
            }
            set
            {
                mIsAlert = value;
            }
        }
        public virtual byte[] MessageBytes
        {
            get
            {
                return mBytes;
            }
            set
            {
                mBytes = value;
            }
        }
        public string MessageString
        {
            get
            {
                // After the parameterless constructor the bytes are null, so this getter throws
                // until MessageBytes or MessageString is set.
                return Encoding.ASCII.GetString(mBytes, 0, mBytes.Length);
            }
            set
            {
                mBytes = Encoding.ASCII.GetBytes(value);
            }
        }

    }
}
