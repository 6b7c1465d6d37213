/*
 * Dosing steps that share a product number from 1 to 8 and a volume field. One variant stores
 * plain millilitres; the other stores ml/kg in tenths. Product names come from a static lookup
 * installed by the formula editor.
 */
using Sharp.Domain.Models;
using Sharp.Infra.Common;
using System;
using System.ComponentModel.DataAnnotations;

namespace Sharp.Domain.ViewModels.Passos {
    public abstract class DosagemPassoBase : PassoBase {
        public const Byte ProdMin = 1;
        public const Byte ProdMax = 8;
        public const Byte VolMin = 1;
        public const UInt16 VolMax = 9999;

        /// <summary>
        /// Static, so one lookup serves every dosing step instance.
        /// </summary>
        protected static Func<Object, String> _getProdutoName;

        private Byte _produto;

        public override PassoId Type { get { return PassoId.Dosagem; } }

        [Display(Name = "Produto", Description = "Produto que será dosado")]
        [Options(typeof(Byte), ProdMin, ProdMax, typeof(DosagemPassoBase), "GetProdutoName")]
        public Byte Produto {
            get { return _produto; }
            // The change notification is raised for `DisplayMember`, so lists showing the step's
            // label refresh when the product changes.
            set { SetProperty(ref _produto, value, "DisplayMember"); }
        }

        public static Func<object, string> GetProdutoName { get => _getProdutoName; set => _getProdutoName = value; }

        public abstract UInt16 Volume { get; set; }
    }

    public class DosagemPasso : DosagemPassoBase {
        private UInt16 _volume;

        [Display(Name = "Quantidade (ml)", Description = "Quantidade que será dosada")]
        [CustomRange(typeof(UInt16), VolMin, VolMax)]
        public override UInt16 Volume {
            get { return _volume; }
            set { SetProperty(ref _volume, value, "DisplayMember"); }
        }

        public override String DisplayMember { get { return $"   - Dosar {Volume}ml de {GetProdutoName(Produto)}"; } }
    }

    public class DosagemMlKgPasso : DosagemPassoBase {
        private UInt16 _volume;

        /// <summary>
        /// The value is held in tenths of ml/kg, one implied decimal place, as the attribute's last
        /// argument indicates.
        /// </summary>
        [Display(Name = "Quantidade (ml/kg)", Description = "Quantidade que será dosada")]
        [RangeIntAsDecimal(typeof(UInt16), VolMin, VolMax, 1)]
        public override UInt16 Volume {
            get { return _volume; }
            set { SetProperty(ref _volume, value, "DisplayMember"); }
        }

        /// <summary>
        /// The tenths are split around a comma: a volume of 25 displays as "2,5ml/kg".
        /// </summary>
        public override String DisplayMember { get { return $"   - Dosar {Volume/10},{Volume%10}ml/kg de {GetProdutoName(Produto)}"; } }

    }
}
