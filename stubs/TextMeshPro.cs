// Stand-in for TextMeshPro: a text component that holds what was set. Not the real package.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : Component
    {
        public string text;

        public void SetText(string value)
        {
            text = value;
        }
    }
}
