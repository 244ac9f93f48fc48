// Stand-in for the UniClipboard plugin (system clipboard): the text set is recorded.
using Stubs;

public static class UniClipboard
{
    public static void SetText(string text)
    {
        StubLog.Record("Clipboard", "set \"" + text + "\"");
    }
}
