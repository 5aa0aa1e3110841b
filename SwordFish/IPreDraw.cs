namespace SwordFish {

	/// <summary>
	/// Implementers receive a per-frame hook with the frame's elapsed time.
	/// </summary>
	public interface IPreDraw {
		/// <summary>
		/// Called after the 'gui' gets updated but before an object's 'OnAdvanceTime' gets called.
		/// </summary>
		/// <param name="dt"></param>
		void PreDraw(float dt);
	}
}
