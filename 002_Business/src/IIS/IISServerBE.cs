/*
 * Creates IIS websites through the server configuration API and prepares their folders under a
 * fixed root. CreateFolder is meant to run first, so its returned path can serve as the site's
 * physical path. CreateIISWebsite then chooses a free port, makes sure an application pool named
 * after the site exists, adds the site and commits. It writes the chosen port and URL back into
 * the passed object.
 */
using Data.VO.IIS;
using Microsoft.Web.Administration;

namespace Business.IIS;


public class IISServerBE
{
    // root folder path
    const string _rootPath = @"C:\inetpub\wwwroot\Brilliant";

    public string CreateIISWebsite(WebSiteVO webSite)
    {

        using ServerManager serverManager = new();

        if (serverManager.Sites.Any(s => s.Name == webSite.SiteName))
            throw new InvalidOperationException(
                $"Site '{webSite.SiteName}' already exists in IIS.");

        webSite.Port = FindAvailablePort(serverManager);

        // Check if the application pool does not exist before creating it
        if (serverManager.ApplicationPools.All(p => p.Name != webSite.SiteName))
        {
            ApplicationPool appPool = serverManager.ApplicationPools.Add(webSite.SiteName);
            // An empty runtime version means the pool loads no .NET Framework runtime; a pool that
            // already has the site's name is reused with its existing settings.
            appPool.ManagedRuntimeVersion = "";
            appPool.ManagedPipelineMode = ManagedPipelineMode.Integrated;
        }


        Site newWebsite = serverManager.Sites.Add(
            name: webSite.SiteName,
            physicalPath: webSite.SiteDirectoryPath,
            port: webSite.Port);

        newWebsite.Applications[0].ApplicationPoolName = webSite.SiteName;

        serverManager.CommitChanges();

        Binding? binding = newWebsite.Bindings.FirstOrDefault();
        webSite.URL = binding is null
            ? null
            : $"{binding.Protocol}://{(string.IsNullOrEmpty(binding.Host) ? "localhost" : binding.Host)}:{binding.EndPoint.Port}";
        return
            $"Success! Site '{webSite.SiteName}' created successfully on port {webSite.Port}.";

    }

    static int FindAvailablePort(
        ServerManager serverManager)
    {
        // Collects the ports of every IIS site binding. The first number from 8080 upward that is
        // not in the set is returned, so bindings on 80, 8080 and 8081 give 8082.
        var usedPorts = serverManager.Sites
            .SelectMany(s => s.Bindings)
            .Where(b => b.EndPoint != null)
            .Select(b => b.EndPoint.Port)
            .ToHashSet();

        int startPort = 8080;
        int endPort = 65535;

        for (int port = startPort; port <= endPort; port++)
        {
            if (!usedPorts.Contains(port))
            {
                return port;
            }
        }

        throw new InvalidOperationException("No available ports found.");
    }

    public string CreateFolder(string siteName)
    {

        // Create the root directory path
        string rootDirectory = Path.Combine(_rootPath, siteName);

        if (!Directory.Exists(rootDirectory))
            Directory.CreateDirectory(rootDirectory);
        else
            throw new InvalidOperationException("Directory already exists: " + rootDirectory);

        return rootDirectory;
    }
}
