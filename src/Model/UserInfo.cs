/*
 * Plain holder for a user's id, user name and nickname. Its constructors set nothing, the name
 * only, or the id and name; unset fields stay null.
 */
namespace Et.Model
{
    public class UserInfo
    {

        private string _userId;
        public string UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        private string _userName;
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        private string _nickName;
        public string NickName
        {
            get { return _nickName; }
            set { _nickName = value; }
        }



        public UserInfo()
        {

        }

        public UserInfo(string userName)
        {
            _userName = userName;
        }

        /// <summary>
        /// The id comes first and the name second.
        /// </summary>
        public UserInfo(string userid, string userName)
        {
            _userId = userid;
            _userName = userName;
        }

    }
}
