/*
 * Holds the parameters of a wavelength scan as plain settable values, with no checks on their
 * ranges.
 */
namespace PEMCSCGuiWPF
{
  public class ScanSettings
  {
    public double StartWavelength { get; set; }
    public double EndWavelength { get; set; }
    public double RetardationFraction { get; set; }
    public int StepCount { get; set; }
    public double StepDelaySec { get; set; }
    public double StepIncrNm { get; set; }
  }
}
