/*
 * Callback type that takes an ISkeletonAnimation and returns nothing, used by ISkeletonAnimation's
 * events.
 */
namespace Spine.Unity {
	public delegate void UpdateBonesDelegate (ISkeletonAnimation animated);
}
