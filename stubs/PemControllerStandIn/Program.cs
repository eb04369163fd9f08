// Stand-in for the PEM controller device on the serial line. It is not the device's firmware:
// it answers, on stdin and stdout, the commands that PEMCSCApp sends, one reply line ending in
// "\n" per command line, and holds the values that were set.
// Usage: PemControllerStandIn [--freq HZ] [--cal LOWER,UPPER]
using System;
using System.Globalization;

var inv = CultureInfo.InvariantCulture;
var frequency = 50012.5;
var calibration = "100,5300";
for( var i = 0; i + 1 < args.Length; i += 2 )
{
  if( args[i] == "--freq" ) frequency = double.Parse( args[i + 1], inv );
  else if( args[i] == "--cal" ) calibration = args[i + 1];
}

var pemMode = 0;
var amplitude = 0.0;
var harmonic = 1;
string line;
while( ( line = Console.In.ReadLine() ) != null )
{
  line = line.Trim();
  var parts = line.Split( ' ', 2 );
  var arg = parts.Length == 2 ? parts[1] : "";
  string reply;
  switch( parts[0] )
  {
    case "*IDN?": reply = "Pelvilio PEM controller CSC V01"; break;
    case ":SYS:PEMO" when arg == "0" || arg == "1": pemMode = int.Parse( arg ); reply = "PEMO " + pemMode; break;
    case ":MOD:AMP" when double.TryParse( arg, NumberStyles.Float, inv, out var nm ) && nm >= 0: amplitude = nm; reply = "AMP " + amplitude.ToString( inv ); break;
    case ":DET:HARMT" when arg == "1" || arg == "2": harmonic = int.Parse( arg ); reply = "HARMT " + harmonic; break;
    case ":MOD:FREQ?": reply = "FREQ Hz (" + frequency.ToString( inv ) + ")"; break;
    case ":CAL:AMP?": reply = "(" + calibration + ")"; break;
    default: reply = "ERR " + line; break;
  }
  Console.Out.Write( reply + "\n" );
  Console.Out.Flush();
}
