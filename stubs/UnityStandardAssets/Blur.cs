// Stand-in for the standard assets' Blur camera effect (the engine is not here); nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : MonoBehaviour
    {
    }
}
