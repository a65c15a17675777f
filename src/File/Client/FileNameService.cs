/*
 * Splits a file id of the form group/remote name at its first slash into the group part and the
 * rest.
 */
using System;

namespace Et.File.Client
{
    public class FileNameService
    {
        /// <summary>
        /// 获取group名称：文件名分隔符左边
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetGroupNameByFileId(string fileName)
        {
            string groupName = string.Empty;
            // A slash at position 0, or no slash at all, gives an empty group; for example
            // "g1/M00/a.jpg" gives "g1".
            int index = fileName.IndexOf('/');
            if (index > 0)
            {
                groupName = fileName.Substring(0, index);
            }
            return groupName;
        }


        /// <summary>
        /// 获取文件名：文件名分隔符右边
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetRemoteFileNameByFileId(string fileName)
        {
            string remoteFileName = string.Empty;
            // "g1/M00/a.jpg" gives "M00/a.jpg", so later slashes are kept; an id without a slash,
            // or one starting with a slash, gives an empty string.
            int index = fileName.IndexOf('/');
            if (index > 0)
            {
                remoteFileName = fileName.Substring(index + 1);
            }
            return remoteFileName;
        }
    }
}
