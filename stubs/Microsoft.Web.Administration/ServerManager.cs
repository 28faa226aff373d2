// Stand-in for IIS 7+'s Microsoft.Web.Administration (ServerManager and its configuration API).
// IIS does not exist on this machine: the configuration lives in an applicationHost.config file
// with IIS's own XML layout, in the folder named by IIS_STANDIN_DIR, else the program's base
// directory. A missing file is an empty server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// One snapshot of applicationHost.config. Every change is applied to the snapshot at once and
    /// kept in a journal; CommitChanges replays the journal on the file as it is then, so a
    /// manager writes only what it changed, and one that changed nothing writes nothing.
    /// </summary>
    public sealed class ServerManager : IDisposable
    {
        #region Variables

        public const string FileName = "applicationHost.config";

        private XmlDocument document;
        private readonly List<Action<XmlDocument>> journal = new List<Action<XmlDocument>>();
        private SiteCollection sites;
        private ApplicationPoolCollection applicationPools;

        #endregion

        #region Constructor

        public ServerManager()
        {
            document = Load();
        }

        #endregion

        #region Public members

        public SiteCollection Sites
        {
            get
            {
                if (sites == null)
                {
                    sites = new SiteCollection(this, Section("system.applicationHost/sites", null));
                }
                return sites;
            }
        }

        public ApplicationPoolCollection ApplicationPools
        {
            get
            {
                if (applicationPools == null)
                {
                    applicationPools = new ApplicationPoolCollection(this, Section("system.applicationHost/applicationPools", null));
                }
                return applicationPools;
            }
        }

        public Configuration GetApplicationHostConfiguration()
        {
            return new Configuration(this, null);
        }

        /// <summary>
        /// The settings of a site or application path: its location in the same file.
        /// </summary>
        public Configuration GetWebConfiguration(string path)
        {
            return new Configuration(this, path);
        }

        public void CommitChanges()
        {
            if (journal.Count == 0)
            {
                return;
            }
            XmlDocument current = Load();
            foreach (Action<XmlDocument> change in journal)
            {
                change(current);
            }
            journal.Clear();
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(FilePath, settings))
            {
                current.Save(writer);
            }
        }

        public void Dispose()
        {
        }

        #endregion

        #region Store

        internal XmlDocument Document
        {
            get { return document; }
        }

        internal static string FilePath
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

        private static XmlDocument Load()
        {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(FilePath))
            {
                doc.Load(FilePath);
            }
            else
            {
                doc.AppendChild(doc.CreateElement("configuration"));
            }
            return doc;
        }

        /// <summary>
        /// Applies a change to this snapshot now and keeps it for the commit.
        /// </summary>
        internal void Record(Action<XmlDocument> change)
        {
            change(document);
            journal.Add(change);
        }

        internal static string Encode(string name)
        {
            return XmlConvert.EncodeLocalName(name);
        }

        internal static string Decode(string name)
        {
            return XmlConvert.DecodeName(name);
        }

        /// <summary>
        /// A section by its path, at server level or under a location path.
        /// </summary>
        internal static Node Section(string path, string location)
        {
            return new Node(delegate(XmlDocument doc, bool create)
            {
                XmlElement parent = doc.DocumentElement;
                if (location != null)
                {
                    parent = FindLocation(parent, location, create);
                }
                foreach (string part in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (parent == null)
                    {
                        return null;
                    }
                    parent = Child(parent, part, create);
                }
                return parent;
            });
        }

        private static XmlElement FindLocation(XmlElement root, string location, bool create)
        {
            string wanted = location.Trim().TrimEnd('/');
            foreach (XmlNode node in root.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.LocalName == "location" && element.GetAttribute("path").TrimEnd('/').Equals(wanted, StringComparison.OrdinalIgnoreCase))
                {
                    return element;
                }
            }
            if (!create)
            {
                return null;
            }
            XmlElement added = root.OwnerDocument.CreateElement("location");
            added.SetAttribute("path", wanted);
            root.AppendChild(added);
            return added;
        }

        /// <summary>
        /// A new child element with the given attribute names and values.
        /// </summary>
        internal static XmlElement Append(XmlElement parent, string tag, params string[] attributes)
        {
            XmlElement added = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(tag));
            for (int i = 0; i + 1 < attributes.Length; i += 2)
            {
                added.SetAttribute(attributes[i], attributes[i + 1]);
            }
            return added;
        }

        internal static XmlElement Child(XmlElement parent, string name, bool create)
        {
            string tag = Encode(name);
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node is XmlElement && node.LocalName == tag)
                {
                    return (XmlElement)node;
                }
            }
            if (!create)
            {
                return null;
            }
            XmlElement added = parent.OwnerDocument.CreateElement(tag);
            parent.AppendChild(added);
            return added;
        }

        #endregion
    }

    /// <summary>
    /// Finds one element again in any copy of the file: in this manager's snapshot and in the file
    /// as it is at commit time. What it found is kept per document.
    /// </summary>
    internal sealed class Node
    {
        private readonly Func<XmlDocument, bool, XmlElement> find;
        private readonly Dictionary<XmlDocument, XmlElement> found = new Dictionary<XmlDocument, XmlElement>();

        public Node(Func<XmlDocument, bool, XmlElement> finder)
        {
            find = finder;
        }

        public XmlElement Get(XmlDocument doc, bool create)
        {
            XmlElement element;
            if (found.TryGetValue(doc, out element) && element.ParentNode != null)
            {
                return element;
            }
            element = find(doc, create);
            if (element != null)
            {
                found[doc] = element;
            }
            return element;
        }

        public void Set(XmlDocument doc, XmlElement element)
        {
            found[doc] = element;
        }

        /// <summary>
        /// A child element of parent by its tag (made when create is set).
        /// </summary>
        public static Node ChildOf(Node parent, string name)
        {
            return new Node(delegate(XmlDocument doc, bool create)
            {
                XmlElement p = parent.Get(doc, create);
                return p == null ? null : ServerManager.Child(p, name, create);
            });
        }

        /// <summary>
        /// An element that was in the file when it was read: found again by its tag and the
        /// attributes it had then.
        /// </summary>
        public static Node Existing(Node parent, XmlElement element)
        {
            string tag = element.LocalName;
            string print = Print(element);
            Node node = new Node(delegate(XmlDocument doc, bool create)
            {
                XmlElement p = parent.Get(doc, false);
                if (p != null)
                {
                    foreach (XmlNode child in p.ChildNodes)
                    {
                        if (child is XmlElement && child.LocalName == tag && Print((XmlElement)child) == print)
                        {
                            return (XmlElement)child;
                        }
                    }
                }
                return null;
            });
            node.Set(element.OwnerDocument, element);
            return node;
        }

        private static string Print(XmlElement element)
        {
            string text = string.Empty;
            foreach (XmlAttribute attribute in element.Attributes)
            {
                text += attribute.Name + "=" + attribute.Value + "\n";
            }
            return text;
        }
    }

    /// <summary>
    /// The server-level configuration, or the configuration of one location path.
    /// </summary>
    public sealed class Configuration
    {
        private readonly ServerManager manager;
        private readonly string location;

        internal Configuration(ServerManager owner, string locationPath)
        {
            manager = owner;
            location = locationPath;
        }

        public ConfigurationSection GetSection(string sectionPath)
        {
            if (location == null)
            {
                return new ConfigurationSection(manager, ServerManager.Section(sectionPath, null), null);
            }
            return GetSection(sectionPath, location);
        }

        /// <summary>
        /// The section at a location; what it does not set is read from the server level.
        /// </summary>
        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            ConfigurationSection server = new ConfigurationSection(manager, ServerManager.Section(sectionPath, null), null);
            return new ConfigurationSection(manager, ServerManager.Section(sectionPath, locationPath), server);
        }
    }
}
