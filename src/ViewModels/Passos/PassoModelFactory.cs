/*
 * Converts a step view model back to a `Passo` model by writing its type and arguments. It fills a
 * supplied model or a new one.
 */
using Sharp.Domain.Models;
using System;

namespace Sharp.Domain.ViewModels.Passos {
    class PassoModelFactory {
        protected readonly PassoBase _passoDTO;
        protected readonly Passo _passoModel;

        public PassoModelFactory(PassoBase passoDTO, Passo passoModel = null) {
            _passoDTO = passoDTO;
            // When no model is supplied, a new `Passo` is filled and returned.
            _passoModel = passoModel ?? new Passo();
        }

        public Passo GetPasso() {
            // Only the id is written for wait and blank steps; their arguments are not touched, so
            // a supplied model keeps its previous values there.
            _passoModel.Id = _passoDTO.Type;

            switch (_passoDTO.Type) {
                case PassoId.Etapa:
                    _passoModel.Arg1 = ((EtapaPasso)_passoDTO).EtapaNum;
                    break;

                case PassoId.Dosagem:
                    // Both dosing variants write the same fields; an ml/kg volume is stored as its
                    // raw tenths value.
                    if (_passoDTO is DosagemPasso) {
                        _passoModel.Arg1 = ((DosagemPasso)_passoDTO).Produto;
                        _passoModel.Arg2w = ((DosagemPasso)_passoDTO).Volume;
                    }
                    else {
                        _passoModel.Arg1 = ((DosagemMlKgPasso)_passoDTO).Produto;
                        _passoModel.Arg2w = ((DosagemMlKgPasso)_passoDTO).Volume;
                    }
                    break;

                case PassoId.Tempo:
                    _passoModel.Arg1 = ((TempoPasso)_passoDTO).Tempo;
                    // The unit is encoded as 1 for seconds and 0 for minutes, which the
                    // model-to-view factory reads back as nonzero means seconds.
                    _passoModel.Arg2 = (byte)(((TempoPasso)_passoDTO).Unidade ? 1 : 0);
                    break;
            }

            return _passoModel;
        }

    }
}
