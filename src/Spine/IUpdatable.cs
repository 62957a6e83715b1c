namespace Spine {
	/// <summary>An interface for Updatables</summary>
	public interface IUpdatable {
		/// <summary>
		/// Takes no time or frame arguments, so implementers must hold any state they need.
		/// </summary>
		void Update ();
	}
}
