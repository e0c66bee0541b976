// Stand-in for Unity's UI (UnityEngine.UI): a graphic's colour and a text's string. Nothing is drawn;
// the host reads them.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic { }
}
