/*
 * Steps a PEM controller through a list of amplitudes with a fixed pause between them. The run can
 * be stopped from another thread through a flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PEMCSCControl
{
  public class PemStepper
  {
    private readonly IPemController _controller;
    private readonly double _delaySecs;
    internal readonly double[] _steps;
    private bool cancel;

    public int StepCount { get { return _steps.Length; } }

    public PemStepper( IPemController controller, double delaySecs, double[] steps )
    {
      _controller = controller;
      _delaySecs = delaySecs;
      _steps = steps;
    }

    public void Cancel()
    {
      cancel = true;
    }

    public static double[] GenerateSteps( double startRetardNm, double stepIncrNm, int stepCount )
    {
      var steps = new List<double>();

      var currentStep = startRetardNm;
      // The inclusive bound gives stepCount + 1 values: start 100, increment 50 and count 2 yield
      // 100, 150, 200. A count of 0 gives just the start value, and a negative count gives an
      // empty array.
      for( var i = 0; i <= stepCount; i++ )
      {
        steps.Add( currentStep );
        currentStep = currentStep + stepIncrNm;
      }
      return steps.ToArray();
    }

    public void RunPemSteps()
    {
      // The flag is cleared at the start, so only a Cancel that arrives during the run stops it.
      cancel = false;
      // Seconds become whole milliseconds, truncated: 0.25 s gives 250 ms.
      var delayMs = (int)( _delaySecs * 1000 );
      var stepIndex = 1;

      foreach( var amplitude in _steps )
      {
        // Raised before the amplitude is sent, with a 1-based index.
        StepCompleted?.Invoke( this, new StepCompleteEventArgs() { stepIndex = stepIndex, retardationNm = amplitude } );

        _controller.SetPemAmplitude( amplitude );
        stepIndex++;

        if( cancel )
          break;

        System.Threading.Thread.Sleep( delayMs );

        if( cancel )
          break;
      }
    }

    public class StepCompleteEventArgs : EventArgs
    {
      public int stepIndex;
      public double retardationNm;
    }

    public event EventHandler<StepCompleteEventArgs> StepCompleted;
  }
}
