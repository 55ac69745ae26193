/*
 * Persists the window's hotkey, adapter and delay settings to a JSON file and restores them into
 * the window's controls. Both public entry points first resolve the file path through
 * BuildConfigurationPath, which follows the location dropdown and may delete the copy in the
 * location not selected. Updating copies the controls into the shared configurationToSerialize
 * object and writes it, unless every value equals the defaults, in which case any existing file is
 * deleted instead. Reading deserializes into ConfigurationCast, copies the values into that same
 * shared object and pushes them back into the controls.
 */
using System;
using System.Linq;
using System.Web.Script.Serialization;



using System.IO;

using Umbra.HotKeyManagement;

using System.Windows;
using System.Windows.Input;


namespace Umbra.ConfigurationManagement
{
    class Configuration
    {
        /// <summary>
        /// Shape of the JSON document; its public fields are what JavaScriptSerializer reads and
        /// writes. Hotkeys are stored in the order suspend, terminate, disconnect.
        /// </summary>
        public class ConfigurationCast
        {
            public HotKey[] hotkeys;
            public uint selectedAdapter;
            public uint suspendInterval;
            public uint dropDelay;
        }

        /// <summary>
        /// Default hotkeys, null until the matching GetDefault...HotKey call builds and caches
        /// them.
        /// </summary>
        HotKey     defaultSuspendHotKey    = null;
        HotKey     defaultTerminateHotKey  = null;
        HotKey     defaultDisconnectHotKey = null;
        MainWindow mainWindow              = null;

        /// <summary>
        /// Single instance shared by saving and loading; its three slots also fix how many hotkeys
        /// a file must hold to be loaded.
        /// </summary>
        ConfigurationCast configurationToSerialize = new ConfigurationCast()
        {
            hotkeys = new HotKey[3]
        };

        /// <summary>
        /// Used as a path relative to the current directory for the local copy, and as the file
        /// name inside the application data subfolder.
        /// </summary>
        const string configurationFileName = "Quitter.json";

        public Configuration(MainWindow inWindow)
        {
            mainWindow = inWindow;
        }

        /// <summary>
        /// Exceptions from path resolution, reading or deserialization are reported to the window
        /// instead of propagating. A missing file is not an error and changes nothing.
        /// </summary>
        public void ReadConfigurationFile()
        {
            try
            {
                ReadConfigurationFile(BuildConfigurationPath());
            }
            catch(Exception ex)
            {
                mainWindow?.DisplayMessage("FAILED to read the configuration: " + ex.Message);
            }
        }

        /// <summary>
        /// Unlike reading, exceptions thrown while resolving the path here are not caught.
        /// </summary>
        public void UpdateConfigurationFile()
        {
            UpdateConfigurationFile(BuildConfigurationPath());
        }

        private void UpdateConfigurationFile(string configurationFilePath)
        {
            // If main window object was destroyed, ignore the call.
            if (mainWindow == null) return;

            // Fill in the configuration to save.
            configurationToSerialize.hotkeys[0] = mainWindow?.hotkeyBox_Suspend.Tag as HotKey;
            configurationToSerialize.hotkeys[1] = mainWindow?.hotkeyBox_Terminate.Tag as HotKey;
            configurationToSerialize.hotkeys[2] = mainWindow?.hotkeyBox_Disconnect.Tag as HotKey;
            configurationToSerialize.selectedAdapter = (uint)mainWindow?.networkAdapter.SelectedIndex;

            // These fallbacks are used when the text box holds no valid integer: 10000 for the
            // suspend interval and 10 for the drop delay. They match the defaults checked below,
            // so unparsable input counts as default.
            int delay = 10000;
            try
            {
                delay = int.Parse(mainWindow?.suspendDelay.Text);
            }
            catch (Exception ex)
            {
                mainWindow?.DisplayMessage("FAILED to parse the suspend interval, " + ex.Message);
            }
            configurationToSerialize.suspendInterval = (uint) delay;

            int connectionDelay = 10;
            try
            {
                connectionDelay = int.Parse(mainWindow?.connectionDropDelay.Text);
            }
            catch (Exception ex)
            {
                mainWindow?.DisplayMessage("FAILED to parse the connection drop interval, " + ex.Message);
            }
            configurationToSerialize.dropDelay = (uint) connectionDelay;

            // Optimization to avoid writing the same thing:
            // if the hotkeys, the state of the configuration, and dropdown indices match,
            // - remove the file if exists;
            // - do not save the file otherwise
            if (GetDefaultSuspendHotKey()   == configurationToSerialize.hotkeys[0] &&
                GetDefaultTerminateHotKey() == configurationToSerialize.hotkeys[1] &&
                GetDefaultDisconnectHotKey() == configurationToSerialize.hotkeys[2] &&
                configurationToSerialize.selectedAdapter == mainWindow?.defaultAdapterIndex &&
                10000 == configurationToSerialize.suspendInterval &&
                10 == configurationToSerialize.dropDelay)
            {
                // When everything matches the defaults, an existing file is deleted, so a later
                // read finds no file and leaves the controls unchanged. Nothing is written in
                // either case.
                if (File.Exists(configurationFilePath))
                {
                    mainWindow?.DisplayMessage("The configuration is in match with default, the configuration file is removed");
                    File.Delete(configurationFilePath);
                    return;
                }

                mainWindow?.DisplayMessage("The configuration is in match with default, no need to save it");
                return;
            }

            // Any serialization or file error is caught, switches the log text to the error colour
            // and is reported.
            try
            {
                // Convert object to JSON
                string serializedConfiguration = new JavaScriptSerializer().Serialize(configurationToSerialize);

                // Store JSON string into file
                using (FileStream fileStream = new FileStream(configurationFilePath, FileMode.OpenOrCreate))
                using (TextWriter textWriter = new StreamWriter(fileStream))
                {
                    textWriter.Write(serializedConfiguration);
                    fileStream.SetLength(fileStream.Position);
                }
                mainWindow?.DisplayMessage("Configuration is autosaved");
            }
            catch (Exception ex)
            {
                mainWindow.LogHolder.Foreground = mainWindow?.errorColor;
                mainWindow?.DisplayMessage("FAILED to save configuration, " + ex.Message);
            }
        }

