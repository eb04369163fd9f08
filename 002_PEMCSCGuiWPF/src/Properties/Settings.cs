/*
 * Gives the generated user-settings class an explicit empty public constructor.
 */
namespace PEMCSCGuiWPF.Properties {
    internal sealed partial class Settings {
        
        public Settings() {
        }
    }
}
