/*
 * Modal about box: its button sets DialogResult to true, which closes the window, and the version
 * label is filled in when it is initialized.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using PEMCSCControl;

namespace PEMCSCGuiWPF {
  /// <summary>
  /// Interaction logic for dlgAboutWindow.xaml
  /// </summary>
  public partial class dlgAboutWindow : Window
  {
    public dlgAboutWindow()
    {
      InitializeComponent();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = true;
    }

    private void LblVersion_Initialized(object sender, EventArgs e)
    {
      var asm = System.Reflection.Assembly.GetExecutingAssembly();
      var fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(asm.Location);
      // When the assembly has no AssemblyBuildTag attribute, one built from "x" is used so the
      // label still gets a tag.
      var bldTag = asm.GetCustomAttributes(typeof(AssemblyBuildTag), false).Cast<AssemblyBuildTag>().FirstOrDefault() ?? new AssemblyBuildTag("x");

      lblVersion.Content = "Version: " + fvi.FileVersion + "__" + bldTag.BuildTag;
    }
  }
}
