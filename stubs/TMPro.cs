// Stand-in for TextMesh Pro (TMPro), the text asset: a component that holds a text and its font size.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text = "";
        public float fontSize = 36;
    }
}
