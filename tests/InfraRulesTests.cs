/*
 * Tests the Sharp.Infra pieces on their own, apart from the screen flows that use them. The byte
 * and parameter tests build models directly. The others open a Session only where a configuration
 * or dialog is needed. The logger test writes a file with a fresh name under the temp folder and
 * deletes it at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Sharp.Domain.DomainModels.V0_0_0;
using Sharp.Domain.Models;
using Sharp.Domain.UsesCases;
using Sharp.Domain.ViewModels;
using Sharp.Infra.Common;
using Sharp.Infra.ViewModelHelpers;
using Xunit;

namespace Sharp.Tests
{
    /// <summary>
    /// The rules that the jobs rest on in Sharp.Infra: the byte blocks, the parameter block, the
    /// lists kept in step with their models, and the edits.
    /// </summary>
    public class InfraRulesTests
    {
        /// <summary>
        /// Put writes 0x1234 low byte first. A string is padded with the given char to the width or
        /// cut to it, so "ABCDEFG" keeps "ABCD", and 12 bytes leave Left at 0. GetString stops at
        /// the NUL padding, yet Index still moves the full width: 2 + 4 + 4 = 10.
        /// </summary>
        [Fact]
        public void ByteStream_WordsAreLittleEndianAndStringsArePaddedCutAndEndAtNul()
        {
            var strm = new ByteStream(12);
            strm.Put((ushort)0x1234);
            strm.Put("AB", 4, '\0');
            strm.Put("ABCDEFG", 4);
            strm.Put("XY", 2);
            Assert.Equal(new byte[] { 0x34, 0x12, (byte)'A', (byte)'B', 0, 0, (byte)'A', (byte)'B', (byte)'C', (byte)'D', (byte)'X', (byte)'Y' }, strm.Model);
            Assert.Equal(0, strm.Left);

            var back = new ByteStream(strm.Model);
            Assert.Equal(0x1234, back.GetUInt16());
            Assert.Equal("AB", back.GetString(4));
            Assert.Equal("ABCD", back.GetString(4));
            Assert.Equal(10, back.Index);
        }

        /// <summary>
        /// Unbuild gives a 29-byte block, and Build followed by ParamsDM must give back every
        /// public property except Model. Capacidade 0x0123 lands as 0x23, 0x01 and the last flow
        /// rate 9999 (0x270F) as 0x0F, 0x27, low byte first as in ByteStream.
        /// </summary>
        [Fact]
        public void ParamsBlock_UnbuildThenBuildGivesBackEveryParameter()
        {
            var dm = new ParamsDM();
            dm.Reset();
            dm.Capacidade = 0x0123;
            dm.Modo = false;
            dm.SenhaEnable = true;
            dm.Senha = "2468";
            dm.FiltroSel = 3;
            dm.FiltroCont = 4;
            dm.VolumePorKg = true;
            dm.Prioridade = 6;
            dm.Vazao = new ushort[] { 101, 202, 303, 404, 505, 606, 707, 9999 };
            dm.Dos8Junto = false;
            dm.FlushTAntes = 9;
            dm.FlushTDepois = 250;
            dm.FlushJunto = false;

            byte[] block = ParamsUtils.Unbuild(dm.Model);
            Assert.Equal(29, block.Length);
            Assert.Equal(new byte[] { 0x03, (byte)'2', (byte)'4', (byte)'6', (byte)'8', 0x23, 0x01, 3, 4, 9, 250, 0 }, block.Take(12));
            Assert.Equal(new byte[] { 0x0F, 0x27, 6 }, block.Skip(26));

            var back = new ParamsDM(ParamsUtils.Build(block));
            foreach (var p in typeof(ParamsDM).GetProperties().Where(p => p.Name != "Model"))
                Assert.Equal(p.GetValue(dm), p.GetValue(back));
        }

        /// <summary>
        /// Negative indexes count from the end. Insert, Remove, Add and Clear on the proxy list
        /// change the model list too. A change made straight to the model list shows in the proxy
        /// only after Update.
        /// </summary>
        [Fact]
        public void ViewModelCollection_StaysInStepWithItsModelList()
        {
            var passos = new List<Passo>(3) { new Passo(PassoId.Etapa, 1), new Passo(PassoId.Tempo, 2) };
            var list = new PassosProxyList(passos);
            Assert.Same(passos[1], list[-1].Model);
            Assert.Same(passos[0], list[-2].Model);

            list.Insert(1);
            Assert.Equal(PassoId.Indefinido, passos[1].Id);
            // With three steps in the list, CanAdd is false here.
            Assert.False(list.CanAdd());
            list.Remove(list[0]);
            list.Add();
            Assert.Equal(new[] { PassoId.Indefinido, PassoId.Tempo, PassoId.Indefinido }.Select(i => i.ToString()),
                         passos.Select(p => p.Id.ToString()));
            Assert.Equal(passos, list.Select(vm => vm.Model));

            passos.RemoveAt(0);
            list.Update();
            Assert.Equal(passos, list.Select(vm => vm.Model));
            list.Clear();
            Assert.Empty(passos);
        }

        /// <summary>
        /// Each refused value leaves its default in the model: Modo true, Prioridade 0, capacity 25
        /// and flow rate 100.
        /// </summary>
        [Fact]
        public void Edits_RefuseAValueOfEachKindAndLeaveTheModel()
        {
            using (var s = new Session())
            {
                var cpu = s.New().Model;
                var items = ParamsViewModel.Create(cpu).Items;
                var pars = (ParamsDM)cpu.Params;
                Assert.Throws<ArgumentException>(() => items[1].Value = 2);
                Assert.Throws<ArgumentException>(() => items[8].Value = 7);
                Assert.Throws<ArgumentException>(() => items[0].Value = 70000);
                Assert.Throws<ArgumentException>(() => items[9].Children[0].Value = 10000);
                Assert.True(pars.Modo);
                Assert.Equal(0, pars.Prioridade);
                Assert.Equal(25, pars.Capacidade);
                Assert.Equal(100, pars.Vazao[0]);

                var uc = new FormulaEditUseCase(cpu, 0);
                var passo = Services.CreateItemVmArrayByProperties(uc)[1];
                // The step type refuses 0 and 5 and stays Indefinido.
                Assert.Throws<ArgumentException>(() => passo.Value = 0);
                Assert.Throws<ArgumentException>(() => passo.Value = 5);
                Assert.Equal(PassoId.Indefinido, uc.SelectedPassoId);

                // In the import dialog the selection 0, 258 is refused, and Text joins the names
                // of the options still selected with ", ". After Cancel no further dialog asks for
                // input.
                s.Answer = d =>
                {
                    var choice = Services.CreateItemVmArrayByProperties(d.ObjectToEdit)[0];
                    Assert.Throws<ArgumentException>(() => choice.Value = new[] { 0, 258 });
                    Assert.Equal("Parâmetros, Textos", choice.Text);
                    return System.Windows.MessageBoxResult.Cancel;
                };
                string path = s.PathOf("c.cpu");
                s.App.SaveCpuViewModel.Execute(path);
                s.App.SelectedCpuVm.ImportDataCommand.Execute(path);
                Assert.Single(s.Dialogs, d => d.ObjectToEdit != null);

                var texts = s.App.SelectedCpuVm.Cadastro;
                var text = ((ValUiEdit)texts.SelectedItem.GetPropertiesEditSettings()[0]).Edit;
                // "ÁGUA" is refused as a text, and the first step name stays "UMECTACAO".
                Assert.Throws<ArgumentException>(() => text.Value = "ÁGUA");
                Assert.Equal("UMECTACAO", cpu.Cadastro.Etapas[0].s);
            }
        }

        /// <summary>
        /// The totals list is read once before the removal. After all formulas are removed, the
        /// same list holds only the "Dosadores" group.
        /// </summary>
        [Fact]
        public void Names_HideAnItemWhoseNameIsNullAndGroupByCategory()
        {
            using (var s = new Session())
            {
                var vm = s.New();
                var totals = vm.Relatorio.Totais;
                Assert.Equal("Dosadores", totals[0].Category);

                s.Answer = null;
                vm.RemoveFormulasCommand.Execute(null);
                Assert.Equal(new[] { "Dosadores" }, totals.Select(t => t.Name));
            }
        }

        /// <summary>
        /// ArmazenaEvento only holds an event, so no file exists until RegistraEvento writes. The
        /// held line is then written first. With Enable false nothing more is added, and the file
        /// is the given path plus ".log".
        /// </summary>
        [Fact]
        public void Loggger_KeepsEventsUntilOneIsRegisteredAndNothingWhenOff()
        {
            string file = Path.Combine(Path.GetTempPath(), "sharp-log-" + Guid.NewGuid().ToString("N"));
            var log = new Sharp.Infra.Services.Loggger(file, ".log");
            log.ArmazenaEvento("kept");
            Assert.False(File.Exists(file + ".log"));
            log.RegistraEvento("written");
            var lines = File.ReadAllLines(file + ".log");
            Assert.EndsWith("kept", lines[0]);
            Assert.EndsWith("written", lines[1]);

            log.Enable = false;
            log.RegistraEvento("not written");
            Assert.Equal(2, File.ReadAllLines(file + ".log").Length);
            File.Delete(file + ".log");
        }
    }
}
