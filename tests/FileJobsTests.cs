/*
 * Exercises the file side of the application view model. It covers a new configuration's defaults
 * and the round trip of SaveCpuViewModel and OpenCpuViewModel. It also checks that opening refuses
 * a file of another version or plain text, and covers the crash backup file beside the assembly
 * and the admin and report-only modes. A saved file is a BinaryFormatter-serialized
 * Dictionary<string, byte[]>, which OpenFile rewrites to change its "i" entry. Edited builds the
 * configuration used by the save and backup tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

using Sharp.Domain.DomainModels.V0_0_0;
using Sharp.Domain.Models;
using Sharp.Domain.ViewModels;
using Xunit;

namespace Sharp.Tests
{
    /// <summary>
    /// New, save, open, crash backup, modes and version.
    /// </summary>
    public class FileJobsTests
    {
        /// <summary>
        /// These defaults are what later checks return to, such as capacity 25 after ClearAll and a
        /// flow rate of 100 after a cancelled import.
        /// </summary>
        [Fact]
        public void NewConfiguration()
        {
            using (var s = new Session())
            {
                var cpu = s.New().Model;
                Assert.Equal("Novo Arquivo", s.App.FileName);
                Assert.Equal("0.5/14", cpu.Info.GetVersionString());
                Assert.Equal(new[] { "NOVA FORMULA 1" }, cpu.Formulas.Select(f => f.Nome));
                var pars = (ParamsDM)cpu.Params;
                Assert.Equal(25, pars.Capacidade);
                Assert.Equal(Enumerable.Repeat((ushort)100, 8), pars.Vazao);
                Assert.Equal(20, cpu.Cadastro.Etapas.Count);
                Assert.Equal(8, cpu.Cadastro.Produtos.Count);
            }
        }

        /// <summary>
        /// A configuration with two formulas of several steps, edited texts and parameters, and a
        /// cleared report.
        /// </summary>
        internal static CpuViewModel Edited(Session s)
        {
            var vm = s.New();
            var cpu = vm.Model;
            cpu.NewFormula();
            cpu.Formulas[0].Passos[0] = new Passo(PassoId.Etapa, 2);
            cpu.Formulas[0].Passos.Add(new Passo(PassoId.Dosagem, 3, 1234));
            cpu.Formulas[1].Passos[0] = new Passo(PassoId.Tempo, 9, 1);
            cpu.Cadastro.Produtos[2].s = "ALVEJANTE";
            var pars = (ParamsDM)cpu.Params;
            pars.Capacidade = 150;
            pars.Vazao[7] = 321;
            cpu.Relatorio.Totais.Dosadores[1] = 123456;
            cpu.Relatorio.Totais.Formulas[1].Execucoes = 4;
            return vm;
        }

        /// <summary>
        /// Saving cannot execute before any configuration exists. Clearing the report and then
        /// setting Dosadores[1] checks that both the totals and the activity log survive the round
        /// trip. Texts come back padded with spaces to 16 characters, as "ALVEJANTE" shows.
        /// </summary>
        [Fact]
        public void SaveToFile()
        {
            using (var s = new Session())
            {
                Assert.False(s.App.SaveCpuViewModel.CanExecute(s.PathOf("a.cpu")));
                var saved = Edited(s).Model;
                saved.ClearRelatorio();
                saved.Relatorio.Totais.Dosadores[1] = 123456;
                string path = s.PathOf("a.cpu");
                s.App.SaveCpuViewModel.Execute(path);

                s.App.OpenCpuViewModel.Execute(path);
                var read = s.App.SelectedCpuVm.Model;
                Assert.Equal(new[] { "NOVA FORMULA 1", "NOVA FORMULA 2" }, read.Formulas.Select(f => f.Nome));
                Assert.Equal(saved.Formulas.Select(f => f.Passos.SelectMany(p => p.Model)),
                             read.Formulas.Select(f => f.Passos.SelectMany(p => p.Model)));
                Assert.Equal("ALVEJANTE       ", read.Cadastro.Produtos[2].s);
                Assert.Equal(150, ((ParamsDM)read.Params).Capacidade);
                Assert.Equal(321, read.Params.Vazao[7]);
                Assert.Equal(123456, read.Relatorio.Totais.Dosadores[1]);
                Assert.Equal(saved.Relatorio.Atividades.Model, read.Relatorio.Atividades.Model);
            }
        }

        /// <summary>
        /// Opening sets FileName to the path. A file whose "i" entry names another version throws,
        /// shows "Versão de arquivo não suportada" and keeps FileName. Plain text throws too, with
        /// "Erro ao abrir arquivo" in the second-to-last dialog.
        /// </summary>
        [Fact]
        public void OpenFile()
        {
            using (var s = new Session())
            {
                var cpu = s.New().Model;
                cpu.NewFormula();
                cpu.Params.GetType().GetProperty("SelFormulaNaExec").SetValue(cpu.Params, false);
                string path = s.PathOf("b.cpu");
                s.App.SaveCpuViewModel.Execute(path);

                s.New();
                s.App.OpenCpuViewModel.Execute(path);
                Assert.Equal(path, s.App.FileName);
                Assert.Equal(2, s.App.SelectedCpuVm.Model.Formulas.Count);
                Assert.Equal(false, s.App.SelectedCpuVm.Model.Params.GetType().GetProperty("SelFormulaNaExec").GetValue(s.App.SelectedCpuVm.Model.Params));

                // A file of version 0.6.1.
                Dictionary<string, byte[]> file;
                var formatter = new BinaryFormatter();
                using (var stream = File.OpenRead(path))
                    file = (Dictionary<string, byte[]>)formatter.Deserialize(stream);
                file["i"] = new byte[] { 0, 6, 1, 0 };
                using (var stream = File.Create(path))
                    formatter.Serialize(stream, file);
                Assert.ThrowsAny<Exception>(() => s.App.OpenCpuViewModel.Execute(path));
                Assert.Equal("Versão de arquivo não suportada", s.Titles().Last());
                Assert.Equal(path, s.App.FileName);

                System.IO.File.WriteAllText(path, "not a configuration");
                Assert.ThrowsAny<Exception>(() => s.App.OpenCpuViewModel.Execute(path));
                Assert.StartsWith("Erro ao abrir arquivo", s.Dialogs[s.Dialogs.Count - 2].Message);
            }
        }

        [Fact]
        public void CrashBackup()
        {
            // The backup file is deleted first so a file left by an earlier run cannot satisfy the
            // checks below.
            string backup = Path.Combine(Path.GetDirectoryName(typeof(AppViewModel).Assembly.Location), "_temp.bk");
            File.Delete(backup);
            using (var s = new Session())
            {
                // Before any New, SaveBackup writes no file; after Edited it does. LoadBackup
                // restores the two formulas and deletes the file, and IgnoreBackup also deletes
                // it.
                s.App.SaveBackup();
                Assert.False(File.Exists(backup));

                Edited(s);
                s.App.SaveBackup();
                Assert.True(File.Exists(backup));

                s.New();
                s.App.LoadBackup();
                Assert.Equal(2, s.App.SelectedCpuVm.Model.Formulas.Count);
                Assert.False(File.Exists(backup));

                s.App.SaveBackup();
                s.App.IgnoreBackup();
                Assert.False(File.Exists(backup));
            }
        }

        /// <summary>
        /// AdmMode and ReportOnly set on one AppViewModel are seen by new instances, so they are
        /// shared. Both are turned off again at the end for later tests.
        /// </summary>
        [Fact]
        public void ModesAndVersion()
        {
            using (var s = new Session())
            {
                Assert.Equal("0.5/14", s.App.GetAppVersionString());
                Assert.Equal("03/01/2023", s.App.GetAppVersionDateString());
                s.App.AdmMode = true;
                s.App.ReportOnly = true;
                Assert.True(new AppViewModel().AdmMode && new AppViewModel().ReportOnly);
                s.App.AdmMode = false;
                s.App.ReportOnly = false;
            }
        }
    }
}
