using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;

using Sharp.Domain.ViewModels;
using Sharp.Infra.ViewModelHelpers;
using Xunit;

// Dialogs, the boards' environment variables and a few view-model hooks are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sharp.Tests
{
    /// <summary>
    /// An AppViewModel with the view's part: each dialog is kept and answered by Answer (Yes or OK
    /// by default); a progress dialog is waited on until its work sets the Result.
    /// </summary>
    public sealed class Session : IDisposable
    {
        public AppViewModel App { get; } = new AppViewModel();
        public List<DialogViewModel> Dialogs { get; } = new List<DialogViewModel>();
        public List<string> Status { get; } = new List<string>();
        public Func<DialogViewModel, MessageBoxResult> Answer { get; set; }
        public string Dir { get; } = Path.Combine(Path.GetTempPath(), "sharp-" + Guid.NewGuid().ToString("N"));

        public Session()
        {
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("SHARP_SERIAL_BOARD", null);
            Environment.SetEnvironmentVariable("SHARP_USB_BOARD", null);
            App.StatusSender = s => { lock (Status) Status.Add(s); };
            App.Message += (sender, dialog) =>
            {
                lock (Dialogs) Dialogs.Add(dialog);
                if (dialog.MaxProgress > 0)
                    Assert.True(SpinWait.SpinUntil(() => dialog.Result != MessageBoxResult.None, 30000));
                else
                    dialog.Result = Answer?.Invoke(dialog) ?? (dialog.Button == MessageBoxButton.YesNo ? MessageBoxResult.Yes : MessageBoxResult.OK);
            };
        }

        public string PathOf(string name) => Path.Combine(Dir, name);

        public CpuViewModel New()
        {
            App.NewCpuViewModel.Execute(null);
            return App.SelectedCpuVm;
        }

        public string[] Titles() { lock (Dialogs) return Dialogs.Select(d => d.Title).ToArray(); }

        public static void WaitFor(Func<bool> condition, string what)
        {
            Assert.True(SpinWait.SpinUntil(condition, 20000), "timed out waiting for " + what);
        }

        /// <summary>
        /// Plugs the board named by variable (its image at path) and reads it.
        /// </summary>
        public void Connect(string variable, string path)
        {
            Environment.SetEnvironmentVariable(variable, path);
            App.PlugCpu(IntPtr.Zero);
            WaitFor(() => App.CommState == CommState.Plugged, "Plugged");
            App.ConnectCpu.ExecuteAsync(null).Wait();
            WaitFor(() => App.CommState == CommState.Connected, "Connected");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SHARP_SERIAL_BOARD", null);
            Environment.SetEnvironmentVariable("SHARP_USB_BOARD", null);
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Board images as the stand-in reads them: version at 0, internal EEPROM at 0x100, RAM at
    /// 0x200 and the external EEPROM at 0x800, laid out as the board keeps its configuration.
    /// </summary>
    public static class Board
    {
        public const int IntEeprom = 0x100, Ram = 0x200, I2c = 0x800;

        public static byte[] Blank(byte major, byte minor, byte patch)
        {
            var image = new byte[0x8800];
            image[0] = major; image[1] = minor; image[2] = patch;
            return image;
        }

        public static void Put(byte[] image, int at, params byte[] data) => Array.Copy(data, 0, image, at, data.Length);

        public static void PutText(byte[] image, int at, string s, char pad) =>
            Put(image, at, Encoding.ASCII.GetBytes(s.PadRight(16, pad)));

        public static string Text(byte[] image, int at) => Encoding.ASCII.GetString(image, at, 16);

        public static int Word(byte[] image, int at) => image[at] | image[at + 1] << 8;

        /// <summary>
        /// Version 0.5.14: formulas LAVAR (Etapa 3, Dosagem of product 2 513 ml, Tempo 5 min) and
        /// ENXAGUAR (Aguardar sinal, Dosagem of product 1 100 ml); step texts "ETAPA n", products
        /// "PROD n"; parameters with Modo and SelFormulaNaExec set (plus SenhaEnable with senha);
        /// three log entries and totals.
        /// </summary>
        public static byte[] Sample(bool senhaEnable = false)
        {
            var image = Blank(0, 5, 14);
            Put(image, IntEeprom, 0x39, 0x30);
            Put(image, IntEeprom + 2, (byte)(0x20 | 0x08 | (senhaEnable ? 1 : 0)), (byte)'4', (byte)'3', (byte)'2', (byte)'1',
                0x2C, 0x01, 5, 6, 7, 8, 1);
            for (int i = 0; i < 8; i++)
                Put(image, IntEeprom + 2 + 12 + 2 * i, (byte)(150 + i), 0);
            Put(image, IntEeprom + 2 + 28, 2);

            Put(image, Ram + 0x101, 2);
            PutText(image, I2c, "LAVAR", '\0');
            Put(image, I2c + 16, 1, 3, 0, 0, 2, 2, 0x01, 0x02, 3, 5, 0, 0);
            PutText(image, I2c + 416, "ENXAGUAR", '\0');
            Put(image, I2c + 416 + 16, 4, 0, 0, 0, 2, 1, 100, 0);

            for (int i = 0; i < 30; i++)
                PutText(image, I2c + 0x7020 + 16 * i, i < 20 ? $"ETAPA {i + 1}" : i < 28 ? $"PROD {i - 19}" : "", ' ');

            for (int i = 0; i < 8; i++)
                Put(image, I2c + 0x7200 + 4 * i, (byte)(10 + i), 0, (byte)i, 0);
            Put(image, I2c + 0x7220, 7, 0, 3, 0);
            Put(image, I2c + 0x7270, 1, 0, 0, 0);
            Put(image, I2c + 0x72C0, 10, 0, 1, 0);

            Put(image, I2c + 0x4140,
                3, 5, 14, 7, 0x00, 0, 0, 0,
                3, 5, 14, 9, 0x12, 0x01, 0x02, 0,
                3, 5, 14, 30, 0x01, 0, 0, 0,
                0xFF);
            Put(image, I2c + 0x7018, 0xFF);
            return image;
        }
    }
}
