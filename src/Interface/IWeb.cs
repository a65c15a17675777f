/*
 * Declares calls for publishing messages, user status, buddies and groups; each takes appkey and
 * secretkey first and returns its result as a string.
 */
using Et.Model;
using System.Collections.Generic;


namespace Et.Interface
{
    public interface IWeb
    {
        string PublishMessage(string appkey, string secretkey, List<PublishData> list);

        string QueryUserStatus(string appkey, string secretkey, string userid);

        string AddBuddy(string appkey, string secretkey, string userid, string friendid);

        /// <summary>
        /// Overload of AddBuddy that adds a notify flag to the same four arguments.
        /// </summary>
        string AddBuddy(string appkey, string secretkey, string userid, string friendid, bool notify);

        string DeleteBuddy(string appkey, string secretkey, string userid, string friendid);

        /// <summary>
        /// Overload of DeleteBuddy that adds a notify flag to the same four arguments.
        /// </summary>
        string DeleteBuddy(string appkey, string secretkey, string userid, string friendid, bool notify);

        string GetBuddys(string appkey, string secretkey, string userid);

        string CreateGroup(string appkey, string secretkey, string userid, string groupname, List<string> userlists);

        string GetGroups(string appkey, string secretkey, string userid);

        string CancelGroup(string appkey, string secretkey, string grougId, string userid);

        string AddGroupMember(string appkey, string secretkey, string grougId, List<string> userlists);

        /// <summary>
        /// Takes topic where CancelGroup and AddGroupMember take grougId, plus userid alongside the
        /// member list.
        /// </summary>
        string DeleteGroupMember(string appkey, string secretkey, string topic, string userid, List<string> userlists);

        string GetGroupMembers(string appkey, string secretkey, string topic, string userid);

        string LogoutGroup(string appkey, string secretkey, string topic, string userid);
    }
}