        /// <summary>
        /// Called only through the public overload, which catches its exceptions.
        /// </summary>
        private void ReadConfigurationFile(string configurationFilePath)
        {
            if(!File.Exists(configurationFilePath))
            {
                return;
            }

            string serializedConfiguration = File.ReadAllText(configurationFilePath);

            // Read from file into JSON string to object
            JavaScriptSerializer reader = new JavaScriptSerializer();
            // The JSON is deserialized into the typed class but held as dynamic, so the member
            // accesses below bind at run time.
            dynamic deserialized = reader.Deserialize<ConfigurationCast>(serializedConfiguration);

            // A file whose hotkey count differs from three is ignored entirely, leaving the shared
            // object and the controls unchanged. A file without a hotkeys array makes this line
            // throw, and the public caller reports the error.
            if (configurationToSerialize.hotkeys.Length != deserialized.hotkeys.Length)
            {
                return;
            }

            // Each slot gets a new HotKey built from the stored modifiers and key code, with the
            // key code already read back as the WPF Key enum.
            for (int i = 0; i < configurationToSerialize.hotkeys.Length; i++)
            {
                configurationToSerialize.hotkeys[i] = new HotKey();
                configurationToSerialize.hotkeys[i].CombinedModifiers = deserialized.hotkeys[i].CombinedModifiers;
                configurationToSerialize.hotkeys[i].SetKey (deserialized.hotkeys[i].Key);
            }
            configurationToSerialize.dropDelay = deserialized.dropDelay;
            configurationToSerialize.suspendInterval = deserialized.suspendInterval;
            configurationToSerialize.selectedAdapter = deserialized.selectedAdapter;

            // Values are written back into the controls in the same slot order used when saving.
            HotKeyHelp.SetHotkeyBox(mainWindow?.hotkeyBox_Suspend,    configurationToSerialize.hotkeys[0]);
            HotKeyHelp.SetHotkeyBox(mainWindow?.hotkeyBox_Terminate,  configurationToSerialize.hotkeys[1]);
            HotKeyHelp.SetHotkeyBox(mainWindow?.hotkeyBox_Disconnect, configurationToSerialize.hotkeys[2]);

            mainWindow.networkAdapter.SelectedIndex = (int)configurationToSerialize.selectedAdapter;
            // Delays are shown as decimal text, the form that UpdateConfigurationFile parses back.
            mainWindow.suspendDelay.Text = ((int)configurationToSerialize.suspendInterval).ToString();
            mainWindow.connectionDropDelay.Text = ((int)configurationToSerialize.dropDelay).ToString();
        }

