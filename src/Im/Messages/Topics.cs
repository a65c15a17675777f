/*
 * Provides a fixed set of named strings as static fields, each computed once by a DecodeStr call
 * when the class is first used, so other code can refer to the same value by field name rather
 * than repeating the call.
 */
using System;

namespace Et.Im.Messages
{
    public class Topics
    {

        /// <summary>
        /// Static readonly fields are assigned by the type initializer before any of them is read,
        /// and cannot be reassigned afterwards.
        /// </summary>
        public static readonly String Syskick = IdenCore.Controls.Cr.DecodeStr(0);
        public static readonly String Offline = IdenCore.Controls.Cr.DecodeStr(20);
        /// <summary>
        /// Online passes the same DecodeStr argument as Syskick.
        /// </summary>
        public static readonly String Online = IdenCore.Controls.Cr.DecodeStr(0);
        public static readonly String Chat = IdenCore.Controls.Cr.DecodeStr(40);
        public static readonly String ChatEx = IdenCore.Controls.Cr.DecodeStr(54);
        public static readonly String Systime = IdenCore.Controls.Cr.DecodeStr(74);
        public static readonly String Status = IdenCore.Controls.Cr.DecodeStr(100);
        public static readonly String Token = IdenCore.Controls.Cr.DecodeStr(124);
        public static readonly String BuddyStateOnlineList = IdenCore.Controls.Cr.DecodeStr(146);
        public static readonly String NoticeAddBuddy = IdenCore.Controls.Cr.DecodeStr(186);
        public static readonly String StateSubBuddies = IdenCore.Controls.Cr.DecodeStr(224);
        public static readonly String StateUnSubBuddies = IdenCore.Controls.Cr.DecodeStr(270);
        public static readonly String NoticeRemoveBuddy = IdenCore.Controls.Cr.DecodeStr(320);
        public static readonly String NoticeFileTo = IdenCore.Controls.Cr.DecodeStr(364);
        public static readonly String NoticeVideo = IdenCore.Controls.Cr.DecodeStr(380);
}
}
