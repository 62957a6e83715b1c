using System;

namespace Spine {
	/// <summary>Controls how a bone is mixed with the world transform when a constrained bone is applied.</summary>
	[Flags]
	public enum TransformMode {
		Normal = 0,
		/// <summary>
		/// OnlyTranslation equals 7, setting bit 4 plus both NoRotationOrReflection and NoScale.
		/// </summary>
		OnlyTranslation = (1 | 2 | 4),
		NoRotationOrReflection = 1,
		NoScale = 2,
		NoScaleOrReflection = 6
	}
}
