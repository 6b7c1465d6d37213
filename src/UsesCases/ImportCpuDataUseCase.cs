/*
 * Imports chosen parts of one CPU data model into another. Execute first asks the user, through a
 * dialog built from ImportOptions, which parts to bring over. Copy then applies them: texts,
 * parameters with or without flow calibration, the report, and either all formulas or selected
 * ones. The dialog reads its choices from a static list that Create fills and Dispose clears, so
 * the options object must stay alive through the dialog call.
 */
using Sharp.Domain.Common;
using Sharp.Domain.DomainModels;
using Sharp.Infra.Common;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Sharp.Domain.UsesCases
{
   internal class ImportCpuDataUseCase
   {
      private class ImportOptions: System.IDisposable
      {
         protected static IEnumerable<OptionSelectableDTO> _options;
         [MultiOptions(typeof(ImportOptions), nameof(GetSelectableOptions), -1)]
         public List<int> SelectedValues { get; set; } = new List<int>();
         protected ImportOptions() { }
         public static IEnumerable<OptionSelectableDTO> GetSelectableOptions() => _options;
         public static ImportOptions Create(CpuDM cpu)
         {
            // Four fixed options, five in admin mode, plus one per source formula; e.g. three
            // formulas outside admin mode give size 7.
            int size = (Common.Helpers.Obj.IsinAdmMode ? 5 : 4) + cpu.Formulas.Count;
            var options = new OptionSelectableDTO[size];
            int i = 0;
            options[i++] = new OptionSelectableDTO(ImportOptionsEnum.Params, "Parâmetros", true);
            options[i++] = new OptionSelectableDTO(ImportOptionsEnum.Calib, "Calibração da vazão");
            options[i++] = new OptionSelectableDTO(ImportOptionsEnum.Textos, "Textos", true);
            if(Common.Helpers.Obj.IsinAdmMode) options[i++] = new OptionSelectableDTO(ImportOptionsEnum.Relatorio, "Relatório", true);
            options[i++] = new OptionSelectableDTO(ImportOptionsEnum.Formulas, "Todas as fórmulas");

            // j is the formula index while i continues after the fixed options. E.g. positions 4
            // to 6 get values 256, 257 and 258, labelled F1 to F3.
            for(int j = 0; i < size; i++)
            {
               options[i] = new OptionSelectableDTO((ImportOptionsEnum)((int)ImportOptionsEnum.FormulaCatMask | j), $"F{j + 1}. {cpu.Formulas[j].Nome}");
               j++;
            }

            _options = options.ToArray();
            return new ImportOptions();
         }

         public void Dispose() => _options = null;
      }
      /// <summary>
      /// The first five values are plain codes matched exactly, not bits. Formula choices set 256
      /// and carry the formula index in the low eight bits.
      /// </summary>
      [System.Flags]
      protected enum ImportOptionsEnum
      {
         Params = 0,
         Calib = 1,
         Textos = 2,
         Relatorio = 3,
         Formulas = 4,
         FormulaCatMask = 256,
         FormulaidxMask = 255
      }
      readonly CpuDM _src, _dest;
      public ImportCpuDataUseCase(CpuDM src, CpuDM dest)
      {
         _dest = dest;
         _src = src;
      }
      public void Execute()
      {
         var opts = Request();
         Copy(opts);
      }
      protected List<int> Request()
      {
         using(var options = ImportOptions.Create(_src))
         {
            DialogUtils.ImportOptions(options);
            if(DialogUtils.LastResult == MessageBoxResult.OK)
            {
               //As opções selecionadas para exportar
               return options.SelectedValues;
            }
         }
         //Somente os parâmetros são exportados
         return new List<int> { (int)ImportOptionsEnum.Params };
      }
      protected void Copy(List<int> opts)
      {
         if(opts.Contains((int)ImportOptionsEnum.Textos))
         {
            _dest.Cadastro = _src.Cadastro;
         }
         if(opts.Contains((int)ImportOptionsEnum.Params))
         {
            // Without Calib, the source first takes the destination's Vazao, so the full copy
            // below hands the destination its own calibration back.
            if(!opts.Contains((int)ImportOptionsEnum.Calib))
            {
               /*Não sobreescreve a calibração*/
               _src.Params.Vazao = _dest.Params.Vazao;
            }
            _dest.Params.Copy(_src.Params);
         }
         else if(opts.Contains((int)ImportOptionsEnum.Calib))
         {
            // Calibration alone moves only the Vazao array, leaving the other parameters as they
            // are.
            _dest.Params.Vazao = _src.Params.Vazao;
         }
         // Formulas are appended after the destination's existing ones, and each AddFormula also
         // adds a zeroed total.
         if(opts.Contains((int)ImportOptionsEnum.Formulas))
         {
            foreach(var f in _src.Formulas)
            {
               _dest.AddFormula(f);
            }
         }
         else
         {
            foreach(var opt in opts)
            {
               if((opt & (int)ImportOptionsEnum.FormulaCatMask) > 0)
               {
                  // Codes 0 to 4 lack bit 256 and are skipped; e.g. 258 & 255 gives index 2, the
                  // third source formula.
                  int formidx = opt & (int)ImportOptionsEnum.FormulaidxMask;
                  _dest.AddFormula(_src.Formulas[formidx]);
               }
            }
         }

         if(opts.Contains((int)ImportOptionsEnum.Relatorio))
         {
            _dest.Relatorio = _src.Relatorio;
         }
      }
   }
}
