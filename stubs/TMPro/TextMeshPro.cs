// Stand-in for TextMesh Pro's text and font types (the engine is not here); nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Asset : ScriptableObject
    {
        public int hashCode;
        public Material material;
    }

    public class TMP_FontAsset : TMP_Asset
    {
        public List<TMP_FontAsset> fallbackFontAssets = new List<TMP_FontAsset>();
    }

    public static class TMP_MaterialManager
    {
        public static Material GetFallbackMaterial(Material sourceMaterial, Material targetMaterial) => targetMaterial;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        public TMP_FontAsset font { get; set; }
        public Material fontMaterial { get; set; }
        public float fontSize { get; set; }
        public float fontSizeMax { private get; set; }
        // host: reads the text to print it
        public string text { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
