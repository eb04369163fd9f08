// Stand-in for the NumericUpDown control of the TAlex.WPF.Controls library, which no registry here
// serves. It holds only what PEMCSCGuiWPF uses: a text box that shows Value with DecimalPlaces
// decimals and takes a typed value, buttons that step Value up and down by Increment, Value kept
// within Minimum..Maximum, and ValueChanged on every change of Value.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TAlex.WPF.Controls
{
  public class NumericUpDown : UserControl
  {
    readonly TextBox textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
    decimal value;
    decimal minimum;
    decimal maximum = 100;
    int decimalPlaces;

    public NumericUpDown()
    {
      var up = new RepeatButton { Content = "\u25B2", FontSize = 7 };
      var down = new RepeatButton { Content = "\u25BC", FontSize = 7 };
      up.Click += ( s, e ) => Step( Increment );
      down.Click += ( s, e ) => Step( -Increment );
      var buttons = new UniformGrid { Rows = 2, Columns = 1, Children = { up, down } };
      DockPanel.SetDock( buttons, Dock.Right );
      Content = new DockPanel { Children = { buttons, textBox } };

      textBox.LostFocus += ( s, e ) => Commit();
      textBox.PreviewKeyDown += ( s, e ) =>
      {
        if( e.Key == Key.Enter ) Commit();
        else if( e.Key == Key.Up ) Step( Increment );
        else if( e.Key == Key.Down ) Step( -Increment );
      };
      ShowValue();
    }

    public event RoutedPropertyChangedEventHandler<decimal> ValueChanged;

    /// <summary>
    /// Always within Minimum..Maximum; where Maximum lies below Minimum, Minimum wins.
    /// </summary>
    public decimal Value
    {
      get { return value; }
      set
      {
        var oldValue = this.value;
        this.value = Math.Max( minimum, Math.Min( maximum, value ) );
        ShowValue();
        if( this.value != oldValue )
          ValueChanged?.Invoke( this, new RoutedPropertyChangedEventArgs<decimal>( oldValue, this.value ) );
      }
    }

    public decimal Minimum
    {
      get { return minimum; }
      set { minimum = value; Value = this.value; }
    }

    public decimal Maximum
    {
      get { return maximum; }
      set { maximum = value; Value = this.value; }
    }

    public decimal Increment { get; set; } = 1;

    public int DecimalPlaces
    {
      get { return decimalPlaces; }
      set { decimalPlaces = value; ShowValue(); }
    }

    void ShowValue()
    {
      textBox.Text = value.ToString( "F" + decimalPlaces, CultureInfo.CurrentCulture );
    }

    void Commit()
    {
      decimal typed;
      if( decimal.TryParse( textBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out typed ) )
        Value = typed;
      else
        ShowValue();
    }

    void Step( decimal by )
    {
      Commit();
      Value += by;
    }
  }
}
