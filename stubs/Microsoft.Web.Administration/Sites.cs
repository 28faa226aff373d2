// Stand-in for IIS 7+'s Microsoft.Web.Administration: sites, bindings, applications and virtual
// directories, as typed views of system.applicationHost/sites in applicationHost.config.
using System;
using System.Globalization;
using System.Xml;

namespace Microsoft.Web.Administration
{
    public sealed class SiteCollection : ConfigurationElementCollectionBase<Site>
    {
        internal SiteCollection(ServerManager owner, Node element)
            : base(owner, element, "site")
        {
        }

        internal override Site Wrap(Node item)
        {
            return new Site(manager, item);
        }

        public new Site this[string name]
        {
            get { return Find("name", name); }
        }

        /// <summary>
        /// A new site with the next id, a root application on physicalPath and an http binding on
        /// the port.
        /// </summary>
        public Site Add(string name, string physicalPath, int port)
        {
            if (this[name] != null)
            {
                throw new ArgumentException("Cannot add duplicate collection entry of type 'site' with unique key attribute 'name' set to '" + name + "'");
            }
            long id = 0;
            foreach (Site site in this)
            {
                id = Math.Max(id, site.Id);
            }
            Site added = CreateElement("site");
            XmlElement template = added.detached;
            template.SetAttribute("name", name);
            template.SetAttribute("id", (id + 1).ToString(CultureInfo.InvariantCulture));
            XmlElement application = ServerManager.Append(template, "application", "path", "/");
            ServerManager.Append(application, "virtualDirectory", "path", "/", "physicalPath", physicalPath);
            ServerManager.Append(ServerManager.Append(template, "bindings"), "binding", "protocol", "http", "bindingInformation", "*:" + port.ToString(CultureInfo.InvariantCulture) + ":");
            return Add(added);
        }
    }

    public sealed class Site : ConfigurationElement
    {
        internal Site(ServerManager owner, Node element)
            : base(owner, element)
        {
        }

        public string Name
        {
            get { return Text("name"); }
            set { this["name"] = value; }
        }

        public long Id
        {
            get { return Number("id"); }
            set { this["id"] = value; }
        }

        public BindingCollection Bindings
        {
            get { return new BindingCollection(manager, Node.ChildOf(node, "bindings")); }
        }

        public ApplicationCollection Applications
        {
            get { return new ApplicationCollection(manager, node); }
        }

        public ApplicationDefaults ApplicationDefaults
        {
            get { return new ApplicationDefaults(manager, Node.ChildOf(node, "applicationDefaults")); }
        }

        public ConfigurationElement VirtualDirectoryDefaults
        {
            get { return GetChildElement("virtualDirectoryDefaults"); }
        }
    }

    public sealed class ApplicationDefaults : ConfigurationElement
    {
        internal ApplicationDefaults(ServerManager owner, Node element)
            : base(owner, element)
        {
        }

        public string ApplicationPoolName
        {
            get { return Text("applicationPool"); }
            set { this["applicationPool"] = value; }
        }
    }

    public sealed class BindingCollection : ConfigurationElementCollectionBase<Binding>
    {
        internal BindingCollection(ServerManager owner, Node element)
            : base(owner, element, "binding")
        {
        }

        internal override Binding Wrap(Node item)
        {
            return new Binding(manager, item);
        }

        public Binding Add(string bindingInformation, string bindingProtocol)
        {
            return AddNew("binding", "protocol", bindingProtocol, "bindingInformation", bindingInformation);
        }

        public Binding Add(string bindingInformation, byte[] certificateHash, string certificateStoreName)
        {
            return AddNew("binding", "protocol", "https", "bindingInformation", bindingInformation, "certificateHash", BitConverter.ToString(certificateHash).Replace("-", string.Empty), "certificateStoreName", certificateStoreName);
        }
    }

    public sealed class Binding : ConfigurationElement
    {
        internal Binding(ServerManager owner, Node element)
            : base(owner, element)
        {
        }

        public string Protocol
        {
            get { return Text("protocol"); }
            set { this["protocol"] = value; }
        }

        public string BindingInformation
        {
            get { return Text("bindingInformation"); }
            set { this["bindingInformation"] = value; }
        }
    }

    public sealed class ApplicationCollection : ConfigurationElementCollectionBase<Application>
    {
        internal ApplicationCollection(ServerManager owner, Node element)
            : base(owner, element, "application")
        {
        }

        internal override Application Wrap(Node item)
        {
            return new Application(manager, item);
        }

        public new Application this[string path]
        {
            get { return Find("path", path); }
        }

        /// <summary>
        /// A new application with its root virtual directory on physicalPath.
        /// </summary>
        public Application Add(string path, string physicalPath)
        {
            Application added = CreateElement("application");
            added.detached.SetAttribute("path", path);
            ServerManager.Append(added.detached, "virtualDirectory", "path", "/", "physicalPath", physicalPath);
            return Add(added);
        }
    }

    public sealed class Application : ConfigurationElement
    {
        internal Application(ServerManager owner, Node element)
            : base(owner, element)
        {
        }

        public string Path
        {
            get { return Text("path"); }
            set { this["path"] = value; }
        }

        public string ApplicationPoolName
        {
            get { return Text("applicationPool"); }
            set { this["applicationPool"] = value; }
        }

        public VirtualDirectoryCollection VirtualDirectories
        {
            get { return new VirtualDirectoryCollection(manager, node); }
        }
    }

    /// <summary>
    /// All child elements of an application, whatever tag CreateElement gave them.
    /// </summary>
    public sealed class VirtualDirectoryCollection : ConfigurationElementCollectionBase<VirtualDirectory>
    {
        internal VirtualDirectoryCollection(ServerManager owner, Node element)
            : base(owner, element, null)
        {
        }

        internal override VirtualDirectory Wrap(Node item)
        {
            return new VirtualDirectory(manager, item);
        }

        public new VirtualDirectory this[string path]
        {
            get { return Find("path", path); }
        }

        public VirtualDirectory Add(string path, string physicalPath)
        {
            return AddNew("virtualDirectory", "path", path, "physicalPath", physicalPath);
        }
    }

    public sealed class VirtualDirectory : ConfigurationElement
    {
        internal VirtualDirectory(ServerManager owner, Node element)
            : base(owner, element)
        {
        }

        public string Path
        {
            get { return Text("path"); }
            set { this["path"] = value; }
        }

        public string PhysicalPath
        {
            get { return Text("physicalPath"); }
            set { this["physicalPath"] = value; }
        }

        public string UserName
        {
            get { return Text("userName"); }
            set { this["userName"] = value; }
        }

        public string Password
        {
            get { return Text("password"); }
            set { this["password"] = value; }
        }
    }
}
