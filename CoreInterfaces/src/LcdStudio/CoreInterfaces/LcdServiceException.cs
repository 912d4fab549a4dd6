/*
 * A serializable exception with no state of its own; each constructor passes its arguments
 * unchanged to the matching Exception constructor.
 */
using System;
using System.Runtime.Serialization;

namespace LcdStudio.CoreInterfaces {
  [Serializable()]
  public class LcdServiceException : Exception {
    public LcdServiceException() {
    }

    public LcdServiceException(string s, Exception e) : base(s, e) {
    }

    /// <summary>
    /// Serialization constructor, used when an instance is rebuilt from serialized data.
    /// </summary>
    protected LcdServiceException(SerializationInfo s, StreamingContext sc) : base(s, sc){
    }

    public LcdServiceException(string description) : base(description) {
    }
  }
}
