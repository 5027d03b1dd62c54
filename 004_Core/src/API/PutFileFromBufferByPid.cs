/*
 * Uploads a buffer into a directory given by pid. Every constructor argument passes unchanged to
 * PutFileFromBuffer, and only ApiUrl is replaced, with a dir_id, name, mtime and parent_mtime
 * template.
 */
using System;
using Core.Extensions;
using Core.Utils;
using NLog;

namespace Core.API
{
    public class PutFileFromBufferByPid : PutFileFromBuffer
    {
        public PutFileFromBufferByPid(string parentPid, string fileName, byte[] buffer, DateTime mTime, DateTime parentMTime) : base(parentPid, fileName, buffer, mTime, parentMTime)
        {
        }

        public override string ApiUrl => FenbeNixApiParams.ApiUri + "/file?dir_id={0}&name={1}&mtime={2}&parent_mtime={3}";
    }
}
