/*
 * Blend modes Normal through Screen, numbered 0 to 3, Normal the default.
 */
namespace Spine {
    public enum BlendMode { Normal, Additive, Multiply, Screen };
}
