/*
 * Switches the app between light and dark resources: App holds the current skin statically, sets
 * it at startup from the UseDarkSkin setting, and ChangeSkin has each SkinResourceDictionary load
 * the URI for that skin.
 */
using System;
using System.Windows;

namespace PEMCSCGuiWPF
{
  public class SkinResourceDictionary : ResourceDictionary
  {
    private Uri _lightSource;
    public Uri LightSource
    {
      get
      {
        return _lightSource;
      }
      set
      {
        _lightSource = value;
        UpdateSource();
      }
    }
    private Uri _darkSource;
    public Uri DarkSource
    {
      get
      {
        return _darkSource;
      }
      set
      {
        _darkSource = value;
        UpdateSource();
      }
    }
    public void UpdateSource()
    {
      Uri source = App.Skin ==  Skin.Light ? LightSource : DarkSource;
      // Nothing is loaded while the current skin's URI is still null, and an unchanged Source is
      // not reassigned.
      if (source != null && Source != source)
      {
        Source = source;
      }
    }
  }

  public partial class App : Application
  {
    public static Skin Skin { get; set; }

    protected override void OnStartup(StartupEventArgs e)
    {
      base.OnStartup(e);

      this.ChangeSkin(PEMCSCGuiWPF.Properties.Settings.Default.UseDarkSkin ? Skin.Dark : Skin.Light);
    }

    public void ChangeSkin(Skin newSkin)
    {
      Skin = newSkin;

      foreach (var dictionary in Resources.MergedDictionaries)
      {
        if (dictionary is SkinResourceDictionary skinDictionary)
        {
          skinDictionary.UpdateSource();
        }
        else
        {
          // Other merged dictionaries get their own Source assigned again so they reload under the
          // new skin.
          dictionary.Source = dictionary.Source;
        }
      }
    }
  }
}
