/*
 * Finds the URL the route table builds from empty route values and uses it as the default page,
 * falling back to the application root.
 */
namespace MvcEnterprise.Library.Route
{
    using System.Web;
    using System.Web.Routing;

    public static class RouteCollectionExtensions
    {
        /// <summary>
        /// 路由表在不带路由值时给出的默认页网址；没有路由给出时为站点根
        /// </summary>
        public static string GetDefaultPage(this RouteCollection routes)
        {
            HttpContextWrapper context = new HttpContextWrapper(HttpContext.Current);
            // Needs a live HttpContext.Current; a null result means no registered route could
            // build a URL without supplied values.
            VirtualPathData path = routes.GetVirtualPath(new RequestContext(context, new RouteData()), new RouteValueDictionary());
            return path == null ? VirtualPathUtility.ToAbsolute("~/") : path.VirtualPath;
        }
    }
}
