using Et.Im.Messages;
using System;

namespace Et.Im
{
    /// <summary>
    /// 消息发布回调
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void EtMsgPublishEventHandler(Object sender, EtMsgPublishEventArgs e);
}
