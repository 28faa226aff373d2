// Stand-in for IIS 7+'s Microsoft.Web.Administration: application pools, as typed views of
// system.applicationHost/applicationPools in applicationHost.config, and the enums with IIS's
// numeric values.
using System;

namespace Microsoft.Web.Administration
{
    public sealed class ApplicationPoolCollection : ConfigurationElementCollectionBase<ApplicationPool>
    {
        internal ApplicationPoolCollection(ServerManager owner, Node element)
            : base(owner, element, "add")
        {
        }

        internal override ApplicationPool Wrap(Node item)
        {
            return new ApplicationPool(manager, item);
        }

        public new ApplicationPool this[string name]
        {
            get { return Find("name", name); }
        }
    }

    public sealed class ApplicationPool : ConfigurationElement
    {
        internal ApplicationPool(ServerManager owner, Node element)
            : base(owner, element)
        {
        }

        public string Name
        {
            get { return Text("name"); }
            set { this["name"] = value; }
        }

        public ManagedPipelineMode ManagedPipelineMode
        {
            get { return Choice<ManagedPipelineMode>("managedPipelineMode"); }
            set { this["managedPipelineMode"] = value; }
        }

        public bool Enable32BitAppOnWin64
        {
            get { return Text("enable32BitAppOnWin64") == "true"; }
            set { this["enable32BitAppOnWin64"] = value; }
        }

        public string ManagedRuntimeVersion
        {
            get { return Text("managedRuntimeVersion"); }
            set { this["managedRuntimeVersion"] = value; }
        }

        /// <summary>
        /// An unset attribute reads here as 0, a zero span, the enum member 0 or null, while
        /// Microsoft.Web.Administration gives the default from the IIS configuration schema.
        /// </summary>
        public long QueueLength
        {
            get { return Number("queueLength"); }
            set { this["queueLength"] = value; }
        }

        public ApplicationPoolProcessModel ProcessModel
        {
            get { return new ApplicationPoolProcessModel(manager, Node.ChildOf(node, "processModel")); }
        }

        public ApplicationPoolRecycling Recycling
        {
            get { return new ApplicationPoolRecycling(manager, Node.ChildOf(node, "recycling")); }
        }
    }

    public sealed class ApplicationPoolProcessModel : ConfigurationElement
    {
        internal ApplicationPoolProcessModel(ServerManager owner, Node element)
            : base(owner, element)
        {
        }

        public long MaxProcesses
        {
            get { return Number("maxProcesses"); }
            set { this["maxProcesses"] = value; }
        }

        public TimeSpan IdleTimeout
        {
            get { return Span("idleTimeout"); }
            set { this["idleTimeout"] = value; }
        }

        public ProcessModelIdentityType IdentityType
        {
            get { return Choice<ProcessModelIdentityType>("identityType"); }
            set { this["identityType"] = value; }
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

    public sealed class ApplicationPoolRecycling : ConfigurationElement
    {
        internal ApplicationPoolRecycling(ServerManager owner, Node element)
            : base(owner, element)
        {
        }

        public ApplicationPoolPeriodicRestart PeriodicRestart
        {
            get { return new ApplicationPoolPeriodicRestart(manager, Node.ChildOf(node, "periodicRestart")); }
        }
    }

    public sealed class ApplicationPoolPeriodicRestart : ConfigurationElement
    {
        internal ApplicationPoolPeriodicRestart(ServerManager owner, Node element)
            : base(owner, element)
        {
        }

        public long Requests
        {
            get { return Number("requests"); }
            set { this["requests"] = value; }
        }

        public TimeSpan Time
        {
            get { return Span("time"); }
            set { this["time"] = value; }
        }

        public long Memory
        {
            get { return Number("memory"); }
            set { this["memory"] = value; }
        }

        public long PrivateMemory
        {
            get { return Number("privateMemory"); }
            set { this["privateMemory"] = value; }
        }

        public ScheduleCollection Schedule
        {
            get { return new ScheduleCollection(manager, Node.ChildOf(node, "schedule")); }
        }
    }

    public sealed class ScheduleCollection : ConfigurationElementCollectionBase<ConfigurationElement>
    {
        internal ScheduleCollection(ServerManager owner, Node element)
            : base(owner, element, "add")
        {
        }

        internal override ConfigurationElement Wrap(Node item)
        {
            return new ConfigurationElement(manager, item);
        }

        public ConfigurationElement Add(TimeSpan time)
        {
            ConfigurationElement item = CreateElement("add");
            item["value"] = time;
            return Add(item);
        }
    }

    [Flags]
    public enum LogExtFileFlags
    {
        Date = 1,
        Time = 2,
        ClientIP = 4,
        UserName = 8,
        SiteName = 16,
        ComputerName = 32,
        ServerIP = 64,
        Method = 128,
        UriStem = 256,
        HttpStatus = 1024,
        Win32Status = 2048,
        BytesSent = 4096,
        BytesRecv = 8192,
        TimeTaken = 16384,
        ServerPort = 32768,
        Host = 1048576,
        HttpSubStatus = 2097152
    }

    public enum LoggingRolloverPeriod
    {
        MaxSize = 0,
        Daily = 1,
        Weekly = 2,
        Monthly = 3,
        Hourly = 4
    }

    public enum ManagedPipelineMode
    {
        Integrated = 0,
        Classic = 1
    }

    public enum ProcessModelIdentityType
    {
        LocalSystem = 0,
        LocalService = 1,
        NetworkService = 2,
        SpecificUser = 3,
        ApplicationPoolIdentity = 4
    }
}
