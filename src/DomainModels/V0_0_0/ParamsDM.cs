/*
 * Wraps an IParams model for editing and binding. Every property reads from the model, most
 * through a cast to the V0_0_0 Params type, and writes through BindableBase.SetProperty with the
 * model. Attributes group the properties into the Sistema, Dosagem and Flush categories and give
 * each a display name and an allowed range or set of options. Reset sets starting values and Copy
 * takes values from another instance; ParamsUtils decodes raw bytes into a reset instance and
 * hands back its Model.
 */
using Sharp.Domain.Models;
using Sharp.Infra.Common;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;

namespace Sharp.Domain.DomainModels.V0_0_0
{
    public class ParamsDM : BindableBase, IParamsDM
    {
        /// <summary>
        /// The wrapped model; the constructor that takes a model stores the caller's reference as
        /// it is.
        /// </summary>
        protected IParams _model;

        #region Properties
        [Category(CatSistema)]
        [Display(Name = "Capacidade (kg)")]
        [CustomRange(typeof(ushort), 1, 600)]
        public UInt16 Capacidade { 
            // The getter needs Model to be the V0_0_0 Params type; for any other type, the as cast
            // yields null.
            get { return (Model as Sharp.Domain.Models.V0_0_0.Params).Capacidade; } 
            set { SetProperty(_model, value); }
        }

        [Category(CatSistema)]
        [Display(Name = "Modo")]
        [Options(typeof(bool), 0, 1, typeof(ModoDeFuncionamento))]
        public bool Modo { 
            get { return (Model as Sharp.Domain.Models.V0_0_0.Params).Modo; }
            set { SetProperty(_model, value); }
        }

        [Category(CatSistema)]
        [Display(Name = "Habilitar senha")]
        [Options(typeof(bool), 0, 1, typeof(YesNo))]
        public bool SenhaEnable { 
            get { return (Model as Sharp.Domain.Models.V0_0_0.Params).SenhaEnable; }
            set { SetProperty(_model, value); }
        }

        [Category(CatSistema)]
        [Display(Name = "Senha")]
        [StringLcd(LcdCharsMask.Digits, 4, 4)]    //0-9
        public string Senha {
            // ParamsUtils writes the first four characters as one byte each, so Senha must hold at
            // least four characters.
            get { return (Model as Sharp.Domain.Models.V0_0_0.Params).Senha; } 
            set { SetProperty(_model, value); }
        }

        [Category(CatSistema)]
        [Display(Name = "Filtro de sinal de seleção de formula (s)")]
        [CustomRange(typeof(byte), 1, 25)]
        public byte FiltroSel { 
            get { return (Model as Sharp.Domain.Models.V0_0_0.Params).FiltroSel; }
            set { SetProperty(_model, value); }
        }
        [Category(CatSistema)]
        [Display(Name = "Filtro de sinal para continuação de formula (s)")]
        [CustomRange(typeof(byte), 1, 25)]
        public byte FiltroCont { 
            get { return (Model as Sharp.Domain.Models.V0_0_0.Params).FiltroCont; }
            set { SetProperty(_model, value); }
        }

        [Category(CatDosagem)]
        [Display(Name = "Volume")]
        [Options(typeof(bool), 0, 1, typeof(VolumeModo))]
        public bool VolumePorKg { 
            // VolumePorKg and Vazao are read through the IParams interface itself, so these two
            // need no cast.
            get { return Model.VolumePorKg; }
            set { SetProperty(_model, value); }
        }

        [Category(CatDosagem)]
        [Display(Name = "Compartilhamento")]
        [Options(typeof(byte), 0, 6, typeof(Compartilhamento))]
        public byte Prioridade { 
            get { return (Model as Sharp.Domain.Models.V0_0_0.Params).Prioridade; }
            set { SetProperty(_model, value); }
        }

        [Category(CatDosagem)]
        [Display(Name = "Vazão do Dosador {0} (ml/s)")]
        [RangeIntAsDecimal(typeof(ushort), 100, 9999, 2)]
        public ushort[] Vazao {
            get { return Model.Vazao; }
            set { SetProperty(_model, value); }
        }

        [Category(CatDosagem)]
        [Display(Name = "Ligar dos.8 junto?")]
        [Options(typeof(bool), 0, 1, typeof(YesNo))]
        public bool Dos8Junto { 
            get { return (Model as Sharp.Domain.Models.V0_0_0.Params).Dos8Junto;  }
            set { SetProperty(_model, value); }
        }

