/*
 * Checks PEMAmplitudeCalculator's conversions of wavelength and retardation units to and from
 * nanometers and fractions of a wavelength. It also checks that the amplitude equals that fraction
 * times the wavelength in nanometers.
 */
using System;
using PEMCSCControl;
using Xunit;

namespace PEMCSCControl.Tests
{
  public class PEMAmplitudeCalculatorTests
  {
    [Fact]
    public void UnitsConvertBothWaysAndGiveTheAmplitude()
    {
      Assert.Equal( 633, PEMAmplitudeCalculator.GetWavelengthNm( 633, WavelengthUnit.nanometers ) );
      Assert.Equal( 633, PEMAmplitudeCalculator.GetWavelengthNm( 0.633, WavelengthUnit.micrometers ), 9 );
      // A wavenumber in cm⁻¹ becomes nanometers as 1e7 divided by it: 1e7 / 15800 = 632.911..., so
      // only three decimals are compared.
      Assert.Equal( 632.911, PEMAmplitudeCalculator.GetWavelengthNm( 15800, WavelengthUnit.oneOverCm ), 3 );
      Assert.Equal( 633, PEMAmplitudeCalculator.WavelengthNmToUnit( 633, WavelengthUnit.nanometers ) );
      Assert.Equal( 0.633, PEMAmplitudeCalculator.WavelengthNmToUnit( 633, WavelengthUnit.micrometers ), 9 );
      Assert.Equal( 15800, PEMAmplitudeCalculator.WavelengthNmToUnit( 1e7 / 15800, WavelengthUnit.oneOverCm ), 9 );

      Assert.Equal( 0.25, PEMAmplitudeCalculator.getRetardationFractionOfWavelength( 0.25, RetardationUnit.wlFraction ) );
      Assert.Equal( 0.5, PEMAmplitudeCalculator.getRetardationFractionOfWavelength( Math.PI, RetardationUnit.radians ), 12 );
      Assert.Equal( 0.5, PEMAmplitudeCalculator.getRetardationFractionOfWavelength( 180, RetardationUnit.degrees ), 12 );
      Assert.Equal( 0.25, PEMAmplitudeCalculator.RetardationFractionToUnit( 0.25, RetardationUnit.wlFraction ) );
      Assert.Equal( Math.PI, PEMAmplitudeCalculator.RetardationFractionToUnit( 0.5, RetardationUnit.radians ), 12 );
      Assert.Equal( 180, PEMAmplitudeCalculator.RetardationFractionToUnit( 0.5, RetardationUnit.degrees ), 12 );

      // 90 degrees is a quarter wave, so 0.25 × 633 nm = 158.25; below, 0.633 µm is 633 nm and π
      // radians is half a wave, giving 316.5.
      Assert.Equal( 158.25, PEMAmplitudeCalculator.CalcAmplitude( 633, WavelengthUnit.nanometers, 90, RetardationUnit.degrees ), 9 );
      Assert.Equal( 316.5, PEMAmplitudeCalculator.CalcAmplitude( 0.633, WavelengthUnit.micrometers, Math.PI, RetardationUnit.radians ), 9 );
    }
  }
}
