/*
 * Three mix poses numbered 0 to 2, with Setup as the default.
 */
namespace Spine {
	public enum MixPose { Setup, Current, CurrentLayered }
}
