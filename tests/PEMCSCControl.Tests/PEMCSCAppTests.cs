/*
 * Drives PEMCSCApp over a serial line and checks both results and the message log, where each sent
 * command appears as "=> " and each reply as "<= ". Every test but ErrorPaths first connects,
 * which logs the identity query and the PEM mode switch. xUnit builds a new instance per test, so
 * app and log start empty, and Dispose shuts the app down.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using PEMCSCControl;
using Xunit;

namespace PEMCSCControl.Tests
{
  /// <summary>
  /// Runs PEMCSCApp against the PEM controller stand-in on the line at PEM_LINE, and against an
  /// echoing line at PEM_ECHO_LINE, which the README's test command starts. One class, so that
  /// no two tests use a line at once.
  /// </summary>
  public class PEMCSCAppTests : IDisposable
  {
    readonly PEMCSCApp app = new PEMCSCApp();
    readonly ConcurrentQueue<string> log = new ConcurrentQueue<string>();

    public PEMCSCAppTests()
    {
      app.MessageReceived += ( s, e ) => log.Enqueue( e.Msg );
    }

    public void Dispose() { app.Shutdown(); }

    void Connect()
    {
      app.SerialPortName = Environment.GetEnvironmentVariable( "PEM_LINE" );
      Assert.True( app.Initialize() );
    }

    List<string> AmplitudesHeld() { return log.Where( m => m.StartsWith( "<= AMP " ) ).Select( m => m.Substring( 7 ) ).ToList(); }

    [Fact]
    public void ConnectChecksIdentityAndSetsPemMode()
    {
      Connect();
      Assert.Equal( new[] { "=> *IDN?", "<= Pelvilio PEM controller CSC V01", "=> :SYS:PEMO 1", "<= PEMO 1" }, log );
      app.Shutdown();
      // Once shut down, a frequency read gives NaN rather than a value.
      Assert.Equal( double.NaN, app.GetPemFrequency() );
    }

    [Fact]
    public void AmplitudeReachesTheDeviceInNmWithOneDecimal()
    {
      Connect();
      // 15800 cm⁻¹ is 632.911 nm and π/2 radians a quarter wave, giving 158.2278 nm, sent with one
      // decimal as 158.2; the command is the next-to-last entry, before its reply.
      app.SetPEMAmplitude( 15800, WavelengthUnit.oneOverCm, Math.PI / 2, RetardationUnit.radians );
      Assert.Equal( "=> :MOD:AMP 158.2", log.Reverse().ElementAt( 1 ) );
      Assert.Equal( new[] { "158.2" }, AmplitudesHeld() );
    }

    [Fact]
    public void FrequencyIsReadWhateverTheCulture()
    {
      Connect();
      var saved = Thread.CurrentThread.CurrentCulture;
      var german = new CultureInfo( "de-DE" );
      Thread.CurrentThread.CurrentCulture = german;
      try
      {
        Assert.Equal( 50012.5, app.GetPemFrequency() );
        Assert.Same( german, Thread.CurrentThread.CurrentCulture );
      }
      finally { Thread.CurrentThread.CurrentCulture = saved; }
    }

    [Fact]
    public void UpperLimitIsLowerPlusUpperCalibration()
    {
      Connect();
      Assert.Equal( 5400, app.GetUpperRetardanceLimitNm() );
    }

    [Fact]
    public void ReferenceSwitchesBetween1fAnd2f()
    {
      Connect();
      app.Set1fReference();
      Assert.Equal( "<= HARMT 1", log.Last() );
      app.Set2fReference();
      Assert.Equal( "<= HARMT 2", log.Last() );
    }

    [Fact]
    public void ScanSendsEachStepReportsProgressAndCompletes()
    {
      Connect();
      var progress = new ConcurrentQueue<ProgressChangedEventArgs>();
      var completed = new ManualResetEventSlim();
      app.ScanProgressChanged += ( s, e ) => progress.Enqueue( e );
      app.ScanCompleted += ( s, e ) => completed.Set();

      // Four amplitudes from 500 in steps of 10, so progress moves by a quarter per step.
      app.BeginScanAsync( 500, 0, 10, 3 );

      Assert.True( completed.Wait( TimeSpan.FromSeconds( 30 ) ) );
      Assert.Equal( new[] { "500", "510", "520", "530" }, AmplitudesHeld() );
      Assert.Equal( new[] { 25, 50, 75, 100 }, progress.Select( p => p.ProgressPercentage ) );
      Assert.Equal( "Modulation Amplitude (nm): 530 (step 4 of 4)", progress.Last().UserState );
    }

    [Fact]
    public void CancelStopsAScanEarlyAndItStillCompletes()
    {
      Connect();
      var started = new ManualResetEventSlim();
      var completed = new ManualResetEventSlim();
      app.ScanProgressChanged += ( s, e ) => started.Set();
      app.ScanCompleted += ( s, e ) => completed.Set();

      app.BeginScanAsync( 500, 0.5, 10, 20 );
      Assert.True( started.Wait( TimeSpan.FromSeconds( 10 ) ) );
      // Cancelling right after the first progress report must still raise ScanCompleted, with only
      // one or two of the amplitudes sent.
      app.CancelAsyncScan();

      Assert.True( completed.Wait( TimeSpan.FromSeconds( 10 ) ) );
      Assert.InRange( AmplitudesHeld().Count, 1, 2 );
    }

    [Fact]
    public void ErrorPaths()
    {
      // No port name: nothing is opened, and a read gives no answer.
      app.SerialPortName = "";
      Assert.False( app.Initialize() );
      Assert.Empty( log );
      Assert.Equal( double.NaN, app.GetPemFrequency() );
      // The failed read itself logs "Serial timeout".
      Assert.Equal( "Serial timeout", log.Last() );

      // A line whose other end only echoes is not the PEM controller.
      app.SerialPortName = Environment.GetEnvironmentVariable( "PEM_ECHO_LINE" );
      // The echo returns "*IDN?" instead of an identity, so Initialize throws; the calibration
      // query then gets its own text back, which the message quotes.
      Assert.Equal( "Invalid response from device", Assert.Throws<Exception>( () => app.Initialize() ).Message );
      Assert.Equal( double.NaN, app.GetPemFrequency() );
      Assert.Equal( "Cannot retrieve upper retardance limit: :CAL:AMP?", Assert.Throws<Exception>( () => app.GetUpperRetardanceLimitNm() ).Message );
    }
  }
}
