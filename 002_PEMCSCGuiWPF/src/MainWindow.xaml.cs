/*
 * Drives the main window that sets a PEMCSCApp's amplitude from a wavelength and a retardation,
 * each shown in a unit the user picks, and that runs stepped scans. The constructor restores the
 * saved units and values. Window_ContentRendered then measures the panel sizes, connects to the
 * device and enables the controls. Only after that do value changes reach the device, because
 * UpdatePEMValue is gated on the enabled flag. Almost every user change is saved to
 * Properties.Settings at once. scanSettings is kept in step with the up-downs, and a running scan
 * is tracked by scanInProgress until the app raises ScanCompleted.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Threading;
using System.Diagnostics.Eventing.Reader;
using PEMCSCControl;

namespace PEMCSCGuiWPF
{
    /// <summary>
    /// Colour theme choice; App.Skin holds the current one and ChangeThemeMenuItem_Click flips
    /// between the two values.
    /// </summary>
    public enum Skin
    {
        Light,
        Dark
    };

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Device link; its SerialPortName is set before TryInitializeApp calls Initialize, and its
        /// events are wired in the constructor and Window_Loaded.
        /// </summary>
        PEMCSCApp app = new PEMCSCApp();
        /// <summary>
        /// Start and end wavelengths in nm, retardation as a fraction of a wavelength, and step
        /// size, count and delay for the next scan; kept in step with the up-downs once
        /// guiInitialized is true.
        /// </summary>
        ScanSettings scanSettings = new ScanSettings();
        /// <summary>
        /// Unit the wavelength up-down currently shows. The selection handler reads it to convert
        /// from the old unit, because by then SelectedIndex already holds the new one.
        /// </summary>
        WavelengthUnit activeWavelengthUnit;
        RetardationUnit activeRetardationUnit;
        /// <summary>
        /// Window width without the scan panel and height without the debug panel, measured after
        /// the first render and used by ShowHideExtraPanels.
        /// </summary>
        double baseWidth;
        double baseHeight;
        /// <summary>
        /// Fixed window height used when the scan panel is shown without the debug panel.
        /// </summary>
        double scanPanelHeight = 435;

        bool guiInitialized = false; //true once the window has been rendered
        /// <summary>
        /// Gates UpdatePEMValue: false until the window is rendered, during a scan, and briefly
        /// while unit limits change, so no amplitude is sent at those times.
        /// </summary>
        bool enabled = false;
        /// <summary>
        /// Makes BtnScan_Click cancel instead of start; cleared only in App_ScanCompleted.
        /// </summary>
        bool scanInProgress = false;

        bool _blue = true;

        public MainWindow()
        {
            // Read before anything can fire the up-downs' ValueChanged handlers, which save the
            // current value over these two settings.
            decimal initWl = Properties.Settings.Default.defaultWavelength;
            decimal initRet = Properties.Settings.Default.defaultRetSetting;
            InitializeComponent();            
            // Item order must match the numeric order of WavelengthUnit and RetardationUnit,
            // because SelectedIndex is cast straight to those enums throughout.
            comboWavelengthUnit.ItemsSource = new string[] { "nm", "μm", "1/cm" };
            comboBoxRetardUnit.ItemsSource = new string[] { "λ", "rad", "°" };
            app.SerialPortName = Properties.Settings.Default.ComPort;
            // The ScanCompleted handler touches controls directly, so it relies on being raised on
            // the GUI thread; progress is marshalled by its own handler.
            app.ScanCompleted += App_ScanCompleted;
            app.ScanProgressChanged += App_ScanProgressChanged;
            UpdateUnitSettings();
            // Assigned once the saved units' limits are in place, so they are not clamped
            // against the limits in MainWindow.xaml.
            wavelengthUpDown.Value = initWl;
            retardationUpDown.Value = initRet;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Wired here rather than in the constructor, so messages raised before Loaded do not
            // appear in the log.
            app.MessageReceived += App_MessageReceived;
            // Menu text names the theme a click will switch to.
            changeThemeMenuItem.Header = App.Skin == Skin.Light ? "Use Dark Theme" : "Use Light Theme";
        }

        private void UpdateUnitSettings()
        {
            // The active units are set before SelectedIndex changes. The selection handlers
            // convert from the active unit, so the value shown converts to itself and is not
            // rescaled. The constructor assigns the saved values after this.
            activeWavelengthUnit = Properties.Settings.Default.activeWavelengthUnit;
            activeRetardationUnit = Properties.Settings.Default.activeRetardationUnit;

            switch (this.activeWavelengthUnit)
            {
                case WavelengthUnit.nanometers: comboWavelengthUnit.SelectedIndex = 0; break;
                case WavelengthUnit.micrometers: comboWavelengthUnit.SelectedIndex = 1; break;
                case WavelengthUnit.oneOverCm: comboWavelengthUnit.SelectedIndex = 2; break;
            }

            switch (this.activeRetardationUnit)
            {
                case RetardationUnit.wlFraction: comboBoxRetardUnit.SelectedIndex = 0; break;
                case RetardationUnit.radians: comboBoxRetardUnit.SelectedIndex = 1; break;
                case RetardationUnit.degrees: comboBoxRetardUnit.SelectedIndex = 2; break;
            }
        }

        /// <summary>
        /// Loads the step settings from saved settings, and takes the start wavelength and
        /// retardation from the up-downs converted to nm and a wavelength fraction.
        /// </summary>
        private void UpdateScanSettings()
        {
            // For example 0.633 μm gives 633 nm, and 180° gives a fraction of 0.5.
            scanSettings.StartWavelength =
                PEMAmplitudeCalculator.GetWavelengthNm((double)wavelengthUpDown.Value,
                                                 (WavelengthUnit)comboWavelengthUnit.SelectedIndex);
            scanSettings.RetardationFraction =
                PEMAmplitudeCalculator.getRetardationFractionOfWavelength((double)retardationUpDown.Value,
                                                       (RetardationUnit)comboBoxRetardUnit.SelectedIndex);
            scanSettings.StepDelaySec = Properties.Settings.Default.ScanStepDelaySecs;
            scanSettings.StepIncrNm = Properties.Settings.Default.ScanStepIncrementNm;
            scanSettings.StepCount = Properties.Settings.Default.ScanStepCount;
        }

        /// <summary>
        /// Setting the step up-downs fires their ValueChanged handlers, which write the values back
        /// into scanSettings.
        /// </summary>
        private void scanSettingsToControls()
        {
            updnStepIncrement.Value = (decimal)scanSettings.StepIncrNm;
            updnStepCount.Value = scanSettings.StepCount;
            updnStepDelay.Value = (decimal)scanSettings.StepDelaySec;
            UpdateEndWavelen();
        }

        /// <summary>
        /// Reads every scan field from the controls, so any value an up-down adjusted ends up in
        /// scanSettings. Does nothing until the window has rendered, so value changes during
        /// construction leave scanSettings alone.
        /// </summary>
        private void controlsToScanSettings()
        {
            if (!guiInitialized)
                return;

            scanSettings.StartWavelength =
                PEMAmplitudeCalculator.GetWavelengthNm((double)wavelengthUpDown.Value,
                                                 (WavelengthUnit)comboWavelengthUnit.SelectedIndex);
            scanSettings.RetardationFraction =
                PEMAmplitudeCalculator.getRetardationFractionOfWavelength((double)retardationUpDown.Value,
                                                       (RetardationUnit)comboBoxRetardUnit.SelectedIndex);
            scanSettings.StepIncrNm = (double)updnStepIncrement.Value;
            // The cast drops any fraction from the decimal up-down.
            scanSettings.StepCount = (int)updnStepCount.Value;
            scanSettings.StepDelaySec = (double)updnStepDelay.Value;
            UpdateEndWavelen();
        }

        /// <summary>
        /// End is start plus count times step, e.g. 633 + 10 × 20 = 833 nm with the default
        /// settings; the label also shows the retardation fraction to two decimals.
        /// </summary>
        private void UpdateEndWavelen()
        {
            if (!guiInitialized)
                return;
            scanSettings.EndWavelength = scanSettings.StartWavelength + scanSettings.StepCount * scanSettings.StepIncrNm;
            lblEndWavelen.Content = String.Format("{0:0.00} nm @ {1:0.00}",
                                                  scanSettings.EndWavelength,
                                                  scanSettings.RetardationFraction);
        }

        /// <summary>
        /// Returns Initialize's result, or false after showing the exception's message, so callers
        /// need not catch.
        /// </summary>
        private bool TryInitializeApp()
        {
            try
            {
                return app.Initialize();
                
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error initializing", MessageBoxButton.OK);
                return false;
            }
        }
        /// <summary>
        /// Records the flag for UpdatePEMValue and locks or unlocks the menu, main grid and step
        /// up-downs together.
        /// </summary>
        private void SetEnabled(bool isEnabled)
        {
            this.enabled = isEnabled;
            mainMenu.IsEnabled = isEnabled;
            gridMain.IsEnabled = isEnabled;
            updnStepIncrement.IsEnabled = isEnabled;
            updnStepCount.IsEnabled = isEnabled;
            updnStepDelay.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Runs after the first render, when ActualWidth and ActualHeight hold real sizes; the
        /// steps below depend on their order.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Calculate the size of the window when the scan panel appears and disappears. 
            baseWidth = ActualWidth - gridScan.ActualWidth;
            // This must now be run after the window has been rendered
            baseHeight = ActualHeight - gridDebug.ActualHeight;

            // Setting IsChecked in code does not raise Click, so the saved panel state is applied
            // explicitly next.
            showDebugPanelMenuItem.IsChecked = Properties.Settings.Default.ShowDebugPanel;
            showScanPanelMenuItem.IsChecked = Properties.Settings.Default.ShowScanPanel;
            ShowHideExtraPanels(Properties.Settings.Default.ShowDebugPanel, Properties.Settings.Default.ShowScanPanel);

            // Set before the scan setup below, whose end-wavelength code returns early while this
            // is false.
            guiInitialized = true;

            // A port is requested only when none is stored; if a stored port fails, only the error
            // box from TryInitializeApp is shown.
            if (!TryInitializeApp() && app.SerialPortName == String.Empty)
            {
                var dlg = new dlgSelectSerialPort("");
                if (dlg.ShowDialog() == true)
                {
                    app.SerialPortName = dlg.PortName;
                    Properties.Settings.Default.ComPort = dlg.PortName;
                    Properties.Settings.Default.Save();
                    // The result of this second attempt is not checked.
                    TryInitializeApp();
                }
            }

            //Need to do this after guiInitialized is true - they use GUI controls to calculate end wavelength, so we're only
            //able to do it after the controls are initialized
            UpdateScanSettings();
            scanSettingsToControls();
            // Reads the values back after the step up-downs have taken them, and computes the end
            // wavelength.
            controlsToScanSettings();

            // guiInitialized is true here, so the window is enabled whatever TryInitializeApp
            // returned, and the first amplitude is sent next.
            SetEnabled(guiInitialized);
            UpdatePEMValue();
        }

        private void App_MessageReceived(object sender, PEMCSCControl.PEMCSCApp.MessageEventArgs e)
        {
            AddMessageToLog(e.Msg);
        }

        private void AddMessageToLog(String msg)
        {
            //This is necessary since it can fire on the serial port thread (a non-gui-safe)
            if (!this.Dispatcher.CheckAccess())
            {
                // Invoke is synchronous, so the calling thread waits until the line is appended;
                // the recursive call then passes the CheckAccess test.
                this.Dispatcher.Invoke(new Action(() => { AddMessageToLog(msg); } ) );
                return;
            }
            textSerialLog.AppendText(msg + "\r\n");
            textSerialLog.ScrollToEnd();
        }
        
        /// <summary>
        /// Sends the current wavelength and retardation with their displayed units; nothing is sent
        /// while enabled is false.
        /// </summary>
        private void UpdatePEMValue()
        {
            if (!this.enabled)
                return;

            WavelengthUnit wlUnit = (WavelengthUnit)comboWavelengthUnit.SelectedIndex;
            RetardationUnit retUnit = (RetardationUnit)comboBoxRetardUnit.SelectedIndex;
            app.SetPEMAmplitude((double)wavelengthUpDown.Value, wlUnit, (double)retardationUpDown.Value, retUnit);
        }

        /// <summary>
        /// enabled is cleared while the maximum changes, so a value change caused by the new limit
        /// does not reach the device; the previous state is restored afterwards.
        /// </summary>
        private void SetRetardanceLimits(RetardationUnit newUnit)
        {
            var isEnabled = this.enabled;
            this.enabled = false;

            switch (newUnit)
            {
                case RetardationUnit.wlFraction:
                    retardationUpDown.Maximum = 1;
                    break;
                case RetardationUnit.radians:
                    // 2π rad, the same single wavelength as 1 λ and 360°.
                    retardationUpDown.Maximum = 6.28318530717959M;
                    break;
                case RetardationUnit.degrees:
                    retardationUpDown.Maximum = 360;
                    break;
            }
            this.enabled = isEnabled;
        }

        /// <summary>
        /// Uses the same guard as SetRetardanceLimits, and also sets the step size and shown
        /// decimals for each unit.
        /// </summary>
        private void SetWavelengthLimits(WavelengthUnit newUnit)
        {
            var isEnabled = this.enabled;
            this.enabled = false;
            switch (newUnit)
            {
                case WavelengthUnit.nanometers:
                    wavelengthUpDown.Maximum = 30000;
                    wavelengthUpDown.Minimum = 100;
                    wavelengthUpDown.Increment = 1;                    
                    wavelengthUpDown.DecimalPlaces = 2;
                    break;
                case WavelengthUnit.micrometers:
                    wavelengthUpDown.Maximum = 30;
                    wavelengthUpDown.Minimum = 0.1M;
                    wavelengthUpDown.Increment = 0.01M;
                    wavelengthUpDown.DecimalPlaces = 3;
                    break;
                case WavelengthUnit.oneOverCm:
                    wavelengthUpDown.Maximum = 100000;
                    wavelengthUpDown.Minimum = 333.32222259258M;
                    wavelengthUpDown.Increment = 1;
                    wavelengthUpDown.DecimalPlaces = 2;
                    break;
            }
            this.enabled = isEnabled;
        }

        /// <summary>
        /// Converts through a wavelength fraction, e.g. 0.5 λ becomes π rad or 180°. The limits
        /// change before the new value is set, so the value fits the new unit's range. The Value
        /// assignment fires RetardationUpDown_ValueChanged, which saves and sends it.
        /// </summary>
        private void ComboBoxRetardUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Convert current value from the old ret unit to the new ret unit
            RetardationUnit oldRetUnit = activeRetardationUnit;
            double retFraction = PEMAmplitudeCalculator.getRetardationFractionOfWavelength(
                                    (double)retardationUpDown.Value, oldRetUnit);
            this.activeRetardationUnit = (RetardationUnit)comboBoxRetardUnit.SelectedIndex;
            
            Properties.Settings.Default.activeRetardationUnit = activeRetardationUnit;
            Properties.Settings.Default.Save();
            SetRetardanceLimits(this.activeRetardationUnit);
            double newValue = PEMAmplitudeCalculator.RetardationFractionToUnit(retFraction, this.activeRetardationUnit);
            retardationUpDown.Value = (decimal)newValue;
        }

        /// <summary>
        /// Converts through nm, e.g. 633 nm becomes 0.633 μm. That value lies outside the nm range
        /// of 100–30000, so the new unit's limits are set before the value. The Value assignment
        /// then saves and sends the wavelength through WavelengthUpDown_ValueChanged.
        /// </summary>
        private void ComboWavelengthUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Convert current value from the old wavelength unit to the new wavelength unit
            WavelengthUnit oldWlUnit = this.activeWavelengthUnit;
            double wlNm = PEMAmplitudeCalculator.GetWavelengthNm(
                                    (double)this.wavelengthUpDown.Value, oldWlUnit);
            this.activeWavelengthUnit = (WavelengthUnit)comboWavelengthUnit.SelectedIndex;

            Properties.Settings.Default.activeWavelengthUnit = activeWavelengthUnit;
            Properties.Settings.Default.Save();
            SetWavelengthLimits(this.activeWavelengthUnit);
            double newValue = PEMAmplitudeCalculator.WavelengthNmToUnit(wlNm, this.activeWavelengthUnit);
            this.wavelengthUpDown.Value = (decimal)newValue;
        }

        /// <summary>
        /// Shows or collapses each panel and resizes the window from the measured base size, e.g.
        /// with both panels shown, the scan panel's width and the debug panel's height are added.
        /// </summary>
        private void ShowHideExtraPanels(bool showDebug, bool showScan)
        {
            this.gridDebug.Visibility = showDebug
                                                ? Visibility.Visible
                                                : Visibility.Collapsed;
            this.gridScan.Visibility = showScan
                                                ? Visibility.Visible
                                                : Visibility.Collapsed;
            if (showScan)
            {
                Width = baseWidth + gridScan.ActualWidth;
            }
            else
            {
                Width = baseWidth;
            }

            if (showDebug)
            {
                Height = baseHeight + gridDebug.ActualHeight;
            }
            else if (showScan)   //Close debug, reopen scan
            {
                // The scan panel alone gets a fixed height rather than one derived from
                // baseHeight.
                Height = scanPanelHeight;
            }
            else   //Close debug and close scan
            {
                Height = baseHeight;
            }
        }

        private void ShowScanPanelMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Passes both menu states, since either panel's visibility affects the window height.
            ShowHideExtraPanels(showDebugPanelMenuItem.IsChecked, showScanPanelMenuItem.IsChecked);
            Properties.Settings.Default.ShowScanPanel = showScanPanelMenuItem.IsChecked;
            Properties.Settings.Default.Save();
        }

        private void ShowDebugPanelMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ShowHideExtraPanels(showDebugPanelMenuItem.IsChecked, showScanPanelMenuItem.IsChecked);
            Properties.Settings.Default.ShowDebugPanel = showDebugPanelMenuItem.IsChecked;
            Properties.Settings.Default.Save();
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new dlgAboutWindow();
            dlg.ShowDialog();
        }

        /// <summary>
        /// The new name is stored on app and saved; Initialize is not called again here.
        /// </summary>
        private void MnuSerialPort_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new dlgSelectSerialPort(app.SerialPortName);
            if (dlg.ShowDialog() == true)
            {
                app.SerialPortName = dlg.PortName;
                Properties.Settings.Default.ComPort = dlg.PortName;
                Properties.Settings.Default.Save();
            }
        }

        private void MnuExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Flips the skin through App, then stores the result as a bool so startup can restore it.
        /// </summary>
        private void ChangeThemeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).ChangeSkin(App.Skin == Skin.Dark ? Skin.Light : Skin.Dark);            
            Properties.Settings.Default.UseDarkSkin = (App.Skin == Skin.Dark);
            Properties.Settings.Default.Save();
            changeThemeMenuItem.Header = App.Skin == Skin.Light ? "Use Dark Theme" : "Use Light Theme";
        }

        /// <summary>
        /// The same button starts or cancels; a cancel leaves resetting the busy state to
        /// App_ScanCompleted.
        /// </summary>
        private void BtnScan_Click(object sender, RoutedEventArgs e)
        {
            //Must run with the GUI thread
            if (scanInProgress)
            {
                app.CancelAsyncScan();
                return;
            }
            // Retardation in nm is wavelength times fraction, e.g. 633 × 0.5 = 316.5 nm at the
            // start, and a 20 nm step at 0.5 gives 10 nm per step; the scan is given in
            // retardation nm, not wavelength.
            double startRetardNmAtWlStart = scanSettings.StartWavelength * scanSettings.RetardationFraction;
            double retardNmIncrement = scanSettings.StepIncrNm * scanSettings.RetardationFraction;

            app.BeginScanAsync(startRetardNm:             startRetardNmAtWlStart,
                               stepDelaySec:              scanSettings.StepDelaySec,
                               stepIncrNm:                retardNmIncrement,
                               stepCount:                 scanSettings.StepCount);
            // Locks the controls so wavelength changes cannot send amplitudes mid-scan.
            SetEnabled(false);
            this.btnScan.Content = "Cancel Scan";
            scanProgressBar.Visibility = Visibility.Visible;
            lblScanStatus.Visibility = Visibility.Visible;
            scanInProgress = true;
        }
        
        private void App_ScanProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Marshals to the GUI thread; UserState must be a string or null, or the cast throws.
            this.Dispatcher.Invoke(new Action(() => { ChangeProgressIndicators(
                e.ProgressPercentage, (string) e.UserState); }));
        }

        private void ChangeProgressIndicators(int percent, string status)
        {
            this.scanProgressBar.Value = percent;
            this.lblScanStatus.Content = status; 
        }

        private void App_ScanCompleted(object sender, EventArgs e)
        {
            //This also needs to run with the GUI thread, but this event happens in the context
            //of the GUI thread.
            this.btnScan.Content = "Begin Scan";
            // Re-enables the controls and the amplitude sending that SetEnabled(false) stopped
            // when the scan began.
            SetEnabled(true);            
            scanProgressBar.Visibility = Visibility.Hidden;
            lblScanStatus.Visibility = Visibility.Hidden;
            scanInProgress = false;
        }
        /// <summary>
        /// Saves the value, sends it to the device if enabled, and refreshes scanSettings and the
        /// end wavelength.
        /// </summary>
        private void WavelengthUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            Properties.Settings.Default.defaultWavelength = this.wavelengthUpDown.Value;
            Properties.Settings.Default.Save();
            UpdatePEMValue();
            controlsToScanSettings();
        }

        private void RetardationUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            Properties.Settings.Default.defaultRetSetting = this.retardationUpDown.Value;
            Properties.Settings.Default.Save();
            UpdatePEMValue();
            controlsToScanSettings();
        }

        /// <summary>
        /// Only the affected field and the end label change; the delay handler below has no end
        /// wavelength to recompute.
        /// </summary>
        private void UpdnStepIncrement_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            scanSettings.StepIncrNm = (double)updnStepIncrement.Value;
            UpdateEndWavelen();
        }

        private void UpdnStepCount_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            scanSettings.StepCount = (int)updnStepCount.Value;
            UpdateEndWavelen();
        }

        private void UpdnStepDelay_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            scanSettings.StepDelaySec = (double)updnStepDelay.Value;
        }

        private void BtnUpdateFrequency_Click(object sender, RoutedEventArgs e)
        {
            // NaN clears the label. Other values get group separators and two decimals in the
            // current culture, e.g. 50000 shows as 50,000.00 under en-US.
            double frequency = app.GetPemFrequency();
            Console.WriteLine(frequency);
            if (Double.IsNaN(frequency))
            {
                lblPemFrequency.Text = "";
            }
            else
            {
                CultureInfo cur = Thread.CurrentThread.CurrentCulture;
                lblPemFrequency.Text = frequency.ToString("N", cur);
            }
        }
    }
}
