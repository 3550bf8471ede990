namespace GaiaExtender_GPS
{
	/// <summary>
	/// Direction indicator
	/// </summary>
	public enum DirectionIndicator
	{
		/// <summary>
		/// North is the default value, so any direction that is never set reads as North.
		/// </summary>
		North,
		South,
		East,
		West
	}
}
