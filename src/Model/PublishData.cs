namespace Et.Model
{
    /// <summary>
    /// 一条离线消息; an empty Topic sends it to the topic of the app key.
    /// </summary>
    public class PublishData
    {

        private string _topic;
        public string Topic
        {
            get { return _topic; }
            set { _topic = value; }
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        private string _subject;
        public string Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }

        private string _role;
        public string Role
        {
            get { return _role; }
            set { _role = value; }
        }

    }
}
