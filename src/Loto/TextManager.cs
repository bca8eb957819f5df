using System.Collections.Generic;
using Loto.Data.Languages;
using UnityEngine;
using UnityEngine.UI;

namespace Loto
{
    /// <summary>
    /// Russian and English texts. A key is a string starting with '*'; the chosen language is kept in
    /// PlayerPrefs "language" (Russian when none was chosen).
    /// </summary>
    public static class TextManager
    {
        private const string LanguagePrefsKey = "language";

        private static string loadedLanguage;
        private static Dictionary<string, string> texts;

        // Scene texts translated from their keys: the text's holder, its key and the translation put in its place.
        private static readonly List<(Object holder, string key, string text)> translated = new List<(Object, string, string)>();

        public static string LoadedLanguage
        {
            get
            {
                if (loadedLanguage == null)
                    LoadLanguage(PlayerPrefs.GetString(LanguagePrefsKey, "Russian"));
                return loadedLanguage;
            }
        }

        public static void LoadLanguage(string language)
        {
            loadedLanguage = language == "English" ? "English" : "Russian";
            texts = loadedLanguage == "English" ? English.Texts : Russian.Texts;
            PlayerPrefs.SetString(LanguagePrefsKey, loadedLanguage);
            PlayerPrefs.Save();
        }

        public static string GetLanguageISO()
        {
            return LoadedLanguage == "English" ? "en" : "ru";
        }

        /// <summary>
        /// The translation of a "*key"; the key without '*' when it has none. Other strings come back as they are.
        /// </summary>
        public static string GetString(string key)
        {
            if (string.IsNullOrEmpty(key) || key[0] != '*')
                return key;
            string text;
            return LoadedLanguage != null && texts.TryGetValue(key, out text) ? text : key.Substring(1);
        }

        /// <summary>
        /// Replaces every scene text (TextMesh and UI Text, inactive ones too) that holds a "*key" by its translation.
        /// </summary>
        public static void TranslateAllFoundTexts()
        {
            translated.RemoveAll(t => t.holder == null);
            foreach (TextMesh mesh in Resources.FindObjectsOfTypeAll<TextMesh>())
                mesh.text = translate(mesh, mesh.text);
            foreach (Text label in Resources.FindObjectsOfTypeAll<Text>())
                label.text = translate(label, label.text);
        }

        /// <summary>
        /// Puts the keys back into the scene texts that still show the translation TranslateAllFoundTexts gave them.
        /// </summary>
        public static void DetranslateAllFoundTexts()
        {
            foreach (var t in translated)
            {
                TextMesh mesh = t.holder as TextMesh;
                Text label = t.holder as Text;
                if (mesh != null && mesh.text == t.text)
                    mesh.text = t.key;
                else if (label != null && label.text == t.text)
                    label.text = t.key;
            }
            translated.Clear();
        }

        private static string translate(Object holder, string text)
        {
            if (string.IsNullOrEmpty(text) || text[0] != '*')
                return text;
            string translation = GetString(text);
            translated.Add((holder, text, translation));
            return translation;
        }
    }
}
