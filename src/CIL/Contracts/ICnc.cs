/*
 * Clamp settings of a machine: on/off flag, ClampY, ClampX1, ClampX2 and MinClampsDist.
 */
namespace ProGen.CIL.Contracts
{
    public interface ICnc
    {
        bool UseClamps { get; set; }
        double ClampY { get; set; }
        double ClampX1 { get; set; }
        double ClampX2 { get; set; }
        double MinClampsDist { get; set; }
    }
}
