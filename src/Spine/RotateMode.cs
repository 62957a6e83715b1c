namespace Spine {
	/// <summary>Controls the rotate mode of <see cref="PathConstraint"/> rotate values.</summary>
	public enum RotateMode { Tangent, Chain, ChainScale };
}