        [Category(CatFlush)]
        [Display(Name = "Tempo antes(s)")]
        [CustomRange(typeof(byte), 0, 250)]
        public byte FlushTAntes { 
            get { return (Model as Sharp.Domain.Models.V0_0_0.Params).FlushTAntes; }
            set { SetProperty(_model, value); }
        }
        [Category(CatFlush)]
        [Display(Name = "Tempo depois(s)")]
        [CustomRange(typeof(byte), 0, 250)]
        public byte FlushTDepois { 
            get { return (Model as Sharp.Domain.Models.V0_0_0.Params).FlushTDepois;  }
            set { SetProperty(_model, value); }
        }
        [Category(CatFlush)]
        [Display(Name = "Ligar flush")]
        [Options(typeof(bool), 0, 1, typeof(LigarFlush))]
        public bool FlushJunto {
            get { return (Model as Sharp.Domain.Models.V0_0_0.Params).FlushJunto; }
            set { SetProperty(_model, value); }
        }

        #endregion Properties

        public enum Enable
        {
            [Display(Name = "Habilitar")]
            Enable = 0,
            [Display(Name = "Desabilitar")]
            Disable = 1
        }

        public enum ModoDeFuncionamento
        {
            [Display(Name = "Escravo")]
            Escravo = 0,
            [Display(Name = "Receita")]
            Receita = 1
        }

        public enum YesNo
        {
            [Display(Name = "Não")]
            No = 0,
            [Display(Name = "Sim")]
            Yes = 1
        }
        public enum LigarFlush
        {
            [Display(Name = "Depois da dosagem")]
            Depois = 0,
            [Display(Name = "Junto com a dosagem")]
            Junto = 1
        }

        /// <summary>
        /// No explicit values, so ml is 0 and mlPerKg is 1, lining up with false and true of
        /// VolumePorKg.
        /// </summary>
        public enum VolumeModo
        {
            [Display(Name = "ml")]
            ml,
            [Display(Name = "ml/kg")]
            mlPerKg
        }
        /// <summary>
        /// Values 0 to 6 match the Options range 0 to 6 on Prioridade.
        /// </summary>
        public enum Compartilhamento
        {
            [Display(Name = "Desabilitado")]
            Desabilitado = 0,
            [Display(Name = "Prioridade 1")]
            P1 = 1,
            [Display(Name = "Prioridade 2")]
            P2 = 2,
            [Display(Name = "Prioridade 3")]
            P3 = 3,
            [Display(Name = "Prioridade 4")]
            P4 = 4,
            [Display(Name = "Prioridade 5")]
            P5 = 5,
            [Display(Name = "Prioridade 6")]
            P6 = 6
        }

        #region Constructors
        /// <summary>
        /// Starts from a new V0_0_0 Params; the values are whatever that type sets until Reset is
        /// called.
        /// </summary>
        public ParamsDM()
        {
            _model = new Sharp.Domain.Models.V0_0_0.Params();
        }
        public ParamsDM(IParams model)
        {
            _model = model;
        }
        #endregion Constructors

        #region Priv

        protected const string CatSistema = "Sistema";
        protected const string CatDosagem = "Dosagem";
        protected const string CatFlush = "Flush";

        #endregion Priv

        #region Public
        /// <summary>
        /// The setter assigns directly, without going through SetProperty.
        /// </summary>
        public virtual IParams Model { get => _model; set { _model = value; } }
        /// <summary>
        /// toCopy must be a ParamsDM; any other type gives null and a NullReferenceException. Vazao
        /// is copied into a new array, so the two objects share none.
        /// </summary>
        public virtual void Copy(IParamsDM toCopy)
        {
            var t = toCopy as ParamsDM;
            this.Capacidade = t.Capacidade;
            this.Modo = t.Modo;
            this.SenhaEnable = t.SenhaEnable;
            this.Senha = t.Senha;
            this.FiltroSel = t.FiltroSel;
            this.FiltroCont = t.FiltroCont;
            this.VolumePorKg = t.VolumePorKg;
            this.Prioridade = t.Prioridade;
            this.Vazao = (ushort[])t.Vazao.Clone();
            this.Dos8Junto = t.Dos8Junto;
            this.FlushTAntes = t.FlushTAntes;
            this.FlushTDepois = t.FlushTDepois;
            this.FlushJunto = t.FlushJunto;
        }
        /// <summary>
        /// Each value fits its attribute: Capacidade 25 is within 1 to 600, both filters at 1 are
        /// within 1 to 25, every Vazao at 100 sits at the low end of 100 to 9999, and flush times 0
        /// and 10 are within 0 to 250. Vazao gets a new array each call.
        /// </summary>
        public virtual void Reset()
        {
            Capacidade = 25;
            Modo = true;
            SenhaEnable = false;
            Senha = "0000";
            FiltroSel = 1;
            FiltroCont = 1;
            VolumePorKg = false;
            Prioridade = 0;
            Vazao = new ushort[] { 100, 100, 100, 100, 100, 100, 100, 100 };
            Dos8Junto = true;
            FlushTAntes = 0;
            FlushTDepois = 10;
            FlushJunto = true;
        }
        #endregion Public
    }

}
