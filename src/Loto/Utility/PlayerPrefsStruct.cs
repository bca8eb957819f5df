/*
 * Typed wrappers around Unity PlayerPrefs entries. Each instance binds one key, loads its value in
 * the constructor, and writes through to PlayerPrefs, followed by PlayerPrefs.Save, whenever Value
 * is set. Subclasses provide the encoding: int directly, bool as 0 or 1, string directly, DateTime
 * as the text of ToBinary, and SerializableBase types as their serialized string.
 */
using System;
using UnityEngine;

namespace Loto.Utility
{
    public abstract class PlayerPrefsVar<T>
    {
        public string Key{ get; private set; }

        private T v;
        public T Value { get { return v; } set { v = value; save(v); } }

        protected abstract void save(T val);
        protected abstract T load(T def);

        /// <summary>
        /// Key is set before the virtual load call, which runs the subclass override before any
        /// subclass constructor body; the overrides here only need Key.
        /// </summary>
        public PlayerPrefsVar(string key, T def = default(T))
        {
            Key = key;
            v = load(def);
        }

        /// <summary>
        /// Save writes the cached value again, and Load replaces the cache with the stored value or
        /// the given default, without saving.
        /// </summary>
        public void Save() { save(Value); }
        public void Load(T defaultValue = default(T)) { v = load(defaultValue); }

    }

    public class PlayerPrefsInt : PlayerPrefsVar<int>
    {
        public PlayerPrefsInt(string key, int def = 0) : base(key, def) { }

        protected override void save(int val)
        {
            PlayerPrefs.SetInt(Key, val);
            PlayerPrefs.Save();
        }

        protected override int load(int def)
        {
            return PlayerPrefs.GetInt(Key, def);
        }
    }

    public class PlayerPrefsBool : PlayerPrefsVar<bool>
    {
        public PlayerPrefsBool(string key, bool def = false) : base(key, def) { }

        protected override void save(bool val)
        {
            PlayerPrefs.SetInt(Key, val ? 1 : 0);
            PlayerPrefs.Save();
        }

        protected override bool load(bool def)
        {
            // Any stored number other than 1 reads as false.
            return PlayerPrefs.GetInt(Key, def ? 1:0) == 1;
        }
    }

    public class PlayerPrefsString : PlayerPrefsVar<string>
    {
        public PlayerPrefsString(string key, string def = null) : base(key, def) { }
            

        protected override void save(string val)
        {
            PlayerPrefs.SetString(Key, val);
            PlayerPrefs.Save();
        }

        protected override string load(string def)
        {
            return PlayerPrefs.GetString(Key, def);
        }
    }

    public class PlayerPrefsDate : PlayerPrefsVar<DateTime>
    {
        public PlayerPrefsDate(string key, DateTime def = default(DateTime)) : base(key, def)
        {
        }

        protected override void save(DateTime val)
        {
            PlayerPrefs.SetString(Key, val.ToBinary().ToString());
            PlayerPrefs.Save();
        }

        protected override DateTime load(DateTime def)
        {
            long storedDate = 0;
            // Unparseable stored text returns def. A missing key parses def's own binary form,
            // which yields def again.
            if (!long.TryParse(PlayerPrefs.GetString(Key, def.ToBinary().ToString()), out storedDate))
                return def;
            return DateTime.FromBinary(storedDate);
        }
    }

    public class PlayerPrefsClass<T> : PlayerPrefsVar<T> where T : SerializableBase<T>
    {
        public PlayerPrefsClass(string key, T def = null)
            : base(key, def)
        {
        }

        protected override void save(T val)
        {
            PlayerPrefs.SetString(Key, val.Serialize());
            PlayerPrefs.Save();
        }

        protected override T load(T def)
        {
            // With no stored value and a null def, the text "null" is passed to Deserialize.
            return SerializableBase<T>.Deserialize(PlayerPrefs.GetString(Key, def == null ? "null" : def.Serialize()));
        }
    }
}
