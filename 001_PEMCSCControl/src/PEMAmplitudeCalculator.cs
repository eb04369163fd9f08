/*
 * Converts a wavelength and a retardation, each given in a chosen unit, into the PEM modulation
 * amplitude in nanometers that IPemController.SetPemAmplitude takes. CalcAmplitude brings the
 * wavelength to nanometers and the retardation to a fraction of one wave, then multiplies the two.
 * The ToUnit methods convert back the other way.
 */
using System;

namespace PEMCSCControl
{
  public interface IPemController
  {
    void SetPemAmplitude( double amplitude );
  }

  public enum WavelengthUnit
  {
    nanometers,
    micrometers,
    oneOverCm
  }

  public enum RetardationUnit
  {
    wlFraction,
    radians,
    degrees
  }

  public class PEMAmplitudeCalculator
  {
    /// <summary>
    /// Example: 632.8 nm with 180 degrees gives a fraction of 0.5, so the amplitude is 632.8 * 0.5
    /// = 316.4 nm.
    /// </summary>
    public static double CalcAmplitude( double wavelengthVal, WavelengthUnit wlUnit, double retardationVal, RetardationUnit rUnit )
    {
      var wlNm = GetWavelengthNm( wavelengthVal, wlUnit );
      var fractionalRetardation = getRetardationFractionOfWavelength( retardationVal, rUnit );

      return GetAmplitude( wlNm, fractionalRetardation );
    }

    public static double GetAmplitude( double wavelengthNm, double retardationFraction ) { return wavelengthNm * retardationFraction; }

    public static double GetWavelengthNm( double wavelengthVal, WavelengthUnit fromUnit )
    {
      switch( fromUnit )
      {
        case WavelengthUnit.nanometers: return wavelengthVal;
        case WavelengthUnit.micrometers: return wavelengthVal * 1e3;
        // Wavenumber to wavelength: 15800 cm⁻¹ gives 1e7 / 15800 ≈ 632.9 nm, and an input of zero
        // yields infinity.
        case WavelengthUnit.oneOverCm: return 1e7 / wavelengthVal;
        // Enum values outside the three defined ones give 0, which makes the calculated amplitude
        // 0.
        default: return 0;
      }

    }


    public static double WavelengthNmToUnit( double wavelengthNm, WavelengthUnit toUnit )
    {
      switch( toUnit )
      {
        case WavelengthUnit.nanometers: return wavelengthNm;
        case WavelengthUnit.micrometers: return wavelengthNm / 1e3;
        case WavelengthUnit.oneOverCm: return 1e7 / wavelengthNm;
        default: return 0;
      }

    }

    public static double getRetardationFractionOfWavelength( double retardationVal, RetardationUnit fromUnit )
    {
      switch( fromUnit )
      {
        case RetardationUnit.wlFraction: return retardationVal;
        // One full wave is 2π radians or 360 degrees, so π radians and 180 degrees both give a
        // fraction of 0.5.
        case RetardationUnit.radians: return retardationVal / ( 2 * Math.PI );
        case RetardationUnit.degrees: return retardationVal / 360;
        default: return 0;
      }
    }

    public static double RetardationFractionToUnit( double retardationFraction, RetardationUnit toUnit )
    {
      switch( toUnit )
      {
        case RetardationUnit.wlFraction: return retardationFraction;
        case RetardationUnit.radians: return retardationFraction * 2 * Math.PI;
        case RetardationUnit.degrees: return retardationFraction * 360;
        default: return 0;
      }
    }
  }
}
