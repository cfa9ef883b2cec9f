// Stand-in for I2 Localization: languages and terms read from StreamingAssets/I2Languages.csv, the chosen language kept in PlayerPrefs; Localize sets TMP texts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static List<(string name, string code, int column)> languages;
        static Dictionary<string, List<string>> terms;
        static (string name, string code) lastSet; // the language set this run and the code it was set with
        internal static readonly List<LocalizationParamsManager> ParamManagers = new List<LocalizationParamsManager>();

        public static event Action OnLocalizeEvent;

        static void Init()
        {
            if (languages != null) return;
            languages = new List<(string, string, int)>();
            terms = new Dictionary<string, List<string>>();
            // Languages and terms come only from this CSV, not from I2's LanguageSource assets. A
            // missing file leaves English ("en") with no terms, so each term shows as itself.
            string path = Path.Combine(Application.streamingAssetsPath, "I2Languages.csv");
            var rows = File.Exists(path) ? ReadCsv(File.ReadAllText(path)) : new List<List<string>>();
            if (rows.Count > 0)
            {
                for (int c = 1; c < rows[0].Count; c++)
                {
                    var m = Regex.Match(rows[0][c], @"^\s*(.*?)\s*\[(.+)\]\s*$");
                    if (m.Success) languages.Add((m.Groups[1].Value, m.Groups[2].Value, c));
                }
                foreach (var row in rows.Skip(1))
                    if (row[0] != "") terms[row[0]] = row;
            }
            if (languages.Count == 0) languages.Add(("English", "en", -1));
        }

        // The chosen language is kept in PlayerPrefs ("I2 Language"), as I2 keeps it, so a run starts in it (else in the first); its
        // code is the one it was set with this run, else its own.
        static (string name, string code, int column) Current =>
            languages.FirstOrDefault(l => l.name == PlayerPrefs.GetString("I2 Language"), languages[0]);
        static string language => Current.name;
        static string languageCode => language == lastSet.name ? lastSet.code : Current.code;

        static List<List<string>> ReadCsv(string s)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < s.Length && s[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < s.Length && s[i + 1] == '\n') i++;
                    row.Add(field.ToString()); field.Clear();
                    rows.Add(row); row = new List<string>();
                }
                else field.Append(c);
            }
            if (field.Length > 0 || row.Count > 0) { row.Add(field.ToString()); rows.Add(row); }
            return rows;
        }

        public static string CurrentLanguage
        {
            get { Init(); return language; }
            set
            {
                Init();
                var found = languages.FirstOrDefault(l => string.Equals(l.name, value, StringComparison.OrdinalIgnoreCase));
                if (found.name != null) Set(found.name, found.code);
            }
        }

        // A code matches a language with that code, else one whose code shares its first part ("en-US" and "en").
        public static string CurrentLanguageCode
        {
            get { Init(); return languageCode; }
            set
            {
                Init();
                if (value == null) return;
                var found = languages.FirstOrDefault(l => string.Equals(l.code, value, StringComparison.OrdinalIgnoreCase));
                if (found.name == null)
                    found = languages.FirstOrDefault(l => string.Equals(l.code.Split('-')[0], value.Split('-')[0], StringComparison.OrdinalIgnoreCase));
                if (found.name != null) Set(found.name, value);
            }
        }

        static void Set(string name, string code)
        {
            if (name == language && code == languageCode) return;
            PlayerPrefs.SetString("I2 Language", name);
            lastSet = (name, code);
            LocalizeAll();
        }

        internal static void LocalizeAll() => OnLocalizeEvent?.Invoke();

        // The term's text in the current language (the term itself when the file has none), with {[NAME]} parameters filled.
        public static string GetTranslation(string Term)
        {
            Init();
            if (string.IsNullOrEmpty(Term)) return Term;
            int column = languages.First(l => l.name == language).column;
            string text = Term;
            if (terms.TryGetValue(Term, out var row) && column >= 0 && column < row.Count && row[column] != "") text = row[column];
            // Parameters from every enabled manager apply to every term. In I2, a manager that is
            // not global fills only the Localize on its own GameObject.
            foreach (var manager in ParamManagers)
                foreach (var p in manager.parameters)
                    text = text.Replace("{[" + p.Key + "]}", p.Value);
            return text;
        }
    }

    public class Localize : MonoBehaviour
    {
        public string mTerm = "";

        public string Term { get => mTerm; set => SetTerm(value); }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize();
        }

        public bool OnLocalize(bool Force = false)
        {
            // Only a TMP_Text target is filled, while I2's Localize also drives other targets such
            // as Unity UI Text and TextMesh.
            var target = GetComponent<TMP_Text>();
            if (target == null) return false;
            if (string.IsNullOrEmpty(mTerm)) mTerm = target.text;
            target.text = LocalizationManager.GetTranslation(mTerm);
            return true;
        }

        void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent += Relocalize;
            OnLocalize();
        }

        void OnDisable() => LocalizationManager.OnLocalizeEvent -= Relocalize;

        void Relocalize() => OnLocalize();
    }

    [Serializable]
    public struct LocalizedString
    {
        public string mTerm;

        public static implicit operator string(LocalizedString s) => s.ToString();
        public static implicit operator LocalizedString(string term) => new LocalizedString { mTerm = term };
        public override string ToString() => LocalizationManager.GetTranslation(mTerm);
    }

    // Parameters {[NAME]} are filled in every translation while this component is enabled.
    public class LocalizationParamsManager : MonoBehaviour
    {
        internal readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

        public void SetParameterValue(string ParamName, string ParamValue, bool localize = true)
        {
            parameters[ParamName] = ParamValue;
            if (localize) LocalizationManager.LocalizeAll();
        }

        void OnEnable() { if (!LocalizationManager.ParamManagers.Contains(this)) LocalizationManager.ParamManagers.Add(this); }
        void OnDisable() => LocalizationManager.ParamManagers.Remove(this);
    }

    public class TermsPopup : Attribute { }
}
