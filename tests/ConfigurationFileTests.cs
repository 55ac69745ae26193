using System.Web.Script.Serialization;
using System.Windows.Input;
using Umbra.ConfigurationManagement;
using Umbra.HotKeyManagement;
using Xunit;

namespace Umbra.Tests
{
    public class ConfigurationFileTests
    {
        static HotKey MakeHotKey(ModifierKeys modifiers, Key key)
        {
            HotKey hotKey = new HotKey();
            hotKey.CombinedModifiers = (uint)modifiers;
            hotKey.SetKey(key);
            return hotKey;
        }

        [Fact]
        public void SavedConfigurationReadsBackTheHotkeysAdapterAndDelays()
        {
            ModifierKeys[] modifiers = { ModifierKeys.Control | ModifierKeys.Shift, ModifierKeys.Alt, ModifierKeys.None };
            Key[] keys = { Key.Back, Key.F4, Key.Pause };
            Configuration.ConfigurationCast saved = new Configuration.ConfigurationCast()
            {
                hotkeys = new HotKey[]
                {
                    MakeHotKey(modifiers[0], keys[0]),
                    MakeHotKey(modifiers[1], keys[1]),
                    MakeHotKey(modifiers[2], keys[2])
                },
                selectedAdapter = 2,
                suspendInterval = 5000,
                dropDelay = 15
            };

            string json = new JavaScriptSerializer().Serialize(saved);
            Configuration.ConfigurationCast read = new JavaScriptSerializer().Deserialize<Configuration.ConfigurationCast>(json);

            Assert.Equal(3, read.hotkeys.Length);
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(keys[i], read.hotkeys[i].Key);
                Assert.Equal((uint)modifiers[i], read.hotkeys[i].CombinedModifiers);
            }
            Assert.Equal(2u, read.selectedAdapter);
            Assert.Equal(5000u, read.suspendInterval);
            Assert.Equal(15u, read.dropDelay);
        }
    }
}
