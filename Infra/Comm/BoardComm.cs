using System;

namespace Sharp.Infra.Comm.NewComm.BoardComm
{
    /// <summary>
    /// A link to the dosing board: its memories are read and written by address, and each
    /// transfer reports the number of bytes it moved.
    /// </summary>
    public interface IBoardCommBase : IDisposable
    {
        bool Connect(IntPtr hostWindow);

        void ReadI2cEeprom(int address, byte[] buffer);
        void WriteI2cEeprom(int address, byte[] buffer);
        void ReadIntEeprom(int address, byte[] buffer);
        void WriteIntEeprom(int address, byte[] buffer);
        void ReadRam(int address, byte[] buffer);
        void WriteRam(int address, byte[] buffer);

        /// <summary>
        /// Firmware version: major, minor, patch.
        /// </summary>
        byte[] ReadVersions();

        event Action<int> OnDataSent;
        event Action<int> OnDataReceived;

        bool LogEnable { get; set; }
    }
}

namespace Sharp.Infra.Comm.NewComm
{
    /// <summary>
    /// A block that the board gave or took did not check out.
    /// </summary>
    public class CommException : Exception
    {
        public CommException(string message) : base(message) { }
    }
}

namespace Sharp.Infra.Comm.NewComm.Transport
{
    /// <summary>
    /// The transport gave up a transfer before it ended.
    /// </summary>
    public class TransportProtocolAbortedException : Exception
    {
        public TransportProtocolAbortedException(string message) : base(message) { }
    }

    public interface ITransportProtocolEvents
    {
        void OnConnected();
        void OnDisconnected();
    }
}
