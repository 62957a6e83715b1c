/*
 * Interface for a component exposing its AnimationState through one read-only property.
 */
using UnityEngine;
using Spine;

namespace Spine.Unity {
	public interface IAnimationStateComponent {
		AnimationState AnimationState { get; }
	}
}
