/*
 * Pairs a serial port name with a description, shown as "name - description".
 */
namespace PEMCSCControl
{
  public class SerialPortInfo
  {
    public string PortName;
    public string PortDescription;

    public override string ToString() {
      return PortName + " - " + PortDescription;
    }
  }
}
