// The view's part for AppViewModel, on the console: it answers each dialog and prints the
// configuration as the screens show it.
//   Sharp.Example.exe [FILE|- [SAVE_AS]]  opens FILE (- or none: runs New), prints it, saves it to SAVE_AS
//   with SHARP_SERIAL_BOARD or SHARP_USB_BOARD set: reads the board, prints it and sends it back
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;

using Sharp.Domain.ViewModels;
using Sharp.Infra.ViewModelHelpers;

namespace Sharp.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Writes UTF-8 without a byte order mark, so the accented Portuguese texts print as
            // they are.
            Console.OutputEncoding = new UTF8Encoding(false);
            var app = new AppViewModel();
            // Every dialog that the app raises is answered by Answer inside this handler.
            app.Message += (sender, dialog) => Answer(dialog);

            try
            {
                // Either variable switches to board mode, and the arguments are then ignored.
                if (Environment.GetEnvironmentVariable("SHARP_SERIAL_BOARD") != null ||
                    Environment.GetEnvironmentVariable("SHARP_USB_BOARD") != null)
                    return RunBoard(app);
                return RunFile(app, args);
            }
            catch (Exception ex)
            {
                // Any exception ends the run with its message and exit code 1.
                Console.WriteLine($"Erro: {ex.Message}");
                return 1;
            }
        }

        private static int RunFile(AppViewModel app, string[] args)
        {
            // With no argument or "-", a new configuration is created instead of a file being
            // opened.
            if (args.Length > 0 && args[0] != "-")
                app.OpenCpuViewModel.Execute(args[0]);
            else
                app.NewCpuViewModel.Execute(null);
            Print(app);
            if (args.Length > 1)
            {
                app.SaveCpuViewModel.Execute(args[1]);
                Console.WriteLine($"Salvo em {args[1]}");
            }
            return 0;
        }

        private static int RunBoard(AppViewModel app)
        {
            var plugged = new ManualResetEventSlim();
            var connected = new ManualResetEventSlim();
            var failed = new ManualResetEventSlim();
            app.StatusSender = status =>
            {
                // An empty status is ignored. Any other status is printed and counts as a failure,
                // both while connecting and while sending.
                if (status == "")
                    return;
                Console.WriteLine($"Status: {status}");
                failed.Set();
            };
            app.OnCpuPlugged += () => { Console.WriteLine("CPU plugada"); plugged.Set(); };
            app.OnCpuConnecting += progress => Console.WriteLine($"Lendo a CPU: {progress}%");
            app.OnCpuConnected += () => connected.Set();
            // A disconnect counts as a failure only after the board was plugged.
            app.OnCpuDisconnected += () => { if (plugged.IsSet) failed.Set(); };

            app.PlugCpu(IntPtr.Zero);
            // Gives the board 10 seconds to show up.
            if (!plugged.Wait(TimeSpan.FromSeconds(10)))
            {
                Console.WriteLine("Nenhuma CPU encontrada");
                return 1;
            }
            app.ConnectCpu.Execute(null);
            // Waits with no timeout. Index 0 means connected; the failed handle gives 1.
            if (WaitHandle.WaitAny(new[] { connected.WaitHandle, failed.WaitHandle }) != 0)
                return 1;

            // Blocks until the read finishes. A null SelectedCpuVm means nothing was loaded.
            app.EditConnectedCpu.ExecuteAsync(null).Wait();
            if (app.SelectedCpuVm == null)
                return 1;
            Print(app);

            // Cleared so that only failures during the send count. Only one reported before
            // Execute returns is seen here.
            failed.Reset();
            app.SendToConnectedCpu.Execute(null);
            if (failed.IsSet)
                return 1;
            Console.WriteLine("Enviado para a CPU");
            return 0;
        }

        private static void Answer(DialogViewModel dialog)
        {
            Console.WriteLine($"[{dialog.Title}] {dialog.Message}");
            // Progress dialogs are not answered here. Each progress change is printed, and the
            // thread polls every 50 ms until the work sets Result.
            if (dialog.MaxProgress > 0)
            {
                dialog.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(DialogViewModel.CurrentProgress))
                        Console.WriteLine($"  {dialog.CurrentProgress}/{dialog.MaxProgress}");
                };
                while (dialog.Result == MessageBoxResult.None)
                    Thread.Sleep(50);
                Console.WriteLine($"  fim: {dialog.CurrentProgress}/{dialog.MaxProgress}");
                return;
            }
            if (dialog.ObjectToEdit != null)
            {
                // Only the LCD text fields are asked for. A refused line prints the reason and
                // leaves the value unchanged; end of input becomes "", which is refused when the
                // minimum length is above 0.
                foreach (var item in Services.CreateItemVmArrayByProperties(dialog.ObjectToEdit)
                                             .Where(i => i.Edit?.Edit is StringLcdEdit))
                {
                    Console.Write($"  {item.Name}> ");
                    try { item.Value = Console.ReadLine() ?? ""; }
                    catch (ArgumentException ex) { Console.WriteLine($"  {ex.Message}"); }
                }
            }
            bool no = false;
            if (dialog.Button == MessageBoxButton.YesNo || dialog.Button == MessageBoxButton.OKCancel)
            {
                Console.Write("  (y/n)> ");
                // Only "n" means no. An empty line or end of input answers yes or OK.
                no = Console.ReadLine()?.Trim().ToLowerInvariant() == "n";
            }
            // YesNo gives Yes or No; any other button gives OK or Cancel, and OK-only dialogs get
            // OK without a prompt.
            dialog.Result = dialog.Button == MessageBoxButton.YesNo ? (no ? MessageBoxResult.No : MessageBoxResult.Yes)
                                                                    : (no ? MessageBoxResult.Cancel : MessageBoxResult.OK);
        }

        private static void Print(AppViewModel app)
        {
            var cpu = app.SelectedCpuVm;
            Console.WriteLine($"== {app.FileName}: {cpu.DisplayMember} (versão {cpu.Info.GetVersionString()})");

            Console.WriteLine("-- Fórmulas");
            // Iterates over a copy of Formulas. Each formula is loaded into SelectedFormula to
            // list its Passos, so the last one stays selected.
            foreach (var formula in cpu.Formulas.ToList())
            {
                Console.WriteLine($"F. {formula.DisplayMember}");
                cpu.SelectedFormula.Model = formula;
                foreach (var passo in cpu.SelectedFormula.Passos)
                    Console.WriteLine($"   {passo.DisplayMember}");
            }

            Console.WriteLine("-- Parâmetros");
            foreach (var item in cpu.Params.Items)
                Print(item, "");

            Console.WriteLine("-- Textos");
            foreach (var item in cpu.Cadastro.Cadastros)
                Console.WriteLine($"{item.Category}: {item.Value}");

            Console.WriteLine("-- Relatório: totais");
            foreach (var item in cpu.Relatorio.Totais)
                Print(item, "");

            Console.WriteLine("-- Relatório: atividades");
            foreach (var log in cpu.Relatorio.Atividades)
                Console.WriteLine(log.Date == default(DateTime) ? log.Description : $"{log.Date:dd/MM HH:mm} {log.Description}");
        }

        private static void Print(PropertyViewModel item, string indent)
        {
            // A group prints its name alone, and its children follow indented two spaces further
            // per level. A leaf prints "Name: Text".
            Console.WriteLine(item.Children == null ? $"{indent}{item.Name}: {item.Text}" : $"{indent}{item.Name}");
            foreach (var child in item.Children ?? new PropertyViewModel[0])
                Print(child, indent + "  ");
        }
    }
}
