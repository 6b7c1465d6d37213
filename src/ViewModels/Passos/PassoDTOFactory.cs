/*
 * Builds step view models either from a stored `Passo` model or as a default step of a given type.
 * The constructor used decides the path: `GetPasso()` checks whether a model was supplied. The
 * ml/kg flag picks which dosing view model is created.
 */
using Sharp.Domain.Models;
using Sharp.Domain.ViewModels;

namespace Sharp.Domain.ViewModels.Passos {
    class PassoDTOFactory {
        protected Passo _passoModel;
        protected PassoId _id;
        bool _volMlPorKg;

        public PassoDTOFactory(Passo passoModel, bool volMlPorKg=false) {
            _passoModel = passoModel;
            _volMlPorKg = volMlPorKg;
        }
        public PassoDTOFactory(PassoId id, bool volMlPorKg = false) {
            _id = id;
            _volMlPorKg = volMlPorKg;
        }

        /// <summary>
        /// Defaults for a newly chosen type: stage 1, product 1 with volume 1, or time 1 in
        /// minutes. An unknown or `Indefinido` id gives a blank step.
        /// </summary>
        protected PassoBase GetPasso(PassoId id, bool volMlPorKg) {
            switch (id) {
                case PassoId.Etapa:
                    return new EtapaPasso { EtapaNum = 1 };

                case PassoId.Dosagem:
                    if (!volMlPorKg)
                        return new DosagemPasso { Produto = 1, Volume = 1 };
                    else
                        return new DosagemMlKgPasso { Produto = 1, Volume = 1 };

                case PassoId.Tempo:
                    return new TempoPasso { Tempo = 1, Unidade = false };

                case PassoId.AguardaEntrada:
                    return new AguardarPasso();

                case PassoId.Indefinido:
                default:
                    return new IndefinidoPasso();
            }
        }

        protected PassoBase GetPasso(Passo passoModel, bool volMlPorKg) {
            // Copies the model's arguments: `Arg1` holds the stage, product or time value, and
            // `Arg2w` the 16-bit volume. For a time step, a nonzero `Arg2` means seconds.
            switch (passoModel.Id) {
                case PassoId.Etapa:
                    return new EtapaPasso { EtapaNum = passoModel.Arg1 };

                case PassoId.Dosagem:
                    if (!volMlPorKg)
                        return new DosagemPasso { Produto = passoModel.Arg1, Volume = passoModel.Arg2w };
                    else
                        return new DosagemMlKgPasso { Produto = passoModel.Arg1, Volume = passoModel.Arg2w };

                case PassoId.Tempo:
                    return new TempoPasso { Tempo = _passoModel.Arg1, Unidade = (_passoModel.Arg2 != 0) };

                case PassoId.AguardaEntrada:
                    return new AguardarPasso();

                case PassoId.Indefinido:
                default:
                    return new IndefinidoPasso();
            }
        }

        /// <summary>
        /// A factory built from a `PassoId` leaves `_passoModel` null, so it takes the default-step
        /// path.
        /// </summary>
        public PassoBase GetPasso() {
            if (_passoModel != null)
                return GetPasso(_passoModel, _volMlPorKg);
            else
                return GetPasso(_id, _volMlPorKg);
        }
            
    }

}
