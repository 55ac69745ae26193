using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Umbra.ConfigurationManagement;
using Umbra.HotKeyManagement;

namespace Umbra
{
    public partial class MainWindow : Window
    {
        public Brush errorColor          = Brushes.Red;
        public int   defaultAdapterIndex = 0;

        Configuration configuration = null;

        public MainWindow()
        {
            InitializeComponent();
            configuration = new Configuration(this);

            // Defaults first: the save compares the boxes' hotkeys with these very instances.
            HotKeyHelp.SetHotkeyBox(hotkeyBox_Suspend,    configuration.GetDefaultSuspendHotKey());
            HotKeyHelp.SetHotkeyBox(hotkeyBox_Terminate,  configuration.GetDefaultTerminateHotKey());
            HotKeyHelp.SetHotkeyBox(hotkeyBox_Disconnect, configuration.GetDefaultDisconnectHotKey());
            suspendDelay.Text = "10000";
            connectionDropDelay.Text = "10";
            networkAdapter.ItemsSource = NetworkInterface.GetAllNetworkInterfaces();
            networkAdapter.SelectedIndex = defaultAdapterIndex;

            // The location stays unselected, so that the file found decides it.
            configuration.ReadConfigurationFile();

            // Attached only after loading, so that the values set by loading are never saved.
            networkAdapter.SelectionChanged += Setting_Changed;
            configurationFileLocation.SelectionChanged += Setting_Changed;
        }

        public void DisplayMessage(string message)
        {
            LogHolder.AppendText(message + Environment.NewLine);
            LogHolder.ScrollToEnd();
        }

        void Setting_Changed(object sender, RoutedEventArgs e)
        {
            configuration.UpdateConfigurationFile();
        }

        /// <summary>
        /// A key pressed in a hotkey box, with the modifier keys held, becomes that box's hotkey;
        /// a modifier key alone is waited past.
        /// </summary>
        void HotkeyBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;

            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            Key[] modifierKeys = { Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift,
                                   Key.LeftAlt, Key.RightAlt, Key.LWin, Key.RWin };
            if (modifierKeys.Contains(key)) return;

            HotKey hotKey = new HotKey();
            hotKey.CombinedModifiers = (uint)Keyboard.Modifiers;
            hotKey.SetKey(key);
            HotKeyHelp.SetHotkeyBox((TextBox)sender, hotKey);
            configuration.UpdateConfigurationFile();
        }
    }
}
