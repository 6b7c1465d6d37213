// Stand-in for the EB43 dosing board on its serial or USB cable: the board is a device and is not
// rebuilt. The board is a file, its image, named by an environment variable:
//   0x0000-0x0002 firmware version (major, minor, patch)
//   0x0100-0x01FF internal EEPROM, 0x0200-0x05FF RAM, 0x0800-0x87FF external I2C EEPROM
// Every read and write goes to the file at once; what the image cannot serve throws
// TimeoutException, as a board that does not answer.
using System;
using System.IO;

using Sharp.Infra.Comm.NewComm.BoardComm;

namespace Sharp.Infra.Comm.NewComm
{
    public abstract class BoardEb43Comm : IBoardCommBase
    {
        public const int VersionAddress = 0x0000;
        public const int IntEepromAddress = 0x0100;
        public const int RamAddress = 0x0200;
        public const int I2cEepromAddress = 0x0800;
        public const int ImageSize = 0x8800;

        private readonly string _variable;
        private string _path;
        private bool _disposed;

        protected BoardEb43Comm(string variable)
        {
            _variable = variable;
        }

        public event Action<int> OnDataSent;
        public event Action<int> OnDataReceived;

        public bool LogEnable { get; set; }

        public bool IsDeviceConnected => _path != null && File.Exists(_path);

        public bool Connect(IntPtr hostWindow)
        {
            _path = _disposed ? null : Environment.GetEnvironmentVariable(_variable);
            return IsDeviceConnected;
        }

        public void ReadI2cEeprom(int address, byte[] buffer) => Read(I2cEepromAddress + address, buffer);
        public void WriteI2cEeprom(int address, byte[] buffer) => Write(I2cEepromAddress + address, buffer);
        public void ReadIntEeprom(int address, byte[] buffer) => Read(IntEepromAddress + address, buffer);
        public void WriteIntEeprom(int address, byte[] buffer) => Write(IntEepromAddress + address, buffer);
        public void ReadRam(int address, byte[] buffer) => Read(RamAddress + address, buffer);
        public void WriteRam(int address, byte[] buffer) => Write(RamAddress + address, buffer);

        public byte[] ReadVersions()
        {
            byte[] buffer = new byte[3];
            Read(VersionAddress, buffer);
            return buffer;
        }

        private FileStream Open(int offset, int count)
        {
            try
            {
                var image = new FileStream(_path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                if (image.Length >= offset + count)
                {
                    image.Position = offset;
                    return image;
                }
                image.Dispose();
            }
            catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is UnauthorizedAccessException)
            {
            }
            throw new TimeoutException($"A placa não respondeu em 0x{offset:X4}");
        }

        private void Read(int offset, byte[] buffer)
        {
            using (var image = Open(offset, buffer.Length))
            {
                for (int n = 0; n < buffer.Length;)
                    n += image.Read(buffer, n, buffer.Length - n);
            }
            OnDataReceived?.Invoke(buffer.Length);
        }

        private void Write(int offset, byte[] buffer)
        {
            using (var image = Open(offset, buffer.Length))
                image.Write(buffer, 0, buffer.Length);
            OnDataSent?.Invoke(buffer.Length);
        }

        public void Dispose()
        {
            _disposed = true;
            _path = null;
        }
    }

    /// <summary>The board on the serial cable: its image is named by SHARP_SERIAL_BOARD.</summary>
    public class SerialBoardEb43Comm : BoardEb43Comm
    {
        public SerialBoardEb43Comm() : base("SHARP_SERIAL_BOARD") { }
    }

    /// <summary>The board on the USB cable: its image is named by SHARP_USB_BOARD.</summary>
    public class UsbBoardEb43Comm : BoardEb43Comm
    {
        public UsbBoardEb43Comm() : base("SHARP_USB_BOARD") { }
    }
}
