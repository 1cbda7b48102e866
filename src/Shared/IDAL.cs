namespace cyriLia.Certificati.Shared
{
	/// <summary>
	/// Marker of the data access classes.
	/// </summary>
	public interface IDAL
	{
	}
}
