// Stand-in for the native share plugin (NativeShare.Share on Android): the share sheet request is recorded and succeeds.
using System.IO;
using Stubs;

public static class NativeShare
{
    public static void Share(string body, string filePath = null, string url = null, string subject = "", string mimeType = "text/html",
        bool chooser = false, string chooserText = "Select sharing app")
    {
        string file = string.IsNullOrEmpty(filePath) ? ""
            : File.Exists(filePath) ? " file " + filePath + " (" + new FileInfo(filePath).Length + " bytes)"
            : " file " + filePath + " (missing)";
        StubLog.Record("Share", "share " + mimeType + " subject \"" + subject + "\" body \"" + body + "\"" + file
            + (string.IsNullOrEmpty(url) ? "" : " url " + url) + (chooser ? " via chooser \"" + chooserText + "\"" : "") + ": shared");
    }
}
