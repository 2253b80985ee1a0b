// A stand-in for Unity's UI and TextMesh Pro, which can't be had here: only what src/ calls.
// It draws nothing: it keeps the values that the scripts set.
namespace UnityEngine.UI
{
    // Its object needs a RectTransform, as in Unity.
    public class Image : Behaviour
    {
        public RectTransform rectTransform => (RectTransform)transform;
    }
}

namespace UnityEngine.Serialization
{
    // Only so that the namespace exists for the scripts' using.
    public class FormerlySerializedAsAttribute : System.Attribute { }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text;
    }
}
