/*
 * Drives the editing screens through a Session. Each test opens a new configuration with s.New(),
 * then works its view model's commands and edit items, and checks both the shown texts and the
 * model underneath. Edits reach the model through ValUiEdit wrappers, which come from
 * GetPropertiesEditSettings or Services.CreateItemVmArrayByProperties. A refused value throws
 * ArgumentException. Dialogs are answered through s.Answer, a function of the dialog that returns
 * a MessageBoxResult; when it returns No, the guarded command leaves the model as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Sharp.Domain.DomainModels.V0_0_0;
using Sharp.Domain.Models;
using Sharp.Domain.UsesCases;
using Sharp.Domain.ViewModels;
using Sharp.Infra.ViewModelHelpers;
using Xunit;

namespace Sharp.Tests
{
    /// <summary>
    /// The editing screens over an open configuration.
    /// </summary>
    public class EditJobsTests
    {
        /// <summary>
        /// Unwraps the edit held by a ValUiEdit so a test can set Value or read Text and Options on
        /// it. The cast throws InvalidCastException for a GroupUiEdit, whose edits sit under
        /// Children instead.
        /// </summary>
        private static IValEdit Edit(ItemUiEdit item) => ((ValUiEdit)item).Edit;

        /// <summary>
        /// A new configuration starts with one formula, so adding one gives two and selects the new
        /// one. Duplicating copies the selected formula's name. The report totals keep one entry
        /// per formula, three after the duplicate.
        /// </summary>
        [Fact]
        public void FormulaList()
        {
            using (var s = new Session())
            {
                var vm = s.New();
                var list = vm.Formulas;
                vm.AddFormula.ExecuteAsync(null).Wait();
                Assert.Equal(new[] { "NOVA FORMULA 1", "NOVA FORMULA 2" }, list.Select(f => f.DisplayMember));
                Assert.Same(vm.Model.Formulas[1], vm.SelectedFormula.Model.Model);
                vm.DuplicateFormulaCommand.Execute(null);
                Assert.Equal(new[] { "NOVA FORMULA 1", "NOVA FORMULA 2", "NOVA FORMULA 2" }, list.Select(f => f.DisplayMember));
                Assert.Equal(3, vm.Model.Relatorio.Totais.Formulas.Count);

                // Gives the second formula's total a nonzero count before the refused and accepted
                // moves below, so the later check of Totais.Formulas[1] has something to compare
                // against.
                vm.Model.Relatorio.Totais.Formulas[1].Execucoes = 5;
                // With every dialog answered No, both the removal and the move are refused and
                // three formulas remain. Two "Confirmação" dialogs have then been shown, one for
                // each refused command.
                s.Answer = d => MessageBoxResult.No;
                vm.RemoveFormula.ExecuteAsync(list[0]).Wait();
                Assert.False(vm.MoveFormula(2, 0));
                Assert.Equal(3, list.Count);
                Assert.Equal(2, s.Titles().Count(t => t == "Confirmação"));

                // With Answer cleared, the move goes through, as its true result and the new first
                // name show.
                s.Answer = null;
                vm.Model.Formulas[2].Nome = "TERCEIRA";
                Assert.True(vm.MoveFormula(2, 0));
                Assert.Equal("TERCEIRA", list[0].DisplayMember);
                Assert.Equal(0, vm.Model.Relatorio.Totais.Formulas[1].Execucoes);
                // A negative index counts from the end, so list[-1] is the last formula, NOVA
                // FORMULA 2. Removing it also drops its entry from the report totals, which leaves
                // two.
                vm.RemoveFormula.ExecuteAsync(list[-1]).Wait();
                Assert.Equal(new[] { "TERCEIRA", "NOVA FORMULA 1" }, list.Select(f => f.DisplayMember));
                Assert.Equal(2, vm.Model.Relatorio.Totais.Formulas.Count);

                // At 40 formulas AddFormula can no longer execute. RemoveFormulasCommand then
                // empties both the list and the report totals.
                while (vm.Model.Formulas.Count < 40)
                    vm.Model.NewFormula();
                Assert.False(vm.AddFormula.CanExecute(null));
                vm.RemoveFormulasCommand.Execute(null);
                Assert.Empty(list);
                Assert.Empty(vm.Model.Relatorio.Totais.Formulas);
            }
        }

        /// <summary>
        /// Steps are shown numbered from 1, and an empty step reads "---Vazio---". The first
        /// formula stays selected after a second one is added, which is why the rename appears on
        /// list[0].
        /// </summary>
        [Fact]
        public void EditFormula()
        {
            using (var s = new Session())
            {
                var vm = s.New();
                vm.Model.Formulas[0].Passos[0] = new Passo(PassoId.Etapa, 2);
                vm.Model.NewFormula();
                var list = vm.Formulas;
                var f = vm.SelectedFormula;
                Assert.Equal(new[] { "1. Etapa PRE-LAVAGEM", "2.    ---Vazio---" }, f.Passos.Select(p => p.DisplayMember));

                // A name may be neither empty nor 17 characters long ("DEZESSETE LETRAS!"). A
                // refused value keeps the earlier name "ALVEJAR".
                f.Nome.Value = "ALVEJAR";
                Assert.Throws<ArgumentException>(() => f.Nome.Value = "");
                Assert.Throws<ArgumentException>(() => f.Nome.Value = "DEZESSETE LETRAS!");
                Assert.Equal("ALVEJAR", list[0].DisplayMember);

                // settings[0] is the step-type picker and settings[1] a group of edits for the
                // picked type. The group's Children are read again after each type change because
                // they then hold the edits for the new type.
                var settings = f.SelectedPasso.GetPropertiesEditSettings();
                var picker = (OptNumEdit)Edit(settings[0]);
                var etapa = (OptNumEdit)Edit(((GroupUiEdit)settings[1]).Children[0]);
                Assert.Equal("LAV/ALVEJAMENTO", etapa.Options[3]);
                // Edit values count from 1 while Options counts from 0: Value 4 picks Options[3],
                // "LAV/ALVEJAMENTO", and the same holds for Options[2] "3. PRODUTO3" below.
                etapa.Value = 4;
                Assert.Equal("1. Etapa LAV/ALVEJAMENTO", f.Passos[0].DisplayMember);

                // Pointing SelectedPasso at the empty second step and picking type 2 turns it into
                // a dosing step. Filling that last empty step leaves a new Indefinido step at the
                // end, as the check on Passos[-1] shows.
                f.SelectedPasso.Model = f.Passos[1];
                picker.Value = 2;
                var group = (GroupUiEdit)settings[1];
                Assert.Equal("3. PRODUTO3", ((OptNumEdit)Edit(group.Children[0])).Options[2]);
                // A dosing volume of 0 is refused. 250 is stored and shown as "250ml" with the
                // default product, PRODUTO1.
                Assert.Throws<ArgumentException>(() => Edit(group.Children[1]).Value = 0);
                Edit(group.Children[1]).Value = 250;
                Assert.Equal("2.    - Dosar 250ml de PRODUTO1", f.Passos[1].DisplayMember);
                Assert.Equal(PassoId.Indefinido, f.Passos[-1].Id);

                // The new empty step at index 2 is turned into a time step: the first child takes
                // the 90 seconds and the second is set to 1.
                f.SelectedPasso.Model = f.Passos[2];
                picker.Value = 4;
                Edit(group.Children[0]).Value = 90;
                Edit(group.Children[1]).Value = 1;
                Assert.Equal("3.    - Tempo: 90 s", f.Passos[2].DisplayMember);

                ((ParamsDM)vm.Model.Params).VolumePorKg = true;
                // With VolumePorKg on, the same stored 250 is shown divided by ten with one
                // decimal and a comma: "25,0", and the step reads "25,0ml/kg".
                f.SelectedPasso.Model = f.Passos[1];
                Assert.Equal("25,0", Edit(group.Children[1]).Text);
                Assert.Equal("2.    - Dosar 25,0ml/kg de PRODUTO1", f.Passos[1].DisplayMember);

                // InsertPasso puts an empty step before the given one. Trace: Etapa, Dosagem,
                // Tempo, Indefinido becomes Etapa, Indefinido, Dosagem, Tempo, Indefinido, and
                // removing step 0 leaves the expected list. The trailing empty step cannot be
                // removed.
                f.InsertPasso.ExecuteAsync(f.Passos[1]).Wait();
                Assert.Equal(PassoId.Indefinido, vm.Model.Formulas[0].Passos[1].Id);
                f.RemovePasso.ExecuteAsync(f.Passos[0]).Wait();
                Assert.False(f.RemovePasso.CanExecute(f.Passos[-1]));
                Assert.Equal("Indefinido Dosagem Tempo Indefinido", string.Join(" ", vm.Model.Formulas[0].Passos.Select(p => p.Id)));
            }
        }

        /// <summary>
        /// FormulaEditUseCase edits a working copy of formula 0. The name and steps changed through
        /// it leave cpu.Formulas[0] untouched until SaveCommand writes them back.
        /// </summary>
        [Fact]
        public void EditFormulaOnWorkingCopy()
        {
            using (var s = new Session())
            {
                var cpu = s.New().Model;
                cpu.Formulas[0].Passos[0] = new Passo(PassoId.Etapa, 2);
                cpu.Formulas[0].Passos.Add(new Passo(PassoId.Dosagem, 3, 50));
                var uc = new FormulaEditUseCase(cpu, 0);
                Assert.Equal("Etapa Dosagem Indefinido", string.Join(" ", uc.EditingFormula.Select(p => p.Type)));
                Assert.Equal("   - Dosar 50ml de PRODUTO3 (D3)", uc.EditingFormula[1].DisplayMember);

                // The use case yields two edit items, the name and the selected step's type. An
                // empty name is refused here just as on the main screen.
                var items = Services.CreateItemVmArrayByProperties(uc);
                Assert.Equal(new[] { "Nome", "Passo" }, items.Select(i => i.Name));
                Assert.Throws<ArgumentException>(() => items[0].Value = "");
                items[0].Value = "NOVO NOME";

                // Selecting the trailing empty step disables removal. Of the type options, setting
                // 4 and then 3 leaves the step a Tempo step, so the later value replaces the
                // earlier one, and a new empty step follows it.
                uc.SelectedPasso = uc.EditingFormula[-1];
                Assert.False(uc.RemovePassoCommand.CanExecute(null));
                Assert.Equal(new[] { "Etapa", "Dosagem", "Tempo", "Aguardar Sinal" }, ((OptNumEdit)items[1].Edit.Edit).Options);
                items[1].Value = 4;
                items[1].Value = 3;
                Assert.Equal("Etapa Dosagem Tempo Indefinido", string.Join(" ", uc.EditingFormula.Select(p => p.Type)));
                // A step's own edit items are built from the step itself; its two values are set
                // to 20 and 1.
                var tempo = Services.CreateItemVmArrayByProperties(uc.EditingFormula[2]);
                tempo[0].Value = 20;
                tempo[1].Value = 1;

                // InsertPasso adds an empty step before the selected step 0, which moves Etapa to
                // index 1. Removing index 2 then drops the dosing step, giving Indefinido, Etapa,
                // Tempo, Indefinido.
                uc.SelectedPasso = uc.EditingFormula[0];
                uc.InsertPassoCommand.ExecuteAsync(null).Wait();
                uc.SelectedPasso = uc.EditingFormula[2];
                uc.RemovePassoCommand.ExecuteAsync(null).Wait();
                Assert.Equal("Etapa PRE-LAVAGEM", uc.EditingFormula[1].DisplayMember);
                Assert.Equal("NOVA FORMULA 1", cpu.Formulas[0].Nome);

                // The expected bytes are the four steps' Model arrays joined in order, 16 bytes in
                // all, and the name arrives only with this save.
                uc.SaveCommand.Execute(null);
                Assert.Equal("NOVO NOME", cpu.Formulas[0].Nome);
                Assert.Equal(new byte[] { 0, 0, 0, 0, 1, 2, 0, 0, 3, 20, 1, 0, 0, 0, 0, 0 }, cpu.Formulas[0].Passos.SelectMany(p => p.Model));
            }
        }

        /// <summary>
        /// The texts screen groups 20 step names, 8 product names and 2 more entries by Category,
        /// in that order. Cadastros is one flat list, so index 21 is Produtos[1], index 3 is
        /// Etapas[3] and index 28 is InitialScreen[0].
        /// </summary>
        [Fact]
        public void EditTexts()
        {
            using (var s = new Session())
            {
                var vm = s.New();
                var cad = vm.Cadastro;
                Assert.Equal(new[] { 20, 8, 2 }, cad.Cadastros.GroupBy(c => c.Category).Select(g => g.Count()));
                cad.SelectedItem.Model = cad.Cadastros[21];
                var edit = Edit(cad.SelectedItem.GetPropertiesEditSettings()[0]);
                edit.Value = "SODA CAUSTICA";
                // Empty text and the 17-character "SODA CAUSTICA 50%" are both refused.
                Assert.Throws<ArgumentException>(() => edit.Value = "");
                Assert.Throws<ArgumentException>(() => edit.Value = "SODA CAUSTICA 50%");
                Assert.Equal("SODA CAUSTICA", vm.Model.Cadastro.Produtos[1].s);

                cad.SelectedItem.Model = cad.Cadastros[3];
                edit = Edit(cad.SelectedItem.GetPropertiesEditSettings()[0]);
                edit.Value = "PRE-LAVAGEM 2";
                cad.SelectedItem.Model = cad.Cadastros[28];
                Edit(cad.SelectedItem.GetPropertiesEditSettings()[0]).Value = "LAVANDERIA";
                Assert.Equal("PRE-LAVAGEM 2", vm.Model.Cadastro.Etapas[3].s);
                Assert.Equal("LAVANDERIA", vm.Model.Cadastro.InitialScreen[0].s);
            }
        }

        /// <summary>
        /// The parameters screen lists 13 items; items[9] is a group whose Children hold the eight
        /// flow rates.
        /// </summary>
        [Fact]
        public void EditParameters()
        {
            using (var s = new Session())
            {
                var vm = s.New();
                var items = vm.Params.Items;
                Assert.Equal(new[] { "Capacidade (kg)", "Modo", "Máquina pode cancelar formula?", "Habilitar senha", "Senha",
                                     "Filtro de sinal de seleção de formula (s)", "Filtro de sinal para continuação de formula (s)",
                                     "Volume", "Compartilhamento", "Dosagem", "Tempo antes(s)", "Tempo depois(s)", "Ligar flush" },
                             items.Select(i => i.Name));
                Assert.Equal("Sistema", items[2].Category);
                var pars = (ParamsDM)vm.Model.Params;

                // Capacity accepts 600 but refuses 0 and 601, and a refused value keeps 600.
                items[0].Value = 600;
                Assert.Throws<ArgumentException>(() => items[0].Value = 0);
                Assert.Throws<ArgumentException>(() => items[0].Value = 601);
                Assert.Equal(600, pars.Capacidade);

                // A password with a letter, or of only three digits, is refused; "9876" is stored
                // as given.
                Assert.Throws<ArgumentException>(() => items[4].Value = "12a4");
                Assert.Throws<ArgumentException>(() => items[4].Value = "123");
                items[4].Value = "9876";
                Assert.Equal("9876", pars.Senha);

                // The mode options are "Escravo" and "Receita". Value 0 for the mode and for
                // items[2] sets Modo and SelFormulaNaExec to false; the latter is read by
                // reflection.
                Assert.Equal(new[] { "Escravo", "Receita" }, ((OptNumEdit)items[1].Edit.Edit).Options);
                items[1].Value = 0;
                items[2].Value = 0;
                Assert.False(pars.Modo);
                Assert.Equal(false, pars.GetType().GetProperty("SelFormulaNaExec").GetValue(pars));
                Assert.Equal("Prioridade 6", ((OptNumEdit)items[8].Edit.Edit).Options[6]);

                // A flow rate is stored as given and shown divided by 100, so 250 reads "2,50". 99
                // is refused.
                var vazao = items[9].Children;
                Assert.Equal("Vazão do Dosador 8 (ml/s)", vazao[7].Name);
                vazao[7].Value = 250;
                Assert.Throws<ArgumentException>(() => vazao[7].Value = 99);
                Assert.Equal("2,50", vazao[7].Text);
                Assert.Equal(250, pars.Vazao[7]);
            }
        }

        /// <summary>
        /// A log of: formula 1 started on 05/03 14:07, 513 ml of product 2, the report cleared.
        /// </summary>
        internal static readonly byte[] Log =
        {
            3, 5, 14, 7, 0x00, 0, 0, 0,
            3, 5, 14, 9, 0x12, 0x01, 0x02, 0,
            3, 5, 15, 0, 0x20, 0, 0, 0,
        };

        /// <summary>
        /// A new report shows one "Sem eventos" entry. Once a second formula, a dosing total, a
        /// cancel count and the Log activities are set, a report built over the model lists four
        /// totals groups and one description per Log record.
        /// </summary>
        [Fact]
        public void Report()
        {
            using (var s = new Session())
            {
                var vm = s.New();
                Assert.Equal("Sem eventos", vm.Relatorio.Atividades.Single().Description);

                vm.Model.NewFormula();
                vm.Model.Formulas[0].Nome = "LAVAR ";
                vm.Model.Relatorio.Totais.Dosadores[2] = 42;
                vm.Model.Relatorio.Totais.Formulas[1].Cancelamentos = 2;
                vm.Model.Relatorio.Atividades = new Relatorio.Atividade(Log);
                // Built after the model changes so it reflects them. ClearReport refreshes the
                // existing view model with UpdateModel instead.
                var report = new RelatorioViewModel(vm.Model);

                Assert.Equal(new[] { "Dosadores", "Total de Execuções", "Total de Cancelamentos", "Formulas" }, report.Totais.Select(t => t.Name));
                // Children are named from 1, so Children[2] is "3. PRODUTO3" and carries the 42
                // set on Dosadores[2]; likewise Children[1] under Formulas is formula 2.
                Assert.Equal("3. PRODUTO3", report.Totais[0].Children[2].Name);
                Assert.Equal(42, report.Totais[0].Children[2].Value);
                var f2 = report.Totais[3].Children[1];
                Assert.Equal("2. NOVA FORMULA 2", f2.Name);
                Assert.Equal(new[] { "Execuções", "Cancelamentos" }, f2.Children.Select(c => c.Name));
                Assert.Equal(2, f2.Children[1].Value);

                Assert.Equal(new[] { "R1 - LAVAR iniciou", "D2 - PRODUTO2 - 513ml", "Dados apagados" },
                             report.Atividades.Select(a => a.Description));
                // Only the month, day, hour and minute of the first activity are checked, against
                // the first four bytes of its Log record.
                Assert.Equal(new[] { 3, 5, 14, 7 }, new[] { report.Atividades[0].Date.Month, report.Atividades[0].Date.Day,
                                                          report.Atividades[0].Date.Hour, report.Atividades[0].Date.Minute });
            }
        }

        /// <summary>
        /// Answering No leaves the totals and the very same Log array in place. ApagarTotais with
        /// Answer cleared zeroes the totals, and after UpdateModel the activities show only "Dados
        /// apagados".
        /// </summary>
        [Fact]
        public void ClearReport()
        {
            using (var s = new Session())
            {
                var vm = s.New();
                vm.Model.NewFormula();
                vm.Model.Relatorio.Totais.Dosadores[0] = 7;
                vm.Model.Relatorio.Totais.Formulas[1].Execucoes = 3;
                vm.Model.Relatorio.Atividades = new Relatorio.Atividade(Log);

                s.Answer = d => MessageBoxResult.No;
                vm.ClearReportCommand.Execute(null);
                Assert.Equal(7, vm.Model.Relatorio.Totais.Dosadores[0]);
                Assert.Same(Log, vm.Model.Relatorio.Atividades.Model);

                s.Answer = null;
                vm.ApagarTotais.Execute(null);
                Assert.Equal(0, vm.Model.Relatorio.Totais.Dosadores[0]);
                Assert.Equal(0, vm.Model.Relatorio.Totais.Formulas[1].Execucoes);
                vm.Relatorio.UpdateModel();
                Assert.Equal("Dados apagados", vm.Relatorio.Atividades.Single().Description);
            }
        }

        /// <summary>
        /// Answered No, ClearCommand keeps both formulas. Once it goes through, the formulas are
        /// emptied, capacity is back at 25 and the totals are zeroed, and the existing parameters
        /// screen already shows "25".
        /// </summary>
        [Fact]
        public void ClearAll()
        {
            using (var s = new Session())
            {
                var vm = s.New();
                vm.Model.NewFormula();
                var pars = (ParamsDM)vm.Model.Params;
                pars.Capacidade = 99;
                vm.Model.Relatorio.Totais.Dosadores[0] = 7;

                s.Answer = d => MessageBoxResult.No;
                vm.ClearCommand.Execute(null);
                Assert.Equal(2, vm.Formulas.Count);

                s.Answer = null;
                vm.ClearCommand.Execute(null);
                Assert.Empty(vm.Formulas);
                Assert.Equal(25, pars.Capacidade);
                Assert.Equal(0, vm.Model.Relatorio.Totais.Dosadores[0]);
                Assert.Equal("25", vm.Params.Items[0].Text);
            }
        }

        /// <summary>
        /// Saves a source with two formulas, capacity 77, a changed flow rate and a changed product
        /// text. That file is then imported into fresh configurations.
        /// </summary>
        [Fact]
        public void ImportFromFile()
        {
            using (var s = new Session())
            {
                var source = s.New().Model;
                source.NewFormula();
                source.Formulas[1].Nome = "IMPORTADA";
                ((ParamsDM)source.Params).Capacidade = 77;
                source.Params.Vazao[0] = 500;
                source.Cadastro.Produtos[0].s = "OUTRO";
                string path = s.PathOf("src.cpu");
                s.App.SaveCpuViewModel.Execute(path);

                var vm = s.New();
                Assert.Single(vm.Formulas);
                // The import dialog's ObjectToEdit yields a single MultiOptionsEdit preselected
                // with 0 and 2. The new selection drops 2 (Textos) and adds 1 and 257, so
                // parameters, flow rates and IMPORTADA arrive while the product text stays
                // "PRODUTO1".
                MultiOptionsEdit options = null;
                s.Answer = d =>
                {
                    options = (MultiOptionsEdit)Services.CreateItemVmArrayByProperties(d.ObjectToEdit).Single().Edit.Edit;
                    Assert.Equal(new[] { 0, 2 }, (List<int>)options.Value);
                    options.Value = new[] { 0, 1, 257 };
                    return MessageBoxResult.OK;
                };
                vm.ImportDataCommand.Execute(path);
                Assert.Equal(new[] { "Parâmetros", "Calibração da vazão", "Textos", "Todas as fórmulas", "F1. NOVA FORMULA 1", "F2. IMPORTADA" },
                             options.Options.Select(o => o.Text));
                Assert.Equal(new[] { "NOVA FORMULA 1", "IMPORTADA" }, vm.Model.Formulas.Select(f => f.Nome));
                Assert.Equal(77, ((ParamsDM)vm.Model.Params).Capacidade);
                Assert.Equal(500, vm.Model.Params.Vazao[0]);
                Assert.Equal("PRODUTO1", vm.Model.Cadastro.Produtos[0].s);
                // After the import AddFormula selects the new third formula. Changing Vazao[1]
                // after Params.Copy leaves the source at 100, so the copy does not share that
                // array with the source.
                vm.AddFormula.ExecuteAsync(null).Wait();
                Assert.Same(vm.Model.Formulas[2], vm.SelectedFormula.Model.Model);
                vm.Model.Params.Copy(source.Params);
                vm.Model.Params.Vazao[1] = 7;
                Assert.Equal(100, source.Params.Vazao[1]);

                // With Cancel, the formulas and Vazao[0] stay as in a new configuration.
                vm = s.New();
                s.Answer = d => MessageBoxResult.Cancel;
                vm.ImportDataCommand.Execute(path);
                Assert.Equal(77, ((ParamsDM)vm.Model.Params).Capacidade);
                Assert.Equal(100, vm.Model.Params.Vazao[0]);
                Assert.Single(vm.Model.Formulas);

                // Importing a missing file ends in a dialog whose message starts with "Erro ao
                // importar arquivo".
                s.Answer = null;
                vm.ImportDataCommand.Execute(s.PathOf("none.cpu"));
                Assert.StartsWith("Erro ao importar arquivo", s.Dialogs.Last().Message);
            }
        }
    }
}
