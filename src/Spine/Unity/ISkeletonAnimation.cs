/*
 * Contract for components exposing a read-only Skeleton, a LateUpdate call and three bone-update
 * events typed UpdateBonesDelegate.
 */
using UnityEngine;
using Spine;

namespace Spine.Unity {
	public interface ISkeletonAnimation {
		event UpdateBonesDelegate UpdateLocal;
		event UpdateBonesDelegate UpdateWorld;
		event UpdateBonesDelegate UpdateComplete;

		void LateUpdate();
		Skeleton Skeleton { get; }
	}
}
