/*
 * Unit tests for three library pieces: registering and removing per-extension install routes,
 * reading the route configuration section from a temporary file, and running an action that
 * carries the login filter.
 */
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using MvcEnterprise.Filters;
using MvcEnterprise.Library;
using MvcEnterprise.Library.Route;
using Xunit;

namespace MvcEnterprise.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void InitSkipsPresentNamesAndUnLoadIgnoresAbsentOnes()
        {
            // An empty string and .html yield routes named InstallArea and Install.htmlArea, so
            // each name is built from its extension.
            string[] extends = { string.Empty, ".html" };
            InstallCheckHandle.Init(extends);
            // A second Init still leaves two routes, so names already present are skipped rather
            // than added again or rejected.
            InstallCheckHandle.Init(extends);
            Assert.Equal(2, RouteTable.Routes.Count);
            Assert.Equal("{whatever}", ((System.Web.Routing.Route)RouteTable.Routes["Install.htmlArea"]).Url);
            // .htm has no route and is ignored without error; only the .html route is removed.
            InstallCheckHandle.UnLoad(new[] { ".html", ".htm" });
            Assert.Null(RouteTable.Routes["Install.htmlArea"]);
            Assert.NotNull(RouteTable.Routes["InstallArea"]);
        }

        [Fact]
        public void ConstraintsAreReadIndexedAndReplaced()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<configuration><configSections><section name='RouteConfiguration' type='MvcEnterprise.Library.Route.RouteConfigurationSection, MvcEnterprise'/></configSections>"
                + "<RouteConfiguration extend='.html'><Constraints><Constraint name='a'/><Constraint name='b'/><Constraint name='a'/></Constraints></RouteConfiguration></configuration>");
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
            ConstraintCollection constraints = ((RouteConfigurationSection)config.Sections["RouteConfiguration"]).Constraints;
            // The section is already in memory here, so deleting the file does not affect the
            // later assertions.
            File.Delete(file);
            Assert.Equal(2, constraints.Count);
            Assert.Equal("b", constraints[1].Name);
            // Setting through the indexer replaces the element at that position rather than
            // appending.
            constraints[1] = new Constraint { Name = "c" };
            Assert.Equal(new[] { "a", "c" }, new[] { constraints[0].Name, constraints[1].Name });
        }

        public class HomeController : Controller
        {
            [UserLoginFilter]
            public ActionResult Index()
            {
                return Content("首页");
            }
        }

        [Fact]
        public void UserLoginFilterLeavesTheActionResult()
        {
            StringWriter output = new StringWriter();
            // A bare HttpContext writing into a StringWriter lets the test read exactly what the
            // action sends to the response.
            HttpContextWrapper http = new HttpContextWrapper(new HttpContext(new HttpRequest(string.Empty, "http://127.0.0.1/Home/Index", string.Empty), new HttpResponse(output)));
            HomeController controller = new HomeController { ValidateRequest = false };
            controller.ControllerContext = new ControllerContext(http, new RouteData(), controller);
            // True means the action was found and run; the content check then shows the filter
            // left the action's result in place.
            Assert.True(controller.ActionInvoker.InvokeAction(controller.ControllerContext, "Index"));
            Assert.Equal("首页", output.ToString());
        }
    }
}
