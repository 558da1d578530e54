using System;
using System.IO;

namespace ftpservertransfer
{
    /// <summary>
    /// Puts a file into the database server's file area, where its loading procedures read it.
    /// The area is a folder on the database machine that the session's gcServerfilefolder names.
    /// </summary>
    public static class WebRequestput
    {
        public static void Serverfileupload(string tcServer, string tcLocalfile, string tcServerfile, Ldcommon.ldclasslibrary loLdcommon)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(loLdcommon.gcServerfilefolder))
                    throw new InvalidOperationException("no database server file area is set");
                Directory.CreateDirectory(loLdcommon.gcServerfilefolder);
                File.Copy(tcLocalfile, Path.Combine(loLdcommon.gcServerfilefolder, tcServerfile), true);
                loLdcommon.gcErrormessage = "OK File " + tcServerfile + " uploaded";
            }
            catch (Exception loEx)
            {
                loLdcommon.gcErrormessage = "ERROR: upload of " + tcLocalfile + " failed: " + loEx.Message;
            }
        }
    }
}
