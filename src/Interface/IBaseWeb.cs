/*
 * One call registering a user list; its result is a string.
 */
using Et.Model;
using System.Collections.Generic;


namespace Et.Interface
{
    public interface IBaseWeb
    {
        string Regist(string appkey, string secretkey, List<UserInfo> list);
    }
}
