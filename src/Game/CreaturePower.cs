
namespace Game {
	/// <summary>
	/// Base for periodic creature abilities; subclasses must free any scene objects they create.
	/// </summary>
	public abstract class CreaturePower {
		public abstract void update(float elapsedTime);
		public abstract void free();
		
		/// <summary>
		/// The Creature that this power refers to.
		/// </summary>
		protected Creature owner_;
		
		/// <summary>
		/// The owner is fixed for the power's life.
		/// </summary>
		public CreaturePower(Creature owner) {
			owner_ = owner;
		}
	}
}
