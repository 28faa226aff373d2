// Stand-in for System.DirectoryServices.AccountManagement on the local machine. Windows accounts
// do not exist here: users and groups are the WinNT://<machine> entries of the ADSI stand-in's
// adsi.xml (class User or Group), so both APIs see the same accounts.
using System.Collections.Generic;
using System.Xml;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine = 0,
        Domain = 1,
        ApplicationDirectory = 2
    }

    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType)
        {
            ContextType = contextType;
        }

        public ContextType ContextType { get; private set; }

        internal static string MachinePath
        {
            get { return "WinNT://" + Environment.MachineName; }
        }

        /// <summary>
        /// Nothing is held, so Dispose does nothing here, while the library's context releases its
        /// connection to the store.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class PrincipalExistsException : Exception
    {
        public PrincipalExistsException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// A user or group entry; Save makes it when it is new and throws when the name is taken.
    /// </summary>
    public abstract class Principal
    {
        private readonly string schemaClassName;
        private bool persisted;
        protected readonly Dictionary<string, object[]> changes = new Dictionary<string, object[]>();

        protected Principal(PrincipalContext context, string name, string schemaClassName)
        {
            Context = context;
            Name = name;
            this.schemaClassName = schemaClassName;
        }

        public PrincipalContext Context { get; private set; }

        public string Name { get; set; }

        internal string EntryPath
        {
            get { return PrincipalContext.MachinePath + "/" + Name; }
        }

        protected XmlElement Stored()
        {
            return AdsiStore.Find(AdsiStore.Load(), EntryPath);
        }

        protected object Read(string property)
        {
            if (changes.ContainsKey(property))
            {
                object[] pending = changes[property];
                return pending.Length > 0 ? pending[0] : null;
            }
            List<object> values = AdsiStore.Read(Stored(), property);
            return values.Count > 0 ? values[0] : null;
        }

        public void Save()
        {
            XmlDocument doc = AdsiStore.Load();
            XmlElement entry = AdsiStore.Find(doc, EntryPath);
            if (!persisted)
            {
                if (entry != null)
                {
                    throw new PrincipalExistsException("The object already exists: " + Name);
                }
                entry = AdsiStore.Create(doc, EntryPath, Name, schemaClassName);
            }
            foreach (KeyValuePair<string, object[]> change in changes)
            {
                AdsiStore.Write(entry, change.Key, change.Value);
            }
            changes.Clear();
            AdsiStore.Save(doc);
            persisted = true;
        }

        /// <summary>
        /// The stored principal of that name and class, or null.
        /// </summary>
        internal static T Find<T>(T principal, string schemaClassName) where T : Principal
        {
            XmlElement entry = principal.Stored();
            if (entry == null || !entry.GetAttribute("class").Equals(schemaClassName, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            principal.Name = entry.GetAttribute("name");
            principal.persisted = true;
            return principal;
        }

        internal bool Persisted
        {
            get { return persisted; }
        }
    }

    public class UserPrincipal : Principal
    {
        private const int ACCOUNTDISABLE = 0x2;
        private const int DONT_EXPIRE_PASSWD = 0x10000;

        public UserPrincipal(PrincipalContext context)
            : base(context, null, "User")
        {
        }

        public UserPrincipal(PrincipalContext context, string samAccountName, string password, bool enabled)
            : base(context, samAccountName, "User")
        {
            changes["Password"] = new object[] { password };
            changes["UserFlags"] = new object[] { enabled ? 0 : ACCOUNTDISABLE };
        }

        public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            // The identity is matched only as the entry name here. The library's FindByIdentity
            // also accepts a SID, a user principal name and other identity forms.
            return Find(new UserPrincipal(context) { Name = identityValue }, "User");
        }

        public string Description
        {
            get { return (string)Read("Description"); }
            set { changes["Description"] = new object[] { value }; }
        }

        private int Flags
        {
            get
            {
                object flags = Read("UserFlags");
                return flags == null ? 0 : Convert.ToInt32(flags);
            }
        }

        public bool PasswordNeverExpires
        {
            get { return (Flags & DONT_EXPIRE_PASSWD) != 0; }
            set { changes["UserFlags"] = new object[] { value ? Flags | DONT_EXPIRE_PASSWD : Flags & ~DONT_EXPIRE_PASSWD }; }
        }

        /// <summary>
        /// Takes effect at once on a saved user, at Save on a new one.
        /// </summary>
        public void SetPassword(string newPassword)
        {
            changes["Password"] = new object[] { newPassword };
            if (Persisted)
            {
                Save();
            }
        }
    }

    public class GroupPrincipal : Principal
    {
        private PrincipalCollection members;

        public GroupPrincipal(PrincipalContext context)
            : base(context, null, "Group")
        {
        }

        public GroupPrincipal(PrincipalContext context, string samAccountName)
            : base(context, samAccountName, "Group")
        {
        }

        public static GroupPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            return Find(new GroupPrincipal(context) { Name = identityValue }, "Group");
        }

        public PrincipalCollection Members
        {
            get
            {
                if (members == null)
                {
                    members = new PrincipalCollection(this, AdsiStore.Read(Stored(), "Member"));
                }
                return members;
            }
        }

        internal void MembersChanged(List<object> names)
        {
            changes["Member"] = names.ToArray();
        }
    }

    /// <summary>
    /// A group's members by name; changes are written by the group's Save.
    /// </summary>
    public class PrincipalCollection
    {
        private readonly GroupPrincipal group;
        private readonly List<object> names;

        internal PrincipalCollection(GroupPrincipal owner, List<object> stored)
        {
            group = owner;
            names = stored;
        }

        public bool Contains(Principal principal)
        {
            foreach (object name in names)
            {
                if (principal.Name.Equals((string)name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        public void Add(Principal principal)
        {
            if (Contains(principal))
            {
                throw new PrincipalExistsException("The principal already occurs in the collection: " + principal.Name);
            }
            names.Add(principal.Name);
            group.MembersChanged(names);
        }
    }
}
