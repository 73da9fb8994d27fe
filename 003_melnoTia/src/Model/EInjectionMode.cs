/*
 * Two enums naming the injection modes and the ignition curve kinds.
 */
namespace _melnoTia.Model
{
    public enum EInjectionMode
    {
        Rotation,
        Spark
    }

    public enum IgnitionCurveType
    {
        Advance,
        Vacuum
    }
}
