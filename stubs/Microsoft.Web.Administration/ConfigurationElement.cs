// Stand-in for IIS 7+'s Microsoft.Web.Administration: configuration elements, sections and
// collections over the XML of applicationHost.config. Element and attribute names are stored
// through XmlConvert.EncodeLocalName, so any text can be a name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Microsoft.Web.Administration
{
    public class ConfigurationElement
    {
        #region Variables

        internal ServerManager manager;
        internal Node node;
        // Set while the element is made by CreateElement and not yet added to a collection.
        internal XmlElement detached;

        #endregion

        #region Constructor

        internal ConfigurationElement(ServerManager owner, Node element)
        {
            manager = owner;
            node = element;
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Any value is stored as text and read back as text; null when never set.
        /// </summary>
        public object this[string attributeName]
        {
            get { return GetAttributeValue(attributeName); }
            set { SetAttributeValue(attributeName, value); }
        }

        /// <summary>
        /// Values come back as text here, while Microsoft.Web.Administration returns them typed by
        /// the schema, such as bool, long or TimeSpan.
        /// </summary>
        public virtual object GetAttributeValue(string attributeName)
        {
            XmlElement element = detached ?? node.Get(manager.Document, false);
            string name = ServerManager.Encode(attributeName);
            if (element != null && element.HasAttribute(name))
            {
                return element.GetAttribute(name);
            }
            return null;
        }

        /// <summary>
        /// Any attribute name is accepted here, while Microsoft.Web.Administration throws for a
        /// name its schema does not define.
        /// </summary>
        public void SetAttributeValue(string attributeName, object value)
        {
            string name = ServerManager.Encode(attributeName);
            string text = ToText(value);
            if (detached != null)
            {
                Write(detached, name, text);
                return;
            }
            Node target = node;
            manager.Record(delegate(XmlDocument doc)
            {
                Write(target.Get(doc, true), name, text);
            });
        }

        public ConfigurationAttributeCollection Attributes
        {
            get { return new ConfigurationAttributeCollection(this); }
        }

        public string ElementTagName
        {
            get
            {
                XmlElement element = detached ?? node.Get(manager.Document, false);
                return element == null ? null : ServerManager.Decode(element.LocalName);
            }
        }

        private static void Write(XmlElement element, string name, string text)
        {
            if (text == null)
            {
                element.RemoveAttribute(name);
            }
            else
            {
                element.SetAttribute(name, text);
            }
        }

        private static string ToText(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            if (value is Enum)
            {
                return value.ToString().Replace(" ", string.Empty);
            }
            if (value is IFormattable)
            {
                return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            }
            return value.ToString();
        }

        internal string Text(string attributeName)
        {
            object value = GetAttributeValue(attributeName);
            return value == null ? null : value.ToString();
        }

        internal long Number(string attributeName)
        {
            string text = Text(attributeName);
            return string.IsNullOrEmpty(text) ? 0 : long.Parse(text, CultureInfo.InvariantCulture);
        }

        internal TimeSpan Span(string attributeName)
        {
            string text = Text(attributeName);
            return string.IsNullOrEmpty(text) ? TimeSpan.Zero : TimeSpan.Parse(text, CultureInfo.InvariantCulture);
        }

        internal T Choice<T>(string attributeName)
        {
            string text = Text(attributeName);
            return string.IsNullOrEmpty(text) ? default(T) : (T)Enum.Parse(typeof(T), text, true);
        }

        #endregion

        #region Children

        public ConfigurationElement GetChildElement(string elementName)
        {
            return new ConfigurationElement(manager, Node.ChildOf(node, elementName));
        }

        /// <summary>
        /// The element's own items: all its child elements.
        /// </summary>
        public ConfigurationElementCollection GetCollection()
        {
            return new ConfigurationElementCollection(manager, node);
        }

        public ConfigurationElementCollection GetCollection(string collectionName)
        {
            return new ConfigurationElementCollection(manager, Node.ChildOf(node, collectionName));
        }

        #endregion
    }

    public sealed class ConfigurationSection : ConfigurationElement
    {
        private readonly ConfigurationSection serverLevel;

        internal ConfigurationSection(ServerManager owner, Node element, ConfigurationSection fallback)
            : base(owner, element)
        {
            serverLevel = fallback;
        }

        public override object GetAttributeValue(string attributeName)
        {
            object value = base.GetAttributeValue(attributeName);
            if (value == null && serverLevel != null)
            {
                value = serverLevel.GetAttributeValue(attributeName);
            }
            return value;
        }
    }

    public sealed class ConfigurationAttribute
    {
        private readonly ConfigurationElement owner;
        private readonly string name;

        internal ConfigurationAttribute(ConfigurationElement element, string attributeName)
        {
            owner = element;
            name = attributeName;
        }

        public string Name
        {
            get { return name; }
        }

        public object Value
        {
            get { return owner[name]; }
            set { owner[name] = value; }
        }
    }

    public sealed class ConfigurationAttributeCollection
    {
        private readonly ConfigurationElement owner;

        internal ConfigurationAttributeCollection(ConfigurationElement element)
        {
            owner = element;
        }

        public ConfigurationAttribute this[string attributeName]
        {
            get { return new ConfigurationAttribute(owner, attributeName); }
        }
    }

    /// <summary>
    /// The child elements of one element that have the item tag (any tag when it is null).
    /// </summary>
    public abstract class ConfigurationElementCollectionBase<T> : ConfigurationElement, IEnumerable<T> where T : ConfigurationElement
    {
        private readonly string itemTag;

        internal ConfigurationElementCollectionBase(ServerManager owner, Node element, string tag)
            : base(owner, element)
        {
            itemTag = tag == null ? null : ServerManager.Encode(tag);
        }

        internal abstract T Wrap(Node item);

        private List<XmlElement> Items(XmlElement parent)
        {
            List<XmlElement> items = new List<XmlElement>();
            if (parent != null)
            {
                foreach (XmlNode child in parent.ChildNodes)
                {
                    if (child is XmlElement && (itemTag == null || child.LocalName == itemTag))
                    {
                        items.Add((XmlElement)child);
                    }
                }
            }
            return items;
        }

        private List<T> Snapshot()
        {
            List<T> list = new List<T>();
            foreach (XmlElement element in Items(node.Get(manager.Document, false)))
            {
                list.Add(Wrap(Node.Existing(node, element)));
            }
            return list;
        }

        public int Count
        {
            get { return Items(node.Get(manager.Document, false)).Count; }
        }

        public T this[int index]
        {
            get { return Snapshot()[index]; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Snapshot().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public T CreateElement(string elementTagName)
        {
            T item = Wrap(new Node(delegate(XmlDocument doc, bool create) { return null; }));
            item.detached = manager.Document.CreateElement(ServerManager.Encode(elementTagName));
            return item;
        }

        /// <summary>
        /// Nothing here checks for an item with the same key, while Microsoft.Web.Administration
        /// throws a COMException on a duplicate collection entry.
        /// </summary>
        public T Add(T element)
        {
            return AddAt(-1, element);
        }

        /// <summary>
        /// Puts an element made by CreateElement before the item at index (at the end when index is
        /// -1 or past the last item).
        /// </summary>
        public T AddAt(int index, T element)
        {
            XmlElement template = element.detached;
            Node item = element.node;
            Node parent = node;
            string tag = itemTag;
            element.detached = null;
            manager.Record(delegate(XmlDocument doc)
            {
                XmlElement p = parent.Get(doc, true);
                XmlElement copy = (XmlElement)doc.ImportNode(template, true);
                List<XmlElement> items = Items(p);
                if (index >= 0 && index < items.Count)
                {
                    p.InsertBefore(copy, items[index]);
                }
                else
                {
                    p.AppendChild(copy);
                }
                item.Set(doc, copy);
            });
            return element;
        }

        public void Clear()
        {
            Node parent = node;
            manager.Record(delegate(XmlDocument doc)
            {
                XmlElement p = parent.Get(doc, false);
                foreach (XmlElement element in Items(p))
                {
                    p.RemoveChild(element);
                }
            });
        }

        public void RemoveAt(int index)
        {
            Node item = Node.Existing(node, Items(node.Get(manager.Document, false))[index]);
            manager.Record(delegate(XmlDocument doc)
            {
                XmlElement element = item.Get(doc, false);
                if (element != null)
                {
                    element.ParentNode.RemoveChild(element);
                }
            });
        }

        /// <summary>
        /// A new item with the given attributes, added at the end.
        /// </summary>
        internal T AddNew(string tag, params string[] attributes)
        {
            T item = CreateElement(tag);
            for (int i = 0; i + 1 < attributes.Length; i += 2)
            {
                item[attributes[i]] = attributes[i + 1];
            }
            return Add(item);
        }

        internal T Find(string attributeName, string value)
        {
            foreach (T item in this)
            {
                if (value != null && value.Equals(item.Text(attributeName), StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }
    }

    public sealed class ConfigurationElementCollection : ConfigurationElementCollectionBase<ConfigurationElement>
    {
        internal ConfigurationElementCollection(ServerManager owner, Node element)
            : base(owner, element, null)
        {
        }

        internal override ConfigurationElement Wrap(Node item)
        {
            return new ConfigurationElement(manager, item);
        }
    }
}
