// Stand-in for IIS administration (Microsoft.Web.Administration): no IIS host runs here, so the sites
// and application pools that the program adds live in memory for as long as the program runs.
using System.Net;

namespace Microsoft.Web.Administration
{
    public enum ManagedPipelineMode { Integrated, Classic }

    public class ApplicationPool
    {
        public string Name { get; set; }
        public string ManagedRuntimeVersion { get; set; }
        public ManagedPipelineMode ManagedPipelineMode { get; set; }
    }

    public class Application
    {
        public string Path { get; set; } = "/";
        public string PhysicalPath { get; set; }
        public string ApplicationPoolName { get; set; }
    }

    public class Binding
    {
        public string Protocol { get; set; } = "http";
        public string Host { get; set; } = "";
        public IPEndPoint EndPoint { get; set; }
    }

    public class Site
    {
        public string Name { get; set; }
        public List<Application> Applications { get; } = new();
        public List<Binding> Bindings { get; } = new();
    }

    public class SiteCollection : List<Site>
    {
        /// <summary>A site with one application at the path and one http binding on all addresses at the port.</summary>
        public Site Add(string name, string physicalPath, int port)
        {
            var site = new Site { Name = name };
            site.Applications.Add(new Application { PhysicalPath = physicalPath });
            site.Bindings.Add(new Binding { EndPoint = new IPEndPoint(IPAddress.Any, port) });
            base.Add(site);
            return site;
        }
    }

    public class ApplicationPoolCollection : List<ApplicationPool>
    {
        public ApplicationPool Add(string name)
        {
            var pool = new ApplicationPool { Name = name };
            base.Add(pool);
            return pool;
        }
    }

    /// <summary>
    /// Changes are made on copies and become visible to the next ServerManager only through
    /// CommitChanges, as with the real configuration.
    /// </summary>
    public class ServerManager : IDisposable
    {
        private static readonly object sync = new();
        private static List<Site> committedSites = new();
        private static List<ApplicationPool> committedPools = new();

        public SiteCollection Sites { get; } = new();
        public ApplicationPoolCollection ApplicationPools { get; } = new();

        public ServerManager()
        {
            lock (sync)
            {
                Sites.AddRange(committedSites);
                ApplicationPools.AddRange(committedPools);
            }
        }

        public void CommitChanges()
        {
            lock (sync)
            {
                committedSites = Sites.ToList();
                committedPools = ApplicationPools.ToList();
            }
        }

        public void Dispose() { }
    }
}
