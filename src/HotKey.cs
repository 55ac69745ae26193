using System.Windows.Input;

namespace Umbra.HotKeyManagement
{
    /// <summary>
    /// A key with the modifier keys held with it. Both are public properties with get and set,
    /// because JavaScriptSerializer writes them to the configuration file and reads them back.
    /// </summary>
    public class HotKey
    {
        public uint CombinedModifiers { get; set; }
        public Key Key { get; set; }

        public void SetKey(Key key)
        {
            Key = key;
        }
    }
}
