/*
 * Runs the SDK's HTTP, upload and balance-server calls against an EtServer bound to free loopback
 * ports and checks the JSON answers. xUnit builds a new instance for each test, so each test gets
 * a fresh server with empty state. The constructor starts the server and an EtHttpContext aimed
 * straight at its HTTP address, and Dispose stops whatever the server field holds. Ok parses an
 * answer and requires code 0, so most steps also act as success checks; Register and CreateGroup
 * wrap the usual setup, with alice as group owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Core;
using Et.Banlance;
using Et.Http;
using Et.Im;
using Et.Model;
using Et.Stubs;
using Et.Utility;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Et.Tests
{
    /// <summary>
    /// The SDK's calls against the stand-in servers, started anew for each test.
    /// </summary>
    public class ServerTests : IDisposable
    {
        private const string Key = "app";
        private const string Secret = "secret";
        /// <summary>
        /// Both ports are picked by FreePort when the instance is built, before the server binds
        /// them.
        /// </summary>
        private readonly string address = string.Format("127.0.0.1:{0}", FreePort());
        private readonly int balancePort = FreePort();
        private EtServer server;
        private readonly EtHttpContext context;

        public ServerTests()
        {
            server = Started();
            context = new EtHttpContext(address, "alice");
        }

        /// <summary>
        /// Only the Key/Secret pair is known to this server, so a request signed with any other
        /// secret is refused with 401.
        /// </summary>
        private EtServer Started()
        {
            EtServer started = new EtServer(address, string.Format("127.0.0.1:{0}", balancePort), new Dictionary<string, string> { { Key, Secret } });
            started.Start();
            return started;
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>
        /// Binding port 0 lets the operating system choose an unused port. The method reads that
        /// port and then releases it for EtServer to bind.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Fails the test unless the answer's code is 0, then returns the parsed object for further
        /// checks.
        /// </summary>
        private static JObject Ok(string answer)
        {
            JObject json = JObject.Parse(answer);
            Assert.Equal(0, (int)json["code"]);
            return json;
        }

        private static string[] Names(JToken list)
        {
            return list.Select(t => (string)t).ToArray();
        }

        private void Register(params string[] names)
        {
            Ok(context.Regist(Key, Secret, names.Select(n => new UserInfo(n)).ToList()));
        }

        private string CreateGroup(params string[] members)
        {
            return (string)Ok(context.CreateGroup(Key, Secret, "alice", "team", members.ToList()))["topic"];
        }

        [Fact]
        public void RegistersUsersAndAnswersTheirStatus()
        {
            // A nickname containing quotes must not break the registration. The answer still needs
            // code 0 and both names, in the order they were sent.
            JObject answer = Ok(context.Regist(Key, Secret, new List<UserInfo> { new UserInfo("alice") { NickName = "Al \"Ace\"" }, new UserInfo("bob") }));
            Assert.Equal(new[] { "alice", "bob" }, Names(answer["registered"]));
            Assert.True((bool)Ok(context.QueryUserStatus(Key, Secret, "bob"))["registered"]);
            // zed was never registered, so the status call still succeeds but reports false.
            Assert.False((bool)Ok(context.QueryUserStatus(Key, Secret, "zed"))["registered"]);
        }

        [Fact]
        public void AddsListsAndDeletesBuddies()
        {
            Register("alice", "bob", "carol");
            // Without the optional flag, notified is false; passing true makes it come back true.
            Assert.False((bool)Ok(context.AddBuddy(Key, Secret, "alice", "bob"))["notified"]);
            Assert.True((bool)Ok(context.AddBuddy(Key, Secret, "alice", "carol", true))["notified"]);
            // Buddies come back in the order they were added: bob, then carol.
            Assert.Equal(new[] { "bob", "carol" }, Names(Ok(context.GetBuddys(Key, Secret, "alice"))["buddies"]));
            Ok(context.DeleteBuddy(Key, Secret, "alice", "bob"));
            Assert.True((bool)Ok(context.DeleteBuddy(Key, Secret, "alice", "carol", true))["notified"]);
            Assert.Empty(Ok(context.GetBuddys(Key, Secret, "alice"))["buddies"]);
        }

        [Fact]
        public void CreatesListsAndCancelsGroups()
        {
            Register("alice", "bob");
            string topic = CreateGroup("bob");
            Assert.Equal(topic, (string)Ok(context.GetGroups(Key, Secret, "bob"))["groups"][0]["topic"]);
            // Only the owner may cancel a group. bob, who is only a member, gets 403; alice then
            // succeeds and afterwards belongs to no group.
            Assert.Equal(403, (int)JObject.Parse(context.CancelGroup(Key, Secret, topic, "bob"))["code"]);
            Ok(context.CancelGroup(Key, Secret, topic, "alice"));
            Assert.Empty(Ok(context.GetGroups(Key, Secret, "alice"))["groups"]);
        }

        [Fact]
        public void AddsListsDeletesAndLosesGroupMembers()
        {
            Register("alice", "bob", "carol");
            string topic = CreateGroup("bob");
            Ok(context.AddGroupMember(Key, Secret, topic, new List<string> { "carol" }));
            // The owner is listed first, then the creation members, then added ones: alice, bob,
            // carol.
            Assert.Equal(new[] { "alice", "bob", "carol" }, Names(Ok(context.GetGroupMembers(Key, Secret, topic, "alice"))["members"]));
            // The delete answer already carries the members that remain.
            Assert.Equal(new[] { "alice", "carol" }, Names(Ok(context.DeleteGroupMember(Key, Secret, topic, "alice", new List<string> { "bob" }))["members"]));
            Ok(context.LogoutGroup(Key, Secret, topic, "carol"));
            Assert.Equal(new[] { "alice" }, Names(Ok(context.GetGroupMembers(Key, Secret, topic, "alice"))["members"]));
        }

        [Fact]
        public void PublishesToTheAppKeyOrAGroupAndRefusesTheRest()
        {
            Register("alice", "bob");
            string topic = CreateGroup("bob");
            // The first message has no topic, so the answer lists Key for it. The topics come back
            // in message order: Key, then the group's topic.
            List<PublishData> messages = new List<PublishData>
            {
                new PublishData { Message = "hello", Subject = "s", Role = "r" },
                new PublishData { Message = "team", Topic = topic }
            };
            JObject answer = Ok(context.PublishMessage(Key, Secret, messages));
            Assert.Equal(2, (int)answer["published"]);
            Assert.Equal(new[] { Key, topic }, Names(answer["topics"]));
            // A topic that is neither the key, a group nor a user gets 404. A wrong secret fails
            // the signature check and gets 401.
            string unknown = context.PublishMessage(Key, Secret, new List<PublishData> { new PublishData { Message = "x", Topic = "nobody" } });
            Assert.Equal(404, (int)JObject.Parse(unknown)["code"]);
            Assert.Equal(401, (int)JObject.Parse(context.QueryUserStatus(Key, "wrong", "alice"))["code"]);
        }

        [Fact]
        public void UploadsAFileWithProgressAndGivesItBack()
        {
            // The file holds 5000 'x' characters plus "end", 5003 bytes in all, so the last
            // UploadSize reported to the progress callback must equal 5003.
            string path = Path.GetTempFileName();
            System.IO.File.WriteAllText(path, new string('x', 5000) + "end");
            long uploaded = 0;
            string answer = ClsHttpWeb.FileUploader(path, string.Format("http://{0}/upload", address), p => uploaded = (long)((Hashtable)p)["UploadSize"]);
            JObject json = Ok(answer);
            Assert.Equal(5003, uploaded);
            // The MD5 of the stored bytes must equal that of the file on disk, so the multipart
            // framing cannot have leaked into what was kept.
            Assert.Equal(ClsTools.GetFileMD5(path), (string)json["md5"]);
            // The returned file id is also the path for a GET, and the text read back must equal
            // the file.
            string url = string.Format("http://{0}/{1}", address, json["fileid"]);
            Assert.Equal(System.IO.File.ReadAllText(path), ClsHttpWeb.Request(url, UrlMethod.Get, UrlContentType.Default, null));
        }

        [Fact]
        public void BinaryBalanceFindsTheServerAndKeepsItCached()
        {
            // Stopping the server first lets the context be built while the balance port is
            // closed. Started then binds the same ports again for the first request.
            server.Stop();
            EtConfig config = new EtConfig(Key, Secret, "127.0.0.1", balancePort, "alice");
            // Made while no balance server answers: the context asks its config again later.
            EtHttpContext early = new EtHttpContext(config);
            server = Started();
            Ok(early.Regist(Key, Secret, new List<UserInfo> { new UserInfo("alice") }));
            // After the request, the config holds the HTTP address for ServerType.WS. Once the
            // server stops it still answers that address, so the answer comes from its cache.
            Assert.Equal(address, config.GetServerInfoByType(ServerType.WS));
            server.Stop();
            Assert.Equal(address, config.GetServerInfoByType(ServerType.WS));
            // A balance server that takes the connection but never answers gives no address.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            // The listener accepts the connection but never writes, and the config returns an
            // empty string rather than waiting forever.
            Assert.Equal("", new EtConfig(Key, Secret, "127.0.0.1", ((IPEndPoint)silent.LocalEndpoint).Port, "alice").GetServerInfoByType(ServerType.WS));
            silent.Stop();
        }

        [Fact]
        public void CompatibleBalanceFindsTheServerAndKeepsItCached()
        {
            // The final true argument puts the config in compatible mode.
            EtConfig config = new EtConfig(Key, Secret, "127.0.0.1", balancePort, "alice", true);
            Assert.Equal(address, config.GetServerInfoByType(ServerType.WS));
            // An empty app key gets an empty address even though the server is running.
            Assert.Equal("", new EtConfig("", Secret, "127.0.0.1", balancePort, "alice", true).GetServerInfoByType(ServerType.WS));
            server.Stop();
            // The server is down, so the address can only come from the config's cache.
            Assert.Equal(address, config.GetServerInfoByType(ServerType.WS));
        }

        [Fact]
        public void OlderBalanceClientFindsTheServerAndAWrongSignatureGetsNone()
        {
            // The answer's data is the HTTP address, and SessionTimeOut is false because its
            // timeout has not yet run out.
            LBResponse response = new EtBanlanceService("127.0.0.1", balancePort, "alice").GetServerInfo(ServerType.WS);
            Assert.Equal(address, response.data);
            Assert.False(response.SessionTimeOut);
            // The signature is set to 32 '0' characters instead of one computed from the token and
            // timestamp. The server is expected to refuse it and return empty data.
            LBRequest forged = new LBRequest { version = 1, requestTpye = 2, uid = "alice", timestamp = ClsTools.GetTimstamp(), md5 = new string('0', 32) };
            Assert.Equal("", forged.DoRequest("127.0.0.1", balancePort).data);
        }
    }
}
