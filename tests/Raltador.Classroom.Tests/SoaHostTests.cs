/*
 * Starts the SoaHost program with dotnet as a child process, inside a temporary folder that holds
 * a copy of the tests' config.xml and an Upload file. It then checks over HTTP that the host
 * answers two command posts and serves that file. The host's first stdout line is read before any
 * request is sent. The finally block kills the process and waits for it to exit before it deletes
 * the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Raltador.Classroom.DAL.Transfer;
using Xunit;

namespace Raltador.Classroom.Tests
{
    /// <summary>
    /// The SoaHost stand-in as its own program on a free loopback port, in a working folder with
    /// the tests' config.xml and a file under Upload/.
    /// </summary>
    public class SoaHostTests
    {
        [Fact]
        public async Task HostAnswersPostsAndServesUploads()
        {
            string dir = Directory.CreateTempSubdirectory("soahost").FullName;
            File.Copy("config.xml", Path.Combine(dir, "config.xml"));
            Directory.CreateDirectory(Path.Combine(dir, "Upload"));
            File.WriteAllText(Path.Combine(dir, "Upload", "a.txt"), "课件");
            string url = $"http://127.0.0.1:{SoaCommandTests.FreePort()}/";
            // AppContext.BaseDirectory is the test output folder, for example bin/Debug/net10.0,
            // so its parent's name gives the build configuration (Debug here), and the stub's dll
            // is looked for under the same configuration.
            string configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            string dll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/SoaHost/bin", configuration, "net10.0/SoaHost.dll"));
            var host = Process.Start(new ProcessStartInfo("dotnet") { ArgumentList = { dll, url }, WorkingDirectory = dir, RedirectStandardOutput = true });
            try
            {
                // ReadLine blocks until the host writes its first line, so the requests below go
                // out only after the banner appears.
                Assert.StartsWith("SoaHost listening", host.StandardOutput.ReadLine());
                var http = new HttpClient { BaseAddress = new Uri(url) };
                async Task<T> Post<T>(string cmd, params object[] args)
                {
                    // Each command is posted to soa/classroom/ plus its path, with a body built by
                    // SoaCommandTests.Body, and the reply text is parsed as JSON into T.
                    var response = await http.PostAsync("soa/classroom/" + cmd, new StringContent(SoaCommandTests.Body(args), Encoding.UTF8));
                    return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                }

                // The returned server time must fall within the last minute of this machine's
                // clock.
                Assert.InRange(DateTime.Parse(await Post<string>("sys/gettime")), DateTime.Now.AddMinutes(-1), DateTime.Now);
                Assert.True((await Post<UserData>("rbac/login", "admin", "123456")).Result);
                // A plain GET of Upload/a.txt must return the text written above.
                Assert.Equal("课件", await http.GetStringAsync("Upload/a.txt"));
            }
            finally
            {
                host.Kill();
                host.WaitForExit();
                Directory.Delete(dir, true);
            }
        }
    }
}
