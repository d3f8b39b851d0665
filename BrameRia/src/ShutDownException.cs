/*
 * Custom application exception that carries a message and, optionally, a wrapped inner exception.
 */
using System;

namespace BrameRia {
  internal class ShutDownException : ApplicationException
  {
    public ShutDownException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    public ShutDownException(string message)
      : base(message)
    {
    }
  }
}
