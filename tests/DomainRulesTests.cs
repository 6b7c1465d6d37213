using System;
using System.IO;
using File = System.IO.File;
using System.Linq;

using Sharp.Domain.Common;
using Sharp.Domain.DomainModels;
using Sharp.Domain.Models;
using Sharp.Domain.ViewModels;
using Sharp.Infra.Comm.NewComm;
using Sharp.Infra.ViewModelHelpers;
using Xunit;

namespace Sharp.Tests
{
    /// <summary>
    /// The rules that the jobs rest on in Sharp.Domain: versions, the board's blocks, the log, the
    /// step lines, the formula list and the import.
    /// </summary>
    public class DomainRulesTests
    {
        [Fact]
        public void Versions_PickSupportAndTheParameterSet()
        {
            Func<int, int, int, bool> supported = (a, b, c) => new CpuInfo("", a, b, c, CpuInfo.Type.Cpu).IsSupported();
            Assert.True(supported(0, 5, 99));
            Assert.True(supported(0, 6, 0));
            Assert.False(supported(0, 6, 1));
            Assert.False(supported(1, 0, 0));

            using (var s = new Session())
            {
                var old = CpuDM.Build(new CpuInfo("velha", 0, 5, 8, CpuInfo.Type.File));
                Assert.Null(old.Params.GetType().GetProperty("SelFormulaNaExec"));
                Assert.Equal(12, ParamsViewModel.Create(old).Items.Count);
                string path = s.PathOf("old.cpu");
                old.Unbuild(path);
                s.App.OpenCpuViewModel.Execute(path);
                Assert.Equal("0.5/8", s.App.SelectedCpuVm.Info.GetVersionString());
                Assert.Null(s.App.SelectedCpuVm.Model.Params.GetType().GetProperty("SelFormulaNaExec"));
            }
        }

        private static CpuUsbStream Stream(Session s, byte[] image, out string path)
        {
            path = s.PathOf("board.bin");
            File.WriteAllBytes(path, image);
            Environment.SetEnvironmentVariable("SHARP_USB_BOARD", path);
            var strm = new CpuUsbStream(new UsbBoardEb43Comm());
            Assert.True(strm.Connect(IntPtr.Zero));
            return strm;
        }

        [Fact]
        public void BoardLog_AWrappedLogReadsOldestFirst()
        {
            using (var s = new Session())
            {
                var image = Board.Blank(0, 5, 14);
                for (int i = 0; i < 1500; i++)
                    Board.Put(image, Board.I2c + 0x4140 + 8 * i, 1, 1, 0, 0, 0x20, (byte)(i % 256), (byte)(i / 256), 0);
                Board.Put(image, Board.I2c + 0x4140 + 8 * 3, 0xFF);
                Board.Put(image, Board.I2c + 0x7018, 0x01);
                byte[] log = Stream(s, image, out _).GetAtividade();

                Assert.Equal(1499 * 8, log.Length);
                Assert.Equal(4, log[5]);
                Assert.Equal(new byte[] { 0xDB, 0x05 }, log.Skip(1495 * 8 + 5).Take(2));
                Assert.Equal(new byte[] { 0, 0 }, log.Skip(1496 * 8 + 5).Take(2));
                Assert.Equal(2, log[1498 * 8 + 5]);
            }
        }

        [Fact]
        public void BoardBlocks_FewerFormulasClearTheirSlotsAndTheOverallTotalIsAlwaysWritten()
        {
            using (var s = new Session())
            {
                var strm = Stream(s, Board.Sample(), out string path);
                ((ICpuInStream)strm).Setup();
                strm.PutFormulasCount(0);
                strm.PutTotais(new byte[36]);
                var image = File.ReadAllBytes(path);
                Assert.Equal(0, image[Board.Ram + 0x101]);
                Assert.Equal(0xFF, image[Board.I2c]);
                Assert.Equal(0xFF, image[Board.I2c + 416]);
                Assert.Equal(new byte[4], image.Skip(Board.I2c + 0x72C0).Take(4));
                Assert.Equal(7, image[Board.I2c + 0x7220]);
                Assert.Equal(36, strm.GetTotais().Length);
            }
        }

