/*
 * Key-value row for SQLite, holding one string Value for each unique Key.
 */
using SQLite;

namespace cyriLia.Certificati.Core.Model
{
	public class GlobalSettings
	{
		[PrimaryKey]
		public string Key { get; set; }

		public string Value { get;  set; }
	}
}
