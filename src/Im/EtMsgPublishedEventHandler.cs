using Et.Im.Messages;
using System;

namespace Et.Im
{
    /// <summary>
    /// 消息已发布成功回调
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void EtMsgPublishedEventHandler(Object sender, EtMsgPublishedEventArgs e);
}
