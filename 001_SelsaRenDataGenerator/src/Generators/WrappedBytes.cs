using System;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// A binary value in a generated row, so the writers know to write it as hex
    /// </summary>
    [Serializable]
    public class WrappedBytes
    {
        public WrappedBytes()
        {
        }

        public WrappedBytes(byte[] bytes)
        {
            Bytes = bytes;
        }

        public byte[] Bytes { get; set; }
    }

    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
