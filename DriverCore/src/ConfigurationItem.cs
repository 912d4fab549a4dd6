using System;
using System.Text;

namespace DriverCore
{
    /// <summary>
    /// A driver that can be installed: its type, identity and descriptions.
    /// </summary>
    class ConfigurationItem
    {
        private int _ID;
        private Type _ItemType;
        private Guid _Guid;
        private string _ShortDescription;
        private string _LongDescription;
        private bool _MultiInstance;

        public ConfigurationItem(int id, Type type, Guid guid, string shortDescription, string longDescription, bool multiInstance)
        {
            _ID = id;
            _ItemType = type;
            _Guid = guid;
            _ShortDescription = shortDescription;
            _LongDescription = longDescription;
            _MultiInstance = multiInstance;
        }

        public int ID { get { return _ID; } }
        public Type ItemType { get { return _ItemType; } }
        public Guid Guid { get { return _Guid; } }
        public string ShortDescription { get { return _ShortDescription; } }
        public string LongDescription { get { return _LongDescription; } }
        public bool MultiInstance { get { return _MultiInstance; } }

        /// <summary>
        /// ID (2), multi-instance flag (1), long description length (2) and UTF-8 bytes, short
        /// description length (2) and UTF-8 bytes.
        /// </summary>
        public byte[] GetData()
        {
            byte[] longBytes = Encoding.UTF8.GetBytes(_LongDescription);
            byte[] shortBytes = Encoding.UTF8.GetBytes(_ShortDescription);
            byte[] data = new byte[7 + longBytes.Length + shortBytes.Length];
            Tools.Int16toArray(_ID, data, 0);
            data[2] = (byte)(_MultiInstance ? 1 : 0);
            Tools.Int16toArray(longBytes.Length, data, 3);
            longBytes.CopyTo(data, 5);
            Tools.Int16toArray(shortBytes.Length, data, 5 + longBytes.Length);
            shortBytes.CopyTo(data, 7 + longBytes.Length);
            return data;
        }
    }
}
