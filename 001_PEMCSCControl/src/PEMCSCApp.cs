/*
 * Drives a PEM controller over a serial line with text commands, and runs amplitude scans on a
 * background thread. Initialize opens and configures the port, checks the identity reply and
 * switches the device to PEM mode. Every command then goes through WriteSerialCmdReturnResponse,
 * which clears stale input, writes the command, waits and reads one reply line, and reports both
 * directions through MessageReceived. BeginScanAsync hands a PemStepper to a BackgroundWorker,
 * which calls back into SetPemAmplitude for each step. The pemStepper field is the shared state
 * that lets CancelAsyncScan reach the running scan.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO.Ports;
using System.Linq;

namespace PEMCSCControl
{
  /// <summary>
  /// Assembly-level attribute that carries a free-form build tag string; the parameterless form
  /// stores an empty tag.
  /// </summary>
  [AttributeUsage( AttributeTargets.Assembly )]
  public class AssemblyBuildTag : Attribute
  {
    public AssemblyBuildTag() : this( string.Empty ) { }
    public AssemblyBuildTag( string tag ) { BuildTag = tag; }

    public string BuildTag;
  }

  public class PEMCSCApp : IPemController
  {
    /// <summary>
    /// Property to set the serial port name.
    /// </summary>
    public string SerialPortName
    {
      // Reads and writes the shared settings object, so the name must be set before Initialize,
      // which opens this port.
      get { return settings.ComPort; }
      set { settings.ComPort = value; }
    }

    AppSettings settings = new AppSettings();

    SerialPort serialPort;

    PemStepper pemStepper;

    public void SetPEMAmplitude(double wavelengthVal, WavelengthUnit wlUnit, double retardationVal, RetardationUnit rUnit)
    {
      var amplitude = PEMAmplitudeCalculator.CalcAmplitude(wavelengthVal, wlUnit, retardationVal, rUnit);
      SetPemAmplitude(amplitude);
    }

    public double GetPemFrequency()
    {
      // first reset the CurrentCulture as I have problems with it being ""  (don't ask for details, can't
      // remember them, but I'm sure something's being lost during u/s..)
      var currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
      System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo( "en-US" );

      var cmd = ":MOD:FREQ?";
      var rxMsg = WriteSerialCmdReturnResponse( cmd );

      if( rxMsg != "" )
      {
        var splits = rxMsg.Split( new char[] { '(' } );
        double freq;
        if( splits.Length == 2 )
        {
          // Takes the text after '(' minus its final character, so a reply ending in "(50.1)"
          // yields 50.1. The culture is restored on both the success path and the NaN path.
          if( Double.TryParse( splits[1].Substring( 0, splits[1].Length - 1 ), out freq ) )
          {
            System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;

            return freq;
          }
        }
      }

      System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;

      // otherwise return a NaN
      return Double.NaN;
    }

    /// <param name="amplitude"> Amplitude of modulation in nanometers (surface to surface, SSPD) </param>
    public void SetPemAmplitude(double amplitude)
    {
      // One decimal place in invariant culture, so 316.44 is sent as ":MOD:AMP 316.4" with a dot
      // whatever the thread culture is.
      var cmd = string.Format( CultureInfo.InvariantCulture, ":MOD:AMP {0:F1}", amplitude );
      WriteSerialCmdReturnResponse( cmd );
    }

    bool CheckInitialized()
    {
      if (settings.ComPort == "")
        return false;

      return true;
    }

    string WriteSerialCmdReturnResponse(string cmd )
    {
            // clear buffer, log -> error -> return
            try
            {
                // Discards bytes left over from earlier exchanges so the line read below belongs
                // to this command.
                serialPort.ReadExisting();
            }
            catch ( Exception ex )
            {
                Console.WriteLine( ex.Message );
            }

      MessageReceived?.Invoke( this, new MessageEventArgs() { Msg = string.Format( "=> {0}", cmd ) } );

      // try to write the command
            try
            {
                serialPort.WriteLine( cmd );
            }
            catch ( Exception ex )
            {
                Console.WriteLine( ex.Message );
            }

      // Fixed one-second wait per command for the device to answer; during a scan it adds to the
      // step delay on every step.
      System.Threading.Thread.Sleep( 1000 );

      //// try to get response
      var rxMsg = TryGetResponse( false );
      if( rxMsg != "" )
        return string.Format( CultureInfo.InvariantCulture, rxMsg );

      //if there's no message, try again
      return TryGetResponse( true );
    }

        private string TryGetResponse(bool showError)
        {
            try
            {
                // ReadLine waits up to ReadTimeout (500 ms) for a "\n"-terminated line; a timeout
                // lands in the catch.
                string rxMsg = serialPort.ReadLine();
                MessageReceived?.Invoke(this, new MessageEventArgs() { Msg = string.Format("<= {0}", rxMsg) });

                return rxMsg;
            }
            catch (Exception ex)
            {
                if(showError)
                    MessageReceived?.Invoke(this, new MessageEventArgs() { Msg = "Serial timeout" });
                
                return "";
            }
        }

    public double UpperRetardanceLimit { get; private set; } = 5600; //nm
    public double GetUpperRetardanceLimitNm()
    {
      var cmd = ":CAL:AMP?";
      var rxMsg = WriteSerialCmdReturnResponse( cmd );

      //get string between ()
      var splits = rxMsg.Split( new char[] { '(' } );
      // Expects a reply of the form "...(lower,upper)". For example, "(100.5,5500)" parses to
      // 100.5 and 5500 and returns their sum, 5600.5. Any other shape throws with the raw reply.
      if( splits.Length == 2 )
      {
        splits = splits[1].Split( new char[] { ',' } );

        if( splits.Length == 2 )
        {
          var str2 = splits[1].TrimEnd( new char[] { ')' } );

          double upper, lower;
          if( double.TryParse( splits[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lower ) && double.TryParse( str2, NumberStyles.Float, CultureInfo.InvariantCulture, out upper ) )
            return lower + upper;
        }
      }

      throw new Exception( String.Format( "Cannot retrieve upper retardance limit: {0}", rxMsg ) );
    }

        public bool Initialize()
        {
            // Closing first lets Initialize be called again to switch to a different port.
            if (serialPort != null && serialPort.IsOpen)
                serialPort.Close();

            if (settings.ComPort == String.Empty)
                return false;


            // configure serial port with settings pinned in documentation 
            serialPort = new SerialPort(SerialPortName)
            {
                BaudRate = 115200,
                DataBits = 8,
                Handshake = Handshake.None,
                Parity = Parity.None,
                StopBits = StopBits.One,
                NewLine = "\n",
                ReadTimeout = 500,
                WriteTimeout = 1000
            };


            // IMPORTANT: DTR must be enable for arduino
            serialPort.DtrEnable = true;

            serialPort.Open();

            // clear any existing garbage
            serialPort.ReadExisting();

            // verify that we are communicating with the right device
            if (!WriteSerialCmdReturnResponse("*IDN?").Contains("Pelvilio PEM controller CSC V01"))
                throw new Exception("Invalid response from device");


            // make sure we're in PEM mode
            WriteSerialCmdReturnResponse(":SYS:PEMO 1");

            // ComPort is known to be non-empty here, so this returns true. A failed identity check
            // throws instead of returning false.
            return CheckInitialized();
        }

        public void Shutdown()
        {
            // disconnect device
            if(serialPort != null)
                serialPort.Close();
        }

        public async void BeginScanAsync(double startRetardNm, double stepDelaySec, double stepIncrNm, int stepCount)
        {
            // stepCount increments produce stepCount + 1 amplitudes, starting at startRetardNm.
            var steps = PemStepper.GenerateSteps( startRetardNm, stepIncrNm, stepCount );

            // Stored in the field so CancelAsyncScan and the completion handler can reach this
            // scan; a new scan replaces the reference to any earlier one.
            pemStepper = new PemStepper( this, stepDelaySec, steps );
            pemStepper.StepCompleted += PemStepper_StepCompleted;

            var bgWorker = new BackgroundWorker();
            bgWorker.DoWork += BgWorker_DoWork;
            bgWorker.RunWorkerCompleted += BgWorker_RunWorkerCompleted;
            // The stepper is passed as the worker argument so DoWork can echo it back as Result
            // for the completion check.
            bgWorker.RunWorkerAsync( pemStepper );
        }

        private void PemStepper_StepCompleted( object sender, PemStepper.StepCompleteEventArgs e )
        {
            var stepCount = ((PemStepper)sender).StepCount;
            // Runs on the worker thread, before each amplitude is sent. With 11 steps, step 3
            // reports (int)(3 / 11.0 * 100) = 27, and the last step reports 100.
            var progress = (int)( (double)e.stepIndex / stepCount * 100 );
            ScanProgressChanged?.Invoke( this, new ProgressChangedEventArgs( progress, String.Format( "Modulation Amplitude (nm): {0} (step {1} of {2})", e.retardationNm, e.stepIndex, stepCount) ) );
        }

        private void BgWorker_ProgressChanged( object sender, ProgressChangedEventArgs e )
        {
        }

        /// <summary>
        /// Clears the stepper, unless a later scan has replaced it, so a later cancel has no
        /// effect once the scan is over.
        /// </summary>
        private void BgWorker_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
        {
            // Error is tested first because reading Result throws when the worker failed.
            if( e.Error == null && e.Result == pemStepper )
                pemStepper = null;
            ScanCompleted?.Invoke( this, EventArgs.Empty );
        }

        private void BgWorker_DoWork( object sender, DoWorkEventArgs e )
        {
            // Set before the steps run; the stepper returns normally when cancelled, so Result is
            // still delivered.
            e.Result = e.Argument;
            ((PemStepper)e.Argument).RunPemSteps();
        }

        public void CancelAsyncScan()
        {
            // Only sets a flag. The stepper stops at its next check, after the current amplitude
            // command or delay, and nothing happens when no scan is stored.
            pemStepper?.Cancel();
        }

        public void Set1fReference()
        {
            // Selects the detection harmonic; Set2fReference differs only in the argument.
            var cmd = ":DET:HARMT 1";
            WriteSerialCmdReturnResponse( cmd );
        }

        public void Set2fReference()
        {
            var cmd = ":DET:HARMT 2";
            WriteSerialCmdReturnResponse( cmd );
        }

        public event EventHandler ScanCompleted;
        public event ProgressChangedEventHandler ScanProgressChanged;
        public event EventHandler<MessageEventArgs> MessageReceived;

        public class MessageEventArgs : EventArgs
        {
            public string Msg;
        }
    }
}
