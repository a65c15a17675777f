using System;

namespace Et.Im
{
    /// <summary>
    /// 连接关闭回调
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void ConnectionClosedEventHandler(Object sender, EventArgs e);
}
