using System;
using System.Net;
using System.Net.NetworkInformation;

namespace Data.CommonMethods
{
    public class InternetConnectionChecker
    {
        // Define multiple hosts to ping for a more robust check.
        private static readonly string[] hostList = { "8.8.8.8", "1.1.1.1", "208.67.222.222" };

        /// <summary>
        /// Returns true as soon as any single host answers, so one reachable host is enough. Checks
        /// run one after another, so with no network a call can block for several seconds per host
        /// before giving up.
        /// </summary>
        public static bool IsInternetAvailable()
        {
            try
            {
                // First, check if a network interface is available.
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    // One Ping instance is reused for every host in the list.
                    using (Ping ping = new Ping())
                    {
                        foreach (var host in hostList)
                        {
                            // A failure on one host is swallowed so the remaining hosts and the
                            // HTTP fallback still get tried.
                            try
                            {
                                // Ping the host with a 3-second timeout.
                                var reply = ping.Send(host, 3000);
                                if (reply?.Status == IPStatus.Success)
                                {
                                    return true;
                                }
                            }
                            catch
                            {
                                // If ping fails for a host, continue to the next one.
                                continue;
                            }
                        }
                    }

                    // If ping fails for all hosts, try an HTTP request to a reliable website.
                    try
                    {
                        // Reached only when every ping failed or timed out. Some networks block
                        // ICMP but allow HTTP, so a successful page open still counts as online.
                        using (WebClient client = new WebClient())
                        {
                            using (client.OpenRead("http://www.google.com"))
                            {
                                return true; // Internet is available
                            }
                        }
                    }
                    catch
                    {
                        // If HTTP request fails, internet is likely unavailable.
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any unexpected error is logged and treated as offline rather than thrown to the
                // caller.
                Console.WriteLine("Error checking internet connection: " + ex.Message);
            }

            // Internet is unavailable or cannot be confirmed.
            return false;
        }
    }
}
