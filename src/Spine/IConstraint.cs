namespace Spine {
	/// <summary>An interface for skeleton constraints. Constraints are evaluated 
	/// once per frame after applying animation to the pose.</summary>
	public interface IConstraint : IUpdatable {
		/// <summary>
		/// Read-only: callers can get Order, but this interface offers no setter.
		/// </summary>
		int Order { get; }
	}
}
