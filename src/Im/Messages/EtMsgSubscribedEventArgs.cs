/*
 * Event data holding a message id and the granted QoS levels. The setters are internal, so outside
 * the assembly the values are fixed once constructed.
 */
using System;

namespace Et.Im.Messages
{
	public class EtMsgSubscribedEventArgs : EventArgs
	{
        private ushort messageId;

        private byte[] grantedQosLevels;

        public EtMsgSubscribedEventArgs(ushort messageId, byte[] grantedQosLevels)
        {
            this.messageId = messageId;
            // The caller's array is stored by reference, not copied, so later changes to it show
            // here.
            this.grantedQosLevels = grantedQosLevels;
        }

        public ushort MessageId
        {
            get { return messageId; }
            internal set { messageId = value; }
        }

        public byte[] GrantedQoSLevels
        {
            get { return grantedQosLevels; }
            internal set { grantedQosLevels = value; }
        }
    }
}
