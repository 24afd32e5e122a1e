using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MetaFOAM
{
    /// <summary>
    /// The folders at the top of a case; root is the case folder itself.
    /// </summary>
    public enum TopFolder { root, system, constant }

    /// <summary>
    /// A dictionary file of a case, as its top folder and the path below it.
    /// </summary>
    public class Address
    {
        public Address(TopFolder topFolder, params string[] path)
        {
            TopFolder = topFolder;
            Path = path;
        }

        public Address(TopFolder topFolder, string file, bool isBinary) : this(topFolder, file)
        {
            IsBinary = isBinary;
        }

        public TopFolder TopFolder { get; }
        public string[] Path { get; }
        public bool IsBinary { get; }

        /// <summary>
        /// The path in the case, e.g. system/air/decomposeParDict, or IDN in the root.
        /// </summary>
        public override string ToString()
            => string.Join("/", TopFolder == TopFolder.root ? Path : Path.Prepend(TopFolder.ToString()));
    }

    public class EntryKey
    {
        public EntryKey(string name) => Name = name;

        public string Name { get; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// One keyword and its value in a dictionary file.
    /// </summary>
    public class Entry
    {
        public Entry(Address address, EntryKey key, object value, bool isQuoted)
        {
            Address = address;
            Key = key;
            Value = value;
            IsQuoted = isQuoted;
        }

        public Address Address { get; }
        public EntryKey Key { get; }
        public object Value { get; }
        public bool IsQuoted { get; }

        public override string ToString()
        {
            var value = Convert.ToString(Value, CultureInfo.InvariantCulture);
            return $"{Address}: {Key} {(IsQuoted ? $"\"{value}\"" : value)};";
        }
    }

    /// <summary>
    /// The entries a component writes into a case, in order.
    /// </summary>
    public class Setting
    {
        public Setting(List<Entry> entries) => Entries = entries;

        public IReadOnlyList<Entry> Entries { get; }

        public override string ToString() => string.Join(Environment.NewLine, Entries);
    }
}
