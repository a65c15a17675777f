using System;

namespace Et.Im.Messages
{
	/// <summary>
	/// Carries a subscription's message id and granted QoS levels; only this assembly can change
	/// them after construction.
	/// </summary>
	public class EtMsgSubscribedEventArgs : EventArgs
	{
        private ushort messageId;

        private byte[] grantedQosLevels;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EtMsgSubscribedEventArgs(ushort messageId, byte[] grantedQosLevels)
        {
            this.messageId = messageId;
            // The array is stored as given, so later changes by the caller show through
            // GrantedQoSLevels.
            this.grantedQosLevels = grantedQosLevels;
        }

        public ushort MessageId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return messageId; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal set { messageId = value; }
        }

        public byte[] GrantedQoSLevels
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return grantedQosLevels; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal set { grantedQosLevels = value; }
        }
    }
}
