/*
 * Holds the configured serial port name that PEMCSCApp reads and writes.
 */
namespace PEMCSCControl {
    public class AppSettings {
        public string ComPort { get; set; }
    }
}
