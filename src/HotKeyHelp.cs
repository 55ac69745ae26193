using System.Windows.Controls;
using System.Windows.Input;

namespace Umbra.HotKeyManagement
{
    static class HotKeyHelp
    {
        /// <summary>
        /// Shows the hotkey in the box as text such as "Ctrl+Shift+Backspace" and keeps the HotKey
        /// in the box's Tag, where the configuration reads it back when saving.
        /// </summary>
        public static void SetHotkeyBox(TextBox hotkeyBox, HotKey hotKey)
        {
            hotkeyBox.Tag = hotKey;

            ModifierKeys modifiers = (ModifierKeys)hotKey.CombinedModifiers;
            string key = new KeyConverter().ConvertToString(hotKey.Key);
            hotkeyBox.Text = modifiers == ModifierKeys.None
                ? key
                : new ModifierKeysConverter().ConvertToString(modifiers) + "+" + key;
        }
    }
}
