// Stand-in for the Localization package: string tables are dictionaries that the host or a test fills; a missing entry gives its key.
using System;
using System.Collections.Generic;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        internal TObject result;
        public TObject Result => result;
        // Already complete: a new subscriber is called at once, as the package does.
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add => value(this);
            remove { }
        }
    }
}

namespace UnityEngine.Localization.Tables
{
    public struct TableReference
    {
        public string TableCollectionName;
        public static implicit operator TableReference(string name) => new TableReference { TableCollectionName = name };
    }

    public struct TableEntryReference
    {
        public string Key;
        public static implicit operator TableEntryReference(string key) => new TableEntryReference { Key = key };
    }
}

namespace UnityEngine.Localization.Settings
{
    public static class LocalizationSettings
    {
        /// <summary>The string tables: table name, then key, then the localized text.</summary>
        public static readonly Dictionary<string, Dictionary<string, string>> StringTables = new Dictionary<string, Dictionary<string, string>>();

        internal static string Lookup(string table, string key) =>
            table != null && key != null && StringTables.TryGetValue(table, out var t) && t.TryGetValue(key, out var s) ? s : key;
    }
}

namespace UnityEngine.Localization
{
    using UnityEngine.Localization.Tables;
    using UnityEngine.ResourceManagement.AsyncOperations;

    public class LocalizedString
    {
        public TableReference TableReference { get; private set; }
        public TableEntryReference TableEntryReference { get; private set; }
        public event Action<string> StringChanged;

        public LocalizedString() { }
        public LocalizedString(TableReference table, TableEntryReference entry) { SetReference(table, entry); }

        public void SetReference(TableReference table, TableEntryReference entry)
        {
            TableReference = table;
            TableEntryReference = entry;
            StringChanged?.Invoke(GetLocalizedString());
        }

        public string GetLocalizedString() => Settings.LocalizationSettings.Lookup(TableReference.TableCollectionName, TableEntryReference.Key);
        public AsyncOperationHandle<string> GetLocalizedStringAsync() => new AsyncOperationHandle<string> { result = GetLocalizedString() };
    }
}

namespace UnityEngine.Localization.Components
{
    // Puts the localized text on the TMP text of its object whenever its reference changes.
    public class LocalizeStringEvent : MonoBehaviour
    {
        LocalizedString reference;
        public LocalizedString StringReference
        {
            get
            {
                if (reference == null)
                {
                    reference = new LocalizedString();
                    reference.StringChanged += s => { var t = GetComponent<TMPro.TMP_Text>(); if (t != null) t.text = s; };
                }
                return reference;
            }
        }
    }
}
