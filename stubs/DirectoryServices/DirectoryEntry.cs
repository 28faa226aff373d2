// Stand-in for System.DirectoryServices (the ADSI IIS:// metabase and WinNT:// account providers).
// Neither exists on this machine: entries live in an adsi.xml file in the folder named by
// IIS_STANDIN_DIR, else the program's base directory. A path is opaque text: any path names an
// entry, and its children are the entries one '/' segment below it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace System.DirectoryServices
{
    /// <summary>
    /// The adsi.xml file: a flat list of entries, each with a path, a name, a schema class name and
    /// multi-valued properties.
    /// </summary>
    internal static class AdsiStore
    {
        public const string FileName = "adsi.xml";

        public static string FilePath
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("IIS_STANDIN_DIR");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = AppDomain.CurrentDomain.BaseDirectory;
                }
                return Path.Combine(folder, FileName);
            }
        }

        public static XmlDocument Load()
        {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(FilePath))
            {
                doc.Load(FilePath);
            }
            else
            {
                doc.AppendChild(doc.CreateElement("adsi"));
            }
            return doc;
        }

        public static void Save(XmlDocument doc)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(FilePath, settings))
            {
                doc.Save(writer);
            }
        }

        /// <summary>
        /// The form in which two paths are compared: IIS://localhost and IIS://machine are one
        /// server, WinNT://machine,Computer is WinNT://machine, and case does not count.
        /// </summary>
        public static string Key(string path)
        {
            string key = path.Trim().TrimEnd('/');
            if (key.StartsWith("IIS://", StringComparison.OrdinalIgnoreCase))
            {
                int end = key.IndexOf('/', 6);
                string host = end < 0 ? key.Substring(6) : key.Substring(6, end - 6);
                if (host.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                {
                    key = "IIS://localhost" + (end < 0 ? string.Empty : key.Substring(end));
                }
            }
            if (key.StartsWith("WinNT://", StringComparison.OrdinalIgnoreCase))
            {
                int comma = key.IndexOf(",Computer", StringComparison.OrdinalIgnoreCase);
                if (comma > 0)
                {
                    key = key.Remove(comma, ",Computer".Length);
                }
            }
            return key.ToLowerInvariant();
        }

        public static string Parent(string path)
        {
            string key = Key(path);
            int slash = key.LastIndexOf('/');
            return slash < 0 ? string.Empty : key.Substring(0, slash);
        }

        public static XmlElement Find(XmlDocument doc, string path)
        {
            string key = Key(path);
            foreach (XmlElement entry in doc.DocumentElement.ChildNodes)
            {
                if (Key(entry.GetAttribute("path")) == key)
                {
                    return entry;
                }
            }
            return null;
        }

        public static List<XmlElement> Children(XmlDocument doc, string path)
        {
            string key = Key(path);
            List<XmlElement> list = new List<XmlElement>();
            foreach (XmlElement entry in doc.DocumentElement.ChildNodes)
            {
                if (Parent(entry.GetAttribute("path")) == key)
                {
                    list.Add(entry);
                }
            }
            return list;
        }

        public static XmlElement Create(XmlDocument doc, string path, string name, string schemaClassName)
        {
            XmlElement entry = doc.CreateElement("entry");
            entry.SetAttribute("path", path);
            entry.SetAttribute("name", name);
            entry.SetAttribute("class", schemaClassName);
            doc.DocumentElement.AppendChild(entry);
            return entry;
        }

        public static List<object> Read(XmlElement entry, string name)
        {
            List<object> values = new List<object>();
            if (entry != null)
            {
                foreach (XmlElement property in entry.ChildNodes)
                {
                    if (property.GetAttribute("name").Equals(name, StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (XmlElement value in property.ChildNodes)
                        {
                            values.Add(Parse(value.GetAttribute("type"), value.InnerText));
                        }
                    }
                }
            }
            return values;
        }

        public static void Write(XmlElement entry, string name, IList values)
        {
            foreach (XmlElement property in entry.ChildNodes)
            {
                if (property.GetAttribute("name").Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    entry.RemoveChild(property);
                    break;
                }
            }
            XmlElement added = entry.OwnerDocument.CreateElement("property");
            added.SetAttribute("name", name);
            foreach (object item in values)
            {
                XmlElement value = entry.OwnerDocument.CreateElement("value");
                value.SetAttribute("type", item.GetType().FullName);
                value.InnerText = Convert.ToString(item, CultureInfo.InvariantCulture);
                added.AppendChild(value);
            }
            entry.AppendChild(added);
        }

        private static object Parse(string type, string text)
        {
            switch (type)
            {
                case "System.Int32":
                    return int.Parse(text, CultureInfo.InvariantCulture);
                case "System.Int64":
                    return long.Parse(text, CultureInfo.InvariantCulture);
                case "System.Boolean":
                    return bool.Parse(text);
                default:
                    return text;
            }
        }
    }

    public class DirectoryEntry : IDisposable
    {
        #region Variables

        private readonly string path;
        private string newName;
        private string newSchemaClassName;
        private PropertyCollection properties;

        #endregion

        #region Constructor

        public DirectoryEntry(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// The user name and password are ignored here, while System.DirectoryServices binds to the
        /// entry with them.
        /// </summary>
        public DirectoryEntry(string path, string username, string password)
            : this(path)
        {
        }

        internal DirectoryEntry(string path, string name, string schemaClassName, bool created)
            : this(path)
        {
            newName = name;
            newSchemaClassName = schemaClassName;
        }

        #endregion

        #region Members

        public string Path
        {
            get { return path; }
        }

        public string Name
        {
            get
            {
                XmlElement entry = AdsiStore.Find(AdsiStore.Load(), path);
                if (entry != null)
                {
                    return entry.GetAttribute("name");
                }
                return newName ?? path.TrimEnd('/').Substring(path.TrimEnd('/').LastIndexOf('/') + 1);
            }
        }

        public string SchemaClassName
        {
            get
            {
                XmlElement entry = AdsiStore.Find(AdsiStore.Load(), path);
                return entry != null ? entry.GetAttribute("class") : newSchemaClassName;
            }
        }

        public DirectoryEntries Children
        {
            get { return new DirectoryEntries(this); }
        }

        public PropertyCollection Properties
        {
            get
            {
                if (properties == null)
                {
                    properties = new PropertyCollection(this);
                }
                return properties;
            }
        }

        /// <summary>
        /// Creates the entry when it is new and writes the properties that were changed.
        /// </summary>
        public void CommitChanges()
        {
            XmlDocument doc = AdsiStore.Load();
            XmlElement entry = AdsiStore.Find(doc, path);
            if (entry == null)
            {
                entry = AdsiStore.Create(doc, path, Name, newSchemaClassName ?? string.Empty);
            }
            if (properties != null)
            {
                foreach (PropertyValueCollection changed in properties.Changed())
                {
                    AdsiStore.Write(entry, changed.PropertyName, changed.Values);
                }
            }
            AdsiStore.Save(doc);
        }

        /// <summary>
        /// Runs an ADSI method by its real name: SetPassword on a user, or Put.
        /// </summary>
        public object Invoke(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "SetPassword":
                    XmlDocument doc = AdsiStore.Load();
                    XmlElement entry = AdsiStore.Find(doc, path);
                    if (entry == null)
                    {
                        throw new COMException("There is no such object on the server.");
                    }
                    AdsiStore.Write(entry, "Password", new object[] { args[0] });
                    AdsiStore.Save(doc);
                    return null;
                case "Put":
                    Properties[(string)args[0]].Value = args[1];
                    return null;
                // Any other method name throws here, while System.DirectoryServices passes it on
                // to the ADSI object.
                default:
                    throw new NotSupportedException("The ADSI stand-in does not know the method " + methodName + ".");
            }
        }

        internal XmlElement Stored()
        {
            return AdsiStore.Find(AdsiStore.Load(), path);
        }

        /// <summary>
        /// The store is read and written at each call, so there is no handle to release.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }

    public class DirectoryEntries : IEnumerable
    {
        private readonly DirectoryEntry parent;

        internal DirectoryEntries(DirectoryEntry entry)
        {
            parent = entry;
        }

        public IEnumerator GetEnumerator()
        {
            List<DirectoryEntry> list = new List<DirectoryEntry>();
            foreach (XmlElement entry in AdsiStore.Children(AdsiStore.Load(), parent.Path))
            {
                list.Add(new DirectoryEntry(entry.GetAttribute("path")));
            }
            return list.GetEnumerator();
        }

        /// <summary>
        /// A new child, made in the store by its CommitChanges.
        /// </summary>
        public DirectoryEntry Add(string name, string schemaClassName)
        {
            return new DirectoryEntry(parent.Path.TrimEnd('/') + "/" + name, name, schemaClassName, true);
        }

        public DirectoryEntry Find(string name, string schemaClassName)
        {
            foreach (DirectoryEntry child in this)
            {
                if (child.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && (schemaClassName == null || child.SchemaClassName.Equals(schemaClassName, StringComparison.OrdinalIgnoreCase)))
                {
                    return child;
                }
            }
            throw new COMException("There is no such object on the server.");
        }
    }

    public class PropertyCollection
    {
        private readonly DirectoryEntry owner;
        private readonly Dictionary<string, PropertyValueCollection> loaded = new Dictionary<string, PropertyValueCollection>(StringComparer.OrdinalIgnoreCase);

        internal PropertyCollection(DirectoryEntry entry)
        {
            owner = entry;
        }

        public PropertyValueCollection this[string propertyName]
        {
            get
            {
                PropertyValueCollection values;
                if (!loaded.TryGetValue(propertyName, out values))
                {
                    values = new PropertyValueCollection(propertyName, AdsiStore.Read(owner.Stored(), propertyName));
                    loaded[propertyName] = values;
                }
                return values;
            }
        }

        internal List<PropertyValueCollection> Changed()
        {
            List<PropertyValueCollection> list = new List<PropertyValueCollection>();
            foreach (PropertyValueCollection values in loaded.Values)
            {
                if (values.IsChanged)
                {
                    list.Add(values);
                }
            }
            return list;
        }
    }

    public class PropertyValueCollection : IEnumerable
    {
        private readonly string name;
        private readonly List<object> values;

        internal PropertyValueCollection(string propertyName, List<object> stored)
        {
            name = propertyName;
            values = stored;
        }

        internal bool IsChanged { get; private set; }

        internal IList Values
        {
            get { return values; }
        }

        public string PropertyName
        {
            get { return name; }
        }

        public int Count
        {
            get { return values.Count; }
        }

        /// <summary>
        /// One value, an object[] of several, or null when there is none; an object[] sets several.
        /// </summary>
        public object Value
        {
            get
            {
                if (values.Count == 0)
                {
                    return null;
                }
                return values.Count == 1 ? values[0] : values.ToArray();
            }
            set
            {
                values.Clear();
                if (value is object[])
                {
                    values.AddRange((object[])value);
                }
                else if (value != null)
                {
                    values.Add(value);
                }
                IsChanged = true;
            }
        }

        public object this[int index]
        {
            get { return values[index]; }
            set
            {
                if (index == values.Count)
                {
                    values.Add(value);
                }
                else
                {
                    values[index] = value;
                }
                IsChanged = true;
            }
        }

        public int Add(object value)
        {
            values.Add(value);
            IsChanged = true;
            return values.Count - 1;
        }

        public void AddRange(object[] value)
        {
            values.AddRange(value);
            IsChanged = true;
        }

        public void Clear()
        {
            values.Clear();
            IsChanged = true;
        }

        public IEnumerator GetEnumerator()
        {
            return values.GetEnumerator();
        }
    }
}
