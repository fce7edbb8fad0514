/*
 * Integration test that copies the site into a temporary directory, starts it with the
 * repository's start.sh on port 8090, and drives the install page with curl while checking results
 * with sqlite3, all through bash. It covers the page's branches: a wrong key, stripping .html from
 * stored menu URLs, adding .html with a redirect to the route installer, and a failure case,
 * comparing both menu tables and the Web.config extend attribute after each.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace MvcEnterprise.Tests
{
    /// <summary>
    /// 在站点副本上按 README 的方式启动 nginx + mono-fastcgi-server4，走完安装页的各个分支
    /// </summary>
    public class InstallTest
    {
        /// <summary>
        /// Four levels up from the test binary directory, expected to be the repository root
        /// holding src and start.sh.
        /// </summary>
        private static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));

        private static string Sh(string script)
        {
            // The script is piped to bash's standard input, so pipes, loops and quoting work
            // without escaping process arguments.
            ProcessStartInfo info = new ProcessStartInfo("bash") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
            using (Process process = Process.Start(info))
            {
                process.StandardInput.Write(script);
                // Closing stdin ends the script; otherwise bash keeps waiting for input and
                // ReadToEnd never returns.
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        [Fact]
        public void InstallStripsAddsOrFails()
        {
            string site = Sh("mktemp -d");
            // Deleting the databases forces a fresh install, and the sed replaces a string in
            // appSettings.config so that even=k is accepted and the old value rejected.
            Sh(string.Format("cp -r {0}/src/. {1} && rm -f {1}/App_Data/*.db && sed -i s/iloveyou/k/ {1}/appSettings.config", Root, site));
            Process host = Process.Start(new ProcessStartInfo("bash", string.Format("{0}/start.sh 8090 {1}", Root, site)) { UseShellExecute = false });
            string db = "sqlite3 " + site + "/App_Data/MvcEnterprise.db ";
            string curl = "curl -s -o /dev/null -w '%{http_code} %{redirect_url}' http://127.0.0.1:8090/";
            string install = curl + "'Library/Install.aspx?even=k'";
            // The install page is expected to rename itself to Install.aspx.bak after running, so
            // each branch moves it back before the next.
            Action restore = () => File.Move(site + "/Library/Install.aspx.bak", site + "/Library/Install.aspx");
            Action<string> expect = urls => Assert.Equal(urls, Sh(db + "'SELECT Url FROM MenusSort; SELECT Url FROM AdminMenusSort' && grep -o 'extend=[^ ]*' " + site + "/Web.config"));
            try
            {
                // Polls for up to 90 seconds until the server answers; a first request without
                // even reports an access failure.
                Assert.Contains("访问失败", Sh("for i in $(seq 90); do curl -sf 127.0.0.1:8090/Library/Install.aspx && break; sleep 1; done"));
                // Seeds URLs with and without .html and with query strings, showing which part of
                // each URL gets rewritten.
                Sh(db + "\"INSERT INTO MenusSort(Url) VALUES ('/a.html'), ('/b.html?x=1'), ('/c'); INSERT INTO AdminMenusSort(Url) VALUES ('/d.html?y=2'), ('/e')\"");
                Assert.Contains("访问失败", Sh("curl -s 127.0.0.1:8090/Library/Install.aspx?even=iloveyou"));
                expect("/a.html\n/b.html?x=1\n/c\n/d.html?y=2\n/e\nextend=\"\"");

                // Stripping branch: with no Redirect.aspx present, .html is removed before any
                // query string and the page redirects to the site root.
                Assert.Equal("302 http://127.0.0.1:8090/", Sh(install));
                expect("/a\n/b?x=1\n/c\n/d?y=2\n/e\nextend=\"\"");
                Assert.False(File.Exists(site + "/Library/Route/Install.aspx"));
                restore();

                // A Redirect.aspx file selects the adding branch: .html is appended where missing,
                // extend becomes .html, and the response points to the route installer.
                File.WriteAllText(site + "/Library/Redirect.aspx", "ok");
                Assert.Equal("302 http://127.0.0.1:8090/Library/Route/Install.aspx", Sh(install));
                expect("/a.html\n/b.html?x=1\n/c.html\n/d.html?y=2\n/e.html\nextend=\".html\"");
                // The route installer in turn redirects to the root.
                Assert.Equal("302 http://127.0.0.1:8090/", Sh(curl + "Library/Route/Install.aspx"));
                restore();

                // With Redirect.aspx.html present the install reports failure, leaving tables and
                // config as the previous branch left them.
                File.WriteAllText(site + "/Library/Redirect.aspx.html", "ok");
                Assert.Contains("安装失败", Sh("curl -s '127.0.0.1:8090/Library/Install.aspx?even=k'"));
                expect("/a.html\n/b.html?x=1\n/c.html\n/d.html?y=2\n/e.html\nextend=\".html\"");
                Assert.Equal("error", Sh("curl -s 127.0.0.1:8090/probe"));
            }
            finally
            {
                // Runs even when an assertion fails, so the host process is stopped and the
                // temporary copy deleted.
                Sh("kill " + host.Id);
                host.WaitForExit();
                Sh("rm -rf " + site);
            }
        }
    }
}
