/*
 * Checks that HttpUtils.GetAsync builds its URL from SystemSetting.RemoteApi plus the Apis key,
 * encodes values from an anonymous object into the query string and reads the JSON body into
 * ZHResponse<T>. A local HttpListener plays the server.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CALVADOR.Plugin.Tools.Component.Http;
using CALVADOR.Plugin.Tools.Model;
using CALVADOR.Plugin.Tools.Model.Dtos;
using CALVADOR.Plugin.Tools.Model.Enum;
using Xunit;

namespace CALVADOR.Plugin.Tools.Tests
{
    public class HttpUtilsTests
    {
        [Fact]
        public async Task ApiKeyIsJoinedToRemoteApiAndTheBodyReadIntoTheResponse()
        {
            // Binding to port 0 lets the system pick a free port; the probe is stopped so
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // RemoteApi ends in a slash, and the relative key "tool/last-version" is expected to
            // yield the path "/api/tool/last-version".
            GlobalConfig.SystemSetting = new SystemSetting { RemoteApi = $"http://127.0.0.1:{port}/api/" };

            // The request starts before GetContextAsync so the listener has something to accept.
            // The value contains a space, "&", "#" and a non-ASCII character, and it must arrive
            // unchanged.
            var request = HttpUtils.GetAsync<ZHResponse<ExternalToolUpdateLogsDto>>(Apis.GetLastVersionForTool, new { name = "a b&c#中" });
            var context = await listener.GetContextAsync();
            var body = Encoding.UTF8.GetBytes("{\"ErrorCode\":0,\"Data\":{\"Version\":\"1.2.3\",\"FilePath\":\"x.zip\"}}");
            context.Response.OutputStream.Write(body, 0, body.Length);
            // Closing the response ends it, which lets the pending request finish and deserialize
            // the body.
            context.Response.Close();
            var response = await request;

            Assert.Equal("/api/tool/last-version", context.Request.Url.AbsolutePath);
            Assert.Equal("a b&c#中", context.Request.QueryString["name"]);
            Assert.Equal("1.2.3", response.Data.Version);
            Assert.Equal("x.zip", response.Data.FilePath);
        }
    }
}
