using System;
using System.Collections.Generic;
using System.Windows;

namespace Renletec.Style.Extensions
{
    /// <summary>
    /// A resource dictionary that loads each Source once: a later one with the same Source merges
    /// the first one's content instead of parsing the file again, and equals it, so a collection
    /// that already holds one does not take a second. Used on the UI thread only.
    /// </summary>
    public class SharedResourceDictionary : ResourceDictionary
    {
        private static readonly Dictionary<Uri, ResourceDictionary> s_loaded = new Dictionary<Uri, ResourceDictionary>();

        private Uri m_source;

        public new Uri Source
        {
            get { return m_source; }
            set
            {
                m_source = value;
                if (s_loaded.TryGetValue(value, out var loaded))
                {
                    MergedDictionaries.Add(loaded);
                }
                else
                {
                    base.Source = value;
                    s_loaded.Add(value, this);
                }
            }
        }

        public override bool Equals(object obj)
        {
            return m_source != null && obj is SharedResourceDictionary other
                ? m_source.Equals(other.m_source)
                : ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return m_source != null ? m_source.GetHashCode() : base.GetHashCode();
        }
    }
}
