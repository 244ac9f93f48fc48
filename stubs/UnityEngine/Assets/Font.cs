// Stand-in for UnityEngine.Font (Unity engine): a named font asset (no glyphs are rasterised here).
namespace UnityEngine
{
    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }
}
