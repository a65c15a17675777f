/*
 * Builds a request whose body is a 16-byte group field followed by a second string, and parses a
 * fixed-layout response into a group name, an IP string and a port. Instance lazily creates one
 * shared object, but GetRequest returns a new request each time, with both Body and Header filled.
 */
namespace Et.File.Client
{
    using System;

    public class QUERY_UPDATE : FDFSRequest
    {
        private static QUERY_UPDATE cmd = null;

        public class Response
        {
            public string GroupName;
            public string IPStr;
            public int Port;

            public Response(byte[] responseByte)
            {
                // Bytes 0–15 hold the group name. TrimEnd(new char[1]) strips trailing '\0'
                // padding.
                byte[] dst = new byte[0x10];
                Array.Copy(responseByte, dst, 0x10);
                this.GroupName = Et.File.Client.Util.ByteToString(dst).TrimEnd(new char[1]);
                // Bytes 16–30 (15 bytes) hold the IP text, decoded with FDFSConfig.Charset.
                byte[] buffer2 = new byte[15];
                Array.Copy(responseByte, 0x10, buffer2, 0, 15);
                this.IPStr = new string(FDFSConfig.Charset.GetChars(buffer2)).TrimEnd(new char[1]);
                // The port comes from the 8 bytes at offset 31 (16 + 15), so responseByte needs at
                // least 39 bytes or Array.Copy throws.
                byte[] buffer3 = new byte[8];
                Array.Copy(responseByte, 0x1f, buffer3, 0, 8);
                this.Port = (int) Et.File.Client.Util.BufferToLong(buffer3, 0);
            }
        }
        public static QUERY_UPDATE Instance
        {
            get
            {
                if (cmd == null)
                {
                    cmd = new QUERY_UPDATE();
                }
                return cmd;
            }
        }
        private QUERY_UPDATE()
        {
        }

        public override FDFSRequest GetRequest(params object[] paramList)
        {
            // Exactly two strings are expected. The first fills the 16-byte field and the second
            // follows it.
            if (paramList.Length != 2)
            {
                throw new FDFSException("参数错误");
            }
            QUERY_UPDATE query_update = new QUERY_UPDATE();
            string str = (string) paramList[0];
            string str2 = (string) paramList[1];
            if (str.Length > 0x10)
            {
                throw new FDFSException("The max length of fileId is 16");
            }
            byte[] src = Et.File.Client.Util.StringToByte(str);
            byte[] dst = Et.File.Client.Util.StringToByte(str2);
            // If "group1" yields 6 bytes and the second string yields 10, the body is 26 bytes,
            // and bytes 6–15 stay zero from the array's initialization.
            int length = 0x10 + dst.Length;
            byte[] dstArray = new byte[length];
            Array.Copy(src, 0, dstArray, 0, src.Length);
            Array.Copy(dst, 0, dstArray, 0x10, dst.Length);
            query_update.Body = dstArray;
            // The header carries the body length, the command code 0x67 and a status of 0.
            query_update.Header = new FDFSHeader((long) length, 0x67, 0);
            return query_update;
        }
    }
}
