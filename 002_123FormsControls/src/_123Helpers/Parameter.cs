namespace _123Helpers
{
	/// <summary>
	/// A value that a gauge shows: where it stands in its display range, and a change notice
	/// under the name "CurrentValue".
	/// </summary>
	public abstract class Parameter : BaseObject
	{
		/// <summary>
		/// 0 at the bottom of the display range, 1 at the top.
		/// </summary>
		public abstract double DisplayFraction { get; }

		/// <summary>
		/// Tells the listeners to show the current value again.
		/// </summary>
		public void Changed()
		{
			RaisePropertyChanged("CurrentValue");
		}
	}
}
