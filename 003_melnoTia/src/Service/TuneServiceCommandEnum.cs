/*
 * Tune service command kinds; Other is first, hence the default value.
 */
using _melnoTia.Model;

namespace _melnoTia.Service {
    public enum TuneServiceCommandEnum {
        Other,
        SetPIN,
        Immobilize,
        ReadIgnitionCurve,
        WriteIgnitionCurve,
        ReadSettings,
        SwitchTuning
    }
}
