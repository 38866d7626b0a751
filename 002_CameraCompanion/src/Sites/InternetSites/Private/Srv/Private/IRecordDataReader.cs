/*
 * Turns a raw byte sequence from a response into one SrvRecord.
 */
using System.Collections.Generic;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal interface IRecordDataReader
    {
        SrvRecord ParseData(IEnumerable<byte> recordData);
    }
}
