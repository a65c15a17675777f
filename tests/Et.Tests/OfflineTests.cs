/*
 * Tests the SDK without a working server. Calls made with an empty app key, an empty secret or an
 * empty server address are each expected to answer an empty string. The other checks are that file
 * ids split at their first slash, that GetEtProto builds the same frame as the EtProto
 * constructor, and that Sdk.GetSdkVersion matches the version of the assembly declaring
 * EtHttpContext.
 */
using System.Collections.Generic;
using Et.File.Client;
using EtDevQuickTool;
using Et.Im;
using Et.Model;
using Xunit;

namespace Et.Tests
{
    public class OfflineTests
    {
        [Fact]
        public void MissingKeySecretOrServerSendsNothing()
        {
            // Port 1 on loopback has no listener: a call that did send would throw.
            var withServer = new EtHttpContext("127.0.0.1:1", "alice");
            var noServer = new EtHttpContext("", "alice");
            var users = new List<string> { "bob" };
            // The first pass blanks the key and the second blanks the secret. Both run against an
            // address where nothing listens.
            foreach (var call in new[] { new[] { "", "secret" }, new[] { "app", "" } })
            {
                AssertAllEmpty(withServer, call[0], call[1], users);
            }
            // Here the key and secret are both set, but the context was built with an empty server
            // address.
            AssertAllEmpty(noServer, "app", "secret", users);
        }

#pragma warning disable CS0618
        private static void AssertAllEmpty(EtHttpContext context, string key, string secret, List<string> users)
        {
            Assert.Equal("", context.Regist(key, secret, new List<UserInfo> { new UserInfo("bob") }));
            Assert.Equal("", context.QueryUserStatus(key, secret, "bob"));
            Assert.Equal("", context.PublishMessage(key, secret, new List<PublishData> { new PublishData { Message = "hi" } }));
            Assert.Equal("", context.AddBuddy(key, secret, "alice", "bob"));
            Assert.Equal("", context.AddBuddy(key, secret, "alice", "bob", true));
            Assert.Equal("", context.AddFriend(key, secret, "alice", "bob"));
            Assert.Equal("", context.DeleteBuddy(key, secret, "alice", "bob"));
            Assert.Equal("", context.DeleteBuddy(key, secret, "alice", "bob", true));
            Assert.Equal("", context.DeleteFriend(key, secret, "alice", "bob"));
            Assert.Equal("", context.GetBuddys(key, secret, "alice"));
            Assert.Equal("", context.GetFriends(key, secret, "alice"));
            Assert.Equal("", context.CreateGroup(key, secret, "alice", "team", users));
            Assert.Equal("", context.GetGroups(key, secret, "alice"));
            Assert.Equal("", context.CancelGroup(key, secret, "t1", "alice"));
            Assert.Equal("", context.AddGroupMember(key, secret, "t1", users));
            Assert.Equal("", context.DeleteGroupMember(key, secret, "t1", "alice", users));
            Assert.Equal("", context.GetGroupMembers(key, secret, "t1", "alice"));
            Assert.Equal("", context.LogoutGroup(key, secret, "t1", "alice"));
            Assert.Equal("", context.UserQuitGroup(key, secret, "t1", "alice"));
        }
#pragma warning restore CS0618

        [Fact]
        public void FileIdSplitsAtTheFirstSlashOnly()
        {
            // "group1/M00/00/00/a.jpg" gives the group "group1" and the remote name
            // "M00/00/00/a.jpg". An id with no slash, or one that starts with a slash, gives empty
            // strings for both.
            Assert.Equal("group1", FileNameService.GetGroupNameByFileId("group1/M00/00/00/a.jpg"));
            Assert.Equal("M00/00/00/a.jpg", FileNameService.GetRemoteFileNameByFileId("group1/M00/00/00/a.jpg"));
            Assert.Equal("", FileNameService.GetGroupNameByFileId("a.jpg"));
            Assert.Equal("", FileNameService.GetRemoteFileNameByFileId("a.jpg"));
            Assert.Equal("", FileNameService.GetGroupNameByFileId("/group1/a.jpg"));
            Assert.Equal("", FileNameService.GetRemoteFileNameByFileId("/group1/a.jpg"));
        }

        [Fact]
        public void ProtoFrameFromGetEtProtoCarriesItsLength()
        {
            byte[] payload = { 9, 8, 7, 6 };
            // Builds the frame both ways from the arguments 1 and 2 and a four-byte payload. Equal
            // byte arrays show that GetEtProto produces exactly what the constructor does, length
            // included.
            Assert.Equal(new EtProto(1, 2, payload).GetBytes(), new EtProto().GetEtProto(1, 2, payload).GetBytes());
        }

        [Fact]
        public void SdkVersionIsTheSdkAssemblysVersion()
        {
            // The expected value is read through reflection from the assembly that declares
            // EtHttpContext.
            Assert.Equal(typeof(EtHttpContext).Assembly.GetName().Version, Sdk.GetSdkVersion());
        }
    }
}
