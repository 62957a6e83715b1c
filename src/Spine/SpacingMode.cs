namespace Spine {
	/// <summary>Controls the spacing mode of <see cref="PathConstraint"/> spacing values.</summary>
	public enum SpacingMode { Length, Fixed, Percent };
}
