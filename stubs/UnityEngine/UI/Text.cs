// Stand-in for UnityEngine.UI.Text (Unity UI): a graphic showing a string in a font.
namespace UnityEngine.UI
{
    /// <summary>
    /// Keeps only the string, font and alignment; setting them marks nothing for redraw or
    /// relayout, unlike Unity's Text, whose setters dirty its vertices and layout. A null string
    /// becomes empty, as in Unity.
    /// </summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] private string _text = "";
        [SerializeField] private Font _font;
        [SerializeField] private TextAnchor _alignment = TextAnchor.UpperLeft;

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public Font font
        {
            get { return _font; }
            set { _font = value; }
        }

        public TextAnchor alignment
        {
            get { return _alignment; }
            set { _alignment = value; }
        }
    }
}
