/*
 * Mix directions In and Out, numbered 0 and 1; In is the default.
 */
namespace Spine {
	public enum MixDirection { In, Out }
}
