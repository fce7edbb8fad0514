/*
 * Registers one single-segment route per extension, keyed by name, and removes them again by the
 * same keys. Each route uses InstallCheckRouteHandle, which returns one shared InstallCheckHandle
 * whose response is the text error for any request it receives. Init must run before UnLoad has
 * anything to remove.
 */
using System.Collections.Generic;
using System.Web.Routing;

namespace MvcEnterprise.Library
{
    public class InstallCheckHandle : UrlRoutingHandler
    {
        protected override void VerifyAndProcessRequest(System.Web.IHttpHandler httpHandler, System.Web.HttpContextBase httpContext)
        {
            httpContext.Response.Write("error");
        }

        public static void Init(IList<string> extends)
        {
            string url = "{{whatever}}";

            foreach (var extend in extends)
            {
                // The braces are escaped, so Format returns {whatever} and every extension
                // registers the same one-segment pattern.
                System.Web.Routing.Route route = new System.Web.Routing.Route(string.Format(url, extend), new InstallCheckRouteHandle());
                string key = string.Format("Install{0}Area", extend);
                // Skipping keys already present lets Init run again without RouteCollection.Add
                // throwing on a duplicate name.
                if (RouteTable.Routes[key] == null)
                {
                    RouteTable.Routes.Add(key, route);
                }
            }
        }

        public static void UnLoad(IList<string> extends)
        {
            foreach (var extend in extends)
            {
                // This builds the same key as Init; for example, extension aspx gives
                // InstallaspxArea.
                var route = RouteTable.Routes[string.Format("Install{0}Area", extend)];
                if (route != null)
                {
                    RouteTable.Routes.Remove(route);
                }
            }
        }
    }

    public class InstallCheckRouteHandle : IRouteHandler
    {
        /// <summary>
        /// Static, so every route and request gets this one handler instance.
        /// </summary>
        private static System.Web.IHttpHandler installCheckHandle = new InstallCheckHandle();

        public System.Web.IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return installCheckHandle;
        }
    }
}
