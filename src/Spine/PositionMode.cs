namespace Spine {
	/// <summary>Controls the position mode of <see cref="PathConstraint"/> position values.</summary>
	public enum PositionMode { Fixed, Percent }
}
