using Et.Im.Messages;
using System;

namespace Et.Im
{
    /// <summary>
    /// 消息已订阅回调
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void EtMsgSubscribedEventHandler(Object sender, EtMsgSubscribedEventArgs e);
}
