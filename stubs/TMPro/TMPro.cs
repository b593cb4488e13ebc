// Stand-in for TextMesh Pro (not the real package): texts are Graphics that keep their string.
namespace TMPro {
    public class TMP_Text : UnityEngine.UI.Graphic {
        public virtual string text { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
