/*
 * Interface exposing a component's SkeletonDataAsset and Skeleton as read-only properties.
 */
using UnityEngine;
using Spine;

namespace Spine.Unity {
	public interface ISkeletonComponent {
		SkeletonDataAsset SkeletonDataAsset { get; }
		Skeleton Skeleton { get; }
	}
}