        [Fact]
        public void Report_DecodesEveryKindOfLogEntry()
        {
            using (var s = new Session())
            {
                var cpu = s.New().Model;
                cpu.Formulas[0].Nome = "LAVAR";
                cpu.Relatorio.Atividades = new Relatorio.Atividade(new byte[]
                {
                    1, 2, 3, 4, 0x01, 0, 0, 0,
                    1, 2, 3, 4, 0x02, 0, 0, 0,
                    1, 2, 3, 4, 0x03, 0, 0, 0,
                    1, 2, 3, 4, 0x04, 5, 0, 0,
                    1, 2, 3, 4, 0x05, 0, 0, 0,
                    1, 2, 3, 4, 0x18, 0x10, 0x27, 0,
                    1, 2, 3, 4, 0x30, 0, 0, 0,
                    0, 2, 3, 4, 0x20, 0, 0, 0,
                });
                Assert.Equal(new[] { "R1 - LAVAR terminou", "R1 - LAVAR parou por queda de energia", "R1 - LAVAR foi cancelada manualmente",
                                     "R6 - F[5] foi cancelada pela máquina", "D8 - PRODUTO8 - 10000ml", "Indefinido" },
                             new RelatorioViewModel(cpu).Atividades.Select(a => a.Description));
            }
        }

        [Fact]
        public void StepLines_NumberFromOneWithAnExtraSpaceFromTen()
        {
            using (var s = new Session())
            {
                var vm = s.New();
                var passos = vm.Model.Formulas[0].Passos;
                passos.Clear();
                for (int i = 0; i < 11; i++)
                    passos.Add(new Passo(PassoId.AguardaEntrada));
                passos.Add(new Passo(PassoId.Tempo, 3, 0));
                Assert.Single(vm.Formulas);
                var lines = vm.SelectedFormula.Passos.Select(p => p.DisplayMember).ToArray();
                Assert.Equal("9.    - Aguardar sinal", lines[8]);
                Assert.Equal("10.     - Aguardar sinal", lines[9]);
                Assert.Equal("12.     - Tempo: 3 min.", lines[11]);
                Assert.Equal("13.     ---Vazio---", lines[12]);
            }
        }

        [Fact]
        public void FormulaList_DuplicateKeepsRoomAndRemovingTheEditedOneMovesTheEditor()
        {
            using (var s = new Session())
            {
                var vm = s.New();
                var list = vm.Formulas;
                vm.DuplicateFormulaCommand.Execute(null);
                vm.SelectedFormula.Model = list[1];
                var f = vm.SelectedFormula;
                var picker = ((ValUiEdit)f.SelectedPasso.GetPropertiesEditSettings()[0]).Edit;
                for (int i = 0; i < 6; i++)
                {
                    f.SelectedPasso.Model = f.Passos[-1];
                    picker.Value = 3;
                }
                Assert.Equal(7, vm.Model.Formulas[1].Passos.Count);
                Assert.Equal(PassoId.Indefinido, vm.Model.Formulas[1].Passos[6].Id);

                f.SelectedPasso.Model = f.Passos[5];
                picker.Value = 0;
                Assert.Equal(6, vm.Model.Formulas[1].Passos.Count);

                vm.RemoveFormula.ExecuteAsync(list[1]).Wait();
                Assert.Same(vm.Model.Formulas[0], vm.SelectedFormula.Model.Model);
                vm.RemoveFormula.ExecuteAsync(list[0]).Wait();
                Assert.Null(vm.SelectedFormula.Model);
            }
        }

        [Fact]
        public void Import_AllFormulasTextsAndReportInAdmMode()
        {
            using (var s = new Session())
            {
                var source = s.New().Model;
                source.NewFormula();
                source.Cadastro.Produtos[0].s = "OUTRO";
                source.Relatorio.Totais.Dosadores[0] = 5;
                string path = s.PathOf("src.cpu");
                s.App.SaveCpuViewModel.Execute(path);

                var vm = s.New();
                s.App.AdmMode = true;
                s.Answer = d =>
                {
                    Services.CreateItemVmArrayByProperties(d.ObjectToEdit)[0].Value = new[] { 2, 3, 4, 256 };
                    return System.Windows.MessageBoxResult.OK;
                };
                vm.ImportDataCommand.Execute(path);
                s.App.AdmMode = false;
                Assert.Equal(3, vm.Model.Formulas.Count);
                Assert.Equal("OUTRO", vm.Model.Cadastro.Produtos[0].s.Trim());
                Assert.Equal(5, vm.Model.Relatorio.Totais.Dosadores[0]);
            }
        }
    }
}
