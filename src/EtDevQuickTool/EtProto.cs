/*
 * Builds framed packets made of two 0xff start bytes, a big-endian length, cmd, seq, the payload
 * and a trailing XOR checksum. The checksum covers the length, cmd, seq and payload. BccService
 * XORs a whole array, a prefix of it, or an index range of it.
 */
using System;
using System.Text;

namespace EtDevQuickTool
{
    class EtProto
    {
        /// <summary>
        /// Counts cmd, seq, the payload and the checksum byte, so a 4-byte payload gives 7.
        /// </summary>
        ushort length = 0;
        byte cmd = 0,
                  seq = 0,
                  bcc = 0;
        readonly ushort start_flag = 0xffff;
        byte[] data = null;

        public EtProto()
        {
            bcc = 0;
        }

        public EtProto(byte cmd,byte seq,byte[] data)
        {
            this.cmd = cmd;
            this.seq = seq;
            this.data = data;
            int dataLen = data == null ? 0 : data.Length;
            // Example: 3 data bytes give a length of 6; null data gives 3.
            this.length = (ushort)(2 + dataLen + 1);
            bcc = 0;
        }

        /// <summary>
        /// frame data that is sent
        /// </summary>
        /// <returns></returns>
        public byte[] GetBytes()
        {
            int dataLen = data == null ? 0 : data.Length;
            // The 7 fixed bytes are two start bytes, two length bytes, cmd, seq and the checksum.
            int totalLen = 7 + dataLen;
            byte[] bytes = new byte[totalLen];
            bytes[0] = 0xff;
            bytes[1] = 0xff;
            byte[] tempbit = BitConverter.GetBytes(this.length);
            // Writing tempbit[1] first puts the high byte first on a little-endian host.
            bytes[2] = tempbit[1];
            bytes[3] = tempbit[0];
            bytes[4] = cmd;
            bytes[5] = seq;
            if (dataLen > 0)
                Array.Copy(data, 0, bytes, 6, dataLen);
            // totalLen - 3 leaves out the two start bytes and the checksum slot. Example: a 1-byte
            // payload gives totalLen 8, and bytes 2 to 6 are XORed.
            byte[] bc = new byte[totalLen - 3];
            Array.Copy(bytes, 2, bc, 0, totalLen - 3);
            bcc = BccService.GetBcc(bc, bc.Length);
            bytes[totalLen - 1] = bcc;
            return bytes;
        }

        /// <summary>
        /// Builds a new frame and does not touch this instance's fields.
        /// </summary>
        public EtProto GetEtProto(byte cmd,byte seq,byte[] data)
        {
            // Returns null for empty payload.
            if (data == null || data.Length < 1)
                return null;
            EtProto proto = new EtProto();
            proto.cmd = cmd;
            proto.seq = seq;
            proto.data = data;
            proto.length = (ushort)(2 + data.Length + 1);
            return proto;
        }

        /// <summary>
        /// XOR ignores byte order, so the unswapped length still matches the checksum from
        /// GetBytes.
        /// </summary>
        public byte GetBcc()
        {
            int dataLen = data == null ? 0 : data.Length;
            int totalLen = 4 + dataLen;
            byte bcc = 0;
            byte[] bt = new byte[totalLen];
            byte[] tempBits = BitConverter.GetBytes(this.length);
            Array.Copy(tempBits, 0, bt, 0, tempBits.Length);
            bt[2] = cmd;
            bt[3] = seq;
            if (dataLen > 0)
                Array.Copy(data, 0, bt, 4, dataLen);
            for (int i = 0; i < totalLen; i++)
            {
                bcc ^= bt[i];
            }
            return bcc;
        }
    }

    class BccService
    {
        public static byte GetBcc(byte[] bt)
        {
            byte bcc = 0;
            // A null array gives 0.
            if (bt != null)
            {
                for (int i = 0; i < bt.Length; i++)
                {
                    bcc ^= bt[i];
                }
            }
            return bcc;
        }

        public static byte GetBcc(byte[] bt,int len)
        {
            byte bcc = 0;
            // A len larger than the array is clamped, so the whole array is used.
            len = bt.Length > len ? len : bt.Length;
            for (int i = 0; i < len; i++)
            {
                bcc ^= bt[i];
            }
            return bcc;
        }

        public static byte GetBcc(byte[] bt,int len,int index)
        {
            byte bcc = 0;
            // len is an exclusive end index, not a count. Example: index 2 and len 5 XOR bytes 2,
            // 3 and 4.
            len = bt.Length < len ? bt.Length : len;
            for (int i = index; i < len; i++)
            {
                bcc ^= bt[i];
            }
            return bcc;
        }
    }
}
