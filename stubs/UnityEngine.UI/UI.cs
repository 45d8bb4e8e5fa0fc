// Stand-in for Unity UI's Button and its ColorBlock. Nothing is drawn; the button keeps its
// colours. Not Unity's code; written from what the project calls.
namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
    }

    public class Button : MonoBehaviour
    {
        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white };
    }
}