        /// <summary>
        /// Chooses between the local file and ApplicationData\Quitter\ plus the file name, based on
        /// the location dropdown: 0 means local, 1 means application data, -1 means nothing chosen,
        /// and null means there is no window. A file in the location not selected is deleted.
        /// Example: a local file exists and 1 is selected, so the local file is deleted and the
        /// method continues on to the global branch, creating the Quitter folder if needed and
        /// returning the global path.
        /// </summary>
        public string BuildConfigurationPath()
        {
            string localConfigurationPath = configurationFileName;
            int? selection = mainWindow?.configurationFileLocation.SelectedIndex;

            if (File.Exists(localConfigurationPath))
            {
                // If global configuration is selected and the local file exists - delete the local file.
                if (1 == selection)
                {
                    DeleteConfigurationFile(localConfigurationPath);
                    // Go futher and create global file if doesn't exist.
                }
                else
                {
                    // If drop down selection is set to undefined - set it to local file.
                    if (-1 == selection)
                    {
                        mainWindow.configurationFileLocation.SelectedIndex = 0;
                    }

                    // Selection is on local and the file exists - return it.
                    return localConfigurationPath;
                }
            }

            // If the application data folder is missing, the local path is used whatever the
            // selection.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (!Directory.Exists(folder))
            {
                return localConfigurationPath;
            }

            string globalConfigurationDirectory = Path.Combine(folder, "Quitter");
            string globalConfigurationPath = Path.Combine(globalConfigurationDirectory, localConfigurationPath);


            // With 0 selected and a global file present, that file is deleted and the local path
            // is returned, even though no local file exists yet.
            if (Directory.Exists(globalConfigurationDirectory) && File.Exists(globalConfigurationPath))
            {
                // If local configuration is selected and the global file exists - delete the global file and return the local path
                if (0 == selection)
                {
                    DeleteConfigurationFile(globalConfigurationPath);
                    return localConfigurationPath;
                }

                // If drop down selection is set to undefined - set it to global file.
                if (-1 == selection)
                {
                    mainWindow.configurationFileLocation.SelectedIndex = 1;
                    return globalConfigurationPath;
                }
            }

            // Global config is selected and the sub-folder doesn't exists - create it
            if (1 == selection)
            {
                // The subfolder is created here so that a following write can succeed. With -1 or
                // null selected and no file found, control falls through to the local path
                // instead.
                if (!Directory.Exists(globalConfigurationDirectory))
                {
                    Directory.CreateDirectory(globalConfigurationDirectory);
                }
                return globalConfigurationPath;
            }

            // All checks are done - return local path anyway.
            mainWindow.configurationFileLocation.SelectedIndex = 0;
            // Reached when no file was found and the selection is not 1; the dropdown is set to
            // local before the local path is returned.
            return localConfigurationPath;
        }

        /// <summary>
        /// Failures are reported rather than thrown, so path resolution continues even if the
        /// delete fails.
        /// </summary>
        private void DeleteConfigurationFile(string configurationFilePath)
        {
            try
            {
                File.Delete(configurationFilePath);
            }
            catch (Exception ex)
            {
                mainWindow?.DisplayMessage(ex.Message);
            }
        }

        /// <summary>
        /// Ctrl+Shift+Backspace, created on the first call and returned as the same instance
        /// afterwards. The save comparison checks against this instance.
        /// </summary>
        public HotKey GetDefaultSuspendHotKey()
        {
            if (defaultSuspendHotKey != null) return defaultSuspendHotKey;

            defaultSuspendHotKey = new HotKey();
            defaultSuspendHotKey.CombinedModifiers = (uint)(ModifierKeys.Control | ModifierKeys.Shift);
            defaultSuspendHotKey.SetKey(Key.Back);

            return defaultSuspendHotKey;
        }

        /// <summary>
        /// Ctrl+Shift+Delete, cached in the same way as the suspend default.
        /// </summary>
        public HotKey GetDefaultTerminateHotKey()
        {
            if (defaultTerminateHotKey != null) return defaultTerminateHotKey;

            defaultTerminateHotKey = new HotKey();
            defaultTerminateHotKey.CombinedModifiers = (uint)(ModifierKeys.Control | ModifierKeys.Shift);
            defaultTerminateHotKey.SetKey(Key.Delete);

            return defaultTerminateHotKey;
        }

        /// <summary>
        /// Ctrl+Shift+Return, cached in the same way as the other defaults.
        /// </summary>
        public HotKey GetDefaultDisconnectHotKey()
        {
            if (defaultDisconnectHotKey != null) return defaultDisconnectHotKey;

            defaultDisconnectHotKey = new HotKey();
            defaultDisconnectHotKey.CombinedModifiers = (uint)(ModifierKeys.Control | ModifierKeys.Shift);
            defaultDisconnectHotKey.SetKey(Key.Return);

            return defaultDisconnectHotKey;
        }
    }
}
