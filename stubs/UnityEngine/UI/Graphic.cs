// Stand-in for the Unity engine: the UnityEngine.UI graphics. Nothing is drawn; Text and Image keep
// what the game sets on them.
namespace UnityEngine.UI
{
    /// <summary>The base of the UI elements that draw: a colour.</summary>
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        string textValue = "";

        public string text { get { return textValue; } set { textValue = value ?? ""; } }
        public int fontSize { get; set; } = 14;
        /// <summary>No font is measured: a line per line of text, each fontSize high (no wrapping).</summary>
        public float preferredHeight { get { return textValue.Length == 0 ? 0f : textValue.Split('\n').Length * fontSize; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        float fill = 1f;

        /// <summary>Clamped between 0 and 1.</summary>
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }
}
