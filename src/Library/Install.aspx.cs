/*
 * Runs a one-time install, guarded by a query-string key, that probes whether the server answers a
 * path with or without an ".html" suffix and rewrites every stored front-end and admin menu URL to
 * match. Page_Load drives the steps in order: check the key, reset the route table, load both menu
 * lists, pick the suffix with CheckExtend, rewrite the URLs, save the suffix through
 * SaveRouteConfig, rename this page to ".bak", then redirect. Results and errors go into the
 * "state" table cell.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.Routing;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.IO;
using MvcEnterprise.Services;
using MvcEnterprise.Models.DataSet1;
using System.Net;
using MvcEnterprise.Library.Route;
using System.Web.Configuration;

namespace MvcEnterprise.Library
{
    public partial class Install : System.Web.UI.Page
    {
		/// <summary>
		/// PageLoad
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            //这个标签用来放返回或者安装结果
            HtmlTableCell state = FindControl("state") as HtmlTableCell;
            // Opens the result table that each later message appends a row to.
            state.InnerHtml = "\r\n\r\n<table height=\"300\" width=\"900\" align=\"center\">";

            //判断是不是主动安装页面
            if ((Request.QueryString["even"] ?? string.Empty) != WebConfigurationManager.AppSettings["InstallKey"])
            {
                state.InnerHtml += "\r\n<tr>访问失败：如果想安装，请自动带上正确参数访问该地址</tr></\r\n  </table>";
                return;
            }

            //扩展属性
            string extend = string.Empty;

            //路由表忽略访问列表
            List<string> routeIgnoreList = new List<string>();
            routeIgnoreList.Add(string.Empty);
            routeIgnoreList.Add(@"{*robotstxt}");

            // Clearing first leaves the table holding only what InstallCheckHandle.Init registers
            // from the ignore list.
            RouteTable.Routes.Clear();
            InstallCheckHandle.Init(routeIgnoreList);

            MenusSortService menusSortSrv = new MenusSortService();
            List<MenusSortRow> menusList = menusSortSrv.GetAll().ToList();
            AdminMenusSortService adminMenuSortSrv = new AdminMenusSortService();
            List<AdminMenusSortRow> adminMenuList = adminMenuSortSrv.GetAll().ToList();

            //如果已经有扩展名了那么去掉扩展名
            if (CheckExtend(string.Empty))
            {
                foreach (MenusSortRow item in menusList)
                {
                    // Splits off the query so only the path is tested and trimmed; for example
                    // "Admin/Home/Index.html?id=3" becomes "Admin/Home/Index?id=3".
                    string[] arr = item.Url.Split('?');
                    if (arr[0].EndsWith(".html"))
                    {
                        if (arr.Length == 1)
                            item.Url = item.Url.Substring(0, item.Url.Length - 5);
                        else
                            item.Url = string.Format("{0}?{1}", arr[0].Substring(0, arr[0].Length - 5), arr[1]);
                        // Only rows whose URL actually changed are written back.
                        menusSortSrv.Update(item);
                    }
                }

                foreach (AdminMenusSortRow item in adminMenuList)
                {
                    string[] arr = item.Url.Split('?');
                    if (arr[0].EndsWith(".html"))
                    {
                        if (arr.Length == 1)
                            item.Url = item.Url.Substring(0, item.Url.Length - 5);
                        else
                            item.Url = string.Format("{0}?{1}", arr[0].Substring(0, arr[0].Length - 5), arr[1]);
                        adminMenuSortSrv.Update(item);
                    }
                }
            }
            else if (CheckExtend(".html"))
            {
                //添加扩展名
                extend = ".html";
                foreach (MenusSortRow item in menusList)
                {
                    // Adds the suffix to the path part only; for example "News/List?p=2" becomes
                    // "News/List.html?p=2".
                    string[] arr = item.Url.Split('?');
                    if (!arr[0].EndsWith(".html"))
                    {
                        //扩展名,
                        if (arr.Length == 1)
                            item.Url += ".html";
                        else
                            item.Url = string.Format("{0}.html?{1}", arr[0], arr[1]);
                        menusSortSrv.Update(item);
                    }
                }

                foreach (AdminMenusSortRow item in adminMenuList)
                {
                    string[] arr = item.Url.Split('?');
                    if (!arr[0].EndsWith(".html"))
                    {
                        if (arr.Length == 1)
                            item.Url += ".html";
                        else
                            item.Url = string.Format("{0}.html?{1}", arr[0], arr[1]);
                        adminMenuSortSrv.Update(item);
                    }
                }
            }
            else
            {
                // Returns before the config or any file is changed, so the install can be retried.
                state.InnerHtml += "<tr>安装失败：确保支持这样的网址：http://127.0.0.1/Admin/Home/Index</tr></\r\n  </table>";
                return;
            }

            //保存扩展名
            SaveRouteConfig(extend);

            //安装页改名为 .bak，防止重复安装
            File.Move(HttpRuntime.AppDomainAppPath + Request.Url.AbsolutePath, string.Format("{0}{1}.bak", HttpRuntime.AppDomainAppPath, Request.Url.AbsolutePath));

            string routePage = "/Library/Route/Install.aspx";
            string filePath = Server.MapPath(routePage);

            // With a suffix, a small page is generated that redirects in Page_Init to the default
            // page worked out now, and the browser is sent there.
            if (!string.IsNullOrEmpty(extend))
            {
                StreamWriter fileWriter = File.CreateText(filePath);
                fileWriter.WriteLine("<%@ Page Language=\"C#\" Debug=\"true\"%>\r\n<%@Import Namespace =\"MvcEnterprise.Library.Route\" %>\r\n<script runat=\"server\">\r\nprotected void Page_Init(object sender, EventArgs e)\r\n{\r\n   Response.Redirect(\"" + RouteTable.Routes.GetDefaultPage() + "\");\r\n}\r\n</script>");
                fileWriter.Flush();
                fileWriter.Close();
                Response.Redirect(routePage);
            }
            else
            {
                // File.Delete does not throw when the file is absent, so this branch works even if
                // no redirect page was ever written.
                File.Delete(filePath);
                Response.Redirect(RouteTable.Routes.GetDefaultPage());
            }
        }

        /// <summary>
        /// 检查是否存在扩展名
        /// </summary>
        /// <param name="extend"></param>
        /// <returns></returns>
        protected bool CheckExtend(string extend)
        {
            string url = Request.Url.ToString().Replace(Request.RawUrl, "/Library/Redirect.aspx") + extend;
            string contentType = string.Empty;
            string result = Tools.GetPage(url, string.Empty, "Authorization", out contentType);
            // True only when no content type came back and the body is exactly the literal
            // "{responseCode:404}".
            return string.IsNullOrEmpty(contentType) && (result == "{responseCode:404}");
        }

        /// <summary>
        /// SaveRouteConfig
        /// </summary>
        /// <param name="extend"></param>
        protected void SaveRouteConfig(string extend)
        {
            //获取config表
            Configuration config = WebConfigurationManager.OpenWebConfiguration(HttpContext.Current.Request.ApplicationPath);
            // Writes the chosen suffix, empty or ".html", into the RouteConfiguration section and
            // saves web.config.
            RouteConfigurationSection configSection = config.Sections["RouteConfiguration"] as RouteConfigurationSection;
            configSection.Extend = extend;
            config.Save();
        }
    }
}
