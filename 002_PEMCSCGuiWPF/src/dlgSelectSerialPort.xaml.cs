/*
 * Lets the user pick a serial port: the constructor takes the current port name, loading lists
 * ports that both the port-name API and WMI know, with their captions, and OK returns the chosen
 * name through PortName while Cancel leaves it as given.
 */
using System.Linq;
using System.Windows;
using System.IO.Ports;
using System.Management;

namespace PEMCSCGuiWPF
{
  /// <summary>
  /// Interaction logic for dlgSelectSerialPort.xaml
  /// </summary>
  public partial class dlgSelectSerialPort : Window
  {
    public string PortName { get; private set; }

    public dlgSelectSerialPort(string portName)
    {
      this.PortName = portName;
      InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      using (var searcher = new ManagementObjectSearcher("SELECT * FROM WIN32_SerialPort"))
      using (var results = searcher.Get())
      {
        var pnp = SerialPort.GetPortNames();
        var devices = results.Cast<ManagementBaseObject>().ToList();
        // Join keeps only names that match a WMI DeviceID, in the order GetPortNames returns them.
        var ports = pnp.Join(devices, n => n, p => p["DeviceID"].ToString(), (n, p) => new { portName = n, portDesc = (string)p["Caption"] }).ToList();
        // ToList above has already copied the captions, so the WMI objects can be disposed here.
        devices.ForEach(d => d.Dispose());
        int i = 0;
        int name_i = -1;
        foreach (var device in ports)
        {
          PEMCSCControl.SerialPortInfo s = new PEMCSCControl.SerialPortInfo() { PortName = device.portName, PortDescription = device.portDesc };
          if (this.PortName == device.portName)
            name_i = i;
          this.cmbSerialPorts.Items.Add(s);
          ++i;
        }

        // Stays -1, leaving nothing selected, when the passed-in port is not in the list.
        this.cmbSerialPorts.SelectedIndex = name_i;
      }
    }
    
    private void BtnOK_Click_1(object sender, RoutedEventArgs e)
    {
      if(this.cmbSerialPorts.SelectedIndex > -1)
        this.PortName = ((PEMCSCControl.SerialPortInfo)this.cmbSerialPorts.SelectedItem).PortName;
      this.DialogResult = true;
    }

    private void BtnCancel_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = false;
    }

    
  }
}
