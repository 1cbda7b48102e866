/*
 * Extension methods that move dates between UTC and the device's local time zone, parse and format
 * them, build the full practitioner URN and apply several text replacements at once. Parsing goes
 * through AsUtcDateTime, which hands Local results to AsUtcTimeExact. The formatting helpers all
 * go through AsLocalTimeExact first, so they expect UTC or Unspecified input. AsUtcTimeExact and
 * AsLocalTimeManual work out the zone offset by hand and mirror each other.
 */
using System;
using System.Linq;
using System.Xml;

namespace cyriLia.Certificati.Core
{
	/// <summary>
	/// Metodi di estensione per la conversione di date.
	/// </summary>
	public static class DateTimeConvertsExtensions
	{
		/// <summary>
		/// Converte la stringa in input in un <see cref="DateTime"/> UTC.
		/// </summary>
		/// <param name="input">Stringa in input.</param>
		/// <exception cref="ArgumentException">La stringa in input non è un valore datetime valido.</exception>
		/// <returns>Un valore <see cref="DateTime"/> UTC.</returns>
		public static DateTime AsUtcDateTime(this string input)
		{
			DateTime value;

			// The attempts run in order and stop at the first success: a culture-aware parse with
			// RoundtripKind (a trailing Z stays Utc, an explicit offset becomes Local), then a
			// plain parse, then the exact Constants formats. Null or unreadable input fails all
			// three and throws.
			if (
				!DateTime.TryParse(input, System.Globalization.DateTimeFormatInfo.CurrentInfo, System.Globalization.DateTimeStyles.RoundtripKind, out value)
				&& !DateTime.TryParse(input, out value)
				&& !DateTime.TryParseExact(input, new[] { Constants.DateTimeFormat, Constants.MessageDateTimeFormat, Constants.DisplayDateTimeFormat }, System.Globalization.DateTimeFormatInfo.CurrentInfo, System.Globalization.DateTimeStyles.None, out value))
			{
				throw new ArgumentException("La stringa in input non è un valore datetime valido.");
			}

			// Only Local results are shifted: "2021-07-01T12:00:00Z" comes back as 12:00 Utc, and
			// an Unspecified value is returned with its kind unchanged.
			if (value.Kind == DateTimeKind.Local)
			{
				value = AsUtcTimeExact(value);
			}
			return value;
		}

		/// <summary>
		/// Rappresenta il valore del <see cref="DateTime"/> come una stringa nel formato specificato, in base alle impostazioni cultura correnti.
		/// </summary>
		/// <param name="dateTime">Data, in formato UTC, da convertire.</param>
		/// <param name="format">Formato con il quale restituire la stringa.</param>
		/// <returns>La rappresentazione testuale di <see cref="DateTime"/>.</returns>
		public static string AsString(this DateTime dateTime, string format)
		{
			// ToLocalTime treats Unspecified input as UTC and leaves Local input untouched.
			return AsLocalTimeExact(dateTime).ToString(format);
		}

		/// <summary>
		/// Restituisce una rappresentazione sotto forma di stringa estesa della data specificata nel formato del fuso orario locale.
		/// </summary>
		/// <param name="dateTime">Data, in formato UTC, da convertire.</param>
		/// <returns>Data rappresentata sotto forma di stringa.</returns>
		public static string AsLongDateString(this DateTime dateTime)
		{
			return AsLocalTimeExact(dateTime).ToLongDateString();
		}

		/// <summary>
		/// Restituisce una rappresentazione sotto forma di stringa breve della data specificata nel formato del fuso orario locale.
		/// </summary>
		/// <param name="dateTime">Data, in formato UTC, da convertire.</param>
		/// <returns>Data rappresentata sotto forma di stringa.</returns>
		public static string AsShortDateString(this DateTime dateTime)
		{
			return AsLocalTimeExact(dateTime).ToShortDateString();
		}

		/// <summary>
		/// Converte una data dal fuso orario del computer corrente al tempo universale coordinato (UTC).
		/// </summary>
		/// <param name="dateTime">Data da convertire.</param>
		/// <returns>Oggetto <see cref="DateTime"/> rappresentante l'ora UTC che corrisponde all'elemento <see cref="DateTime"/> nel fuso orario locale.</returns>
		public static DateTime AsUtcTimeExact(this DateTime dateTime)
		{
			DateTime res;
			if (dateTime.Kind == DateTimeKind.Local)
			{
				// The offset is the base offset plus the covering rule's daylight delta when the
				// date is in daylight time. With base +01:00 and a one-hour delta, local 14:00 in
				// July gives an offset of 2 h and 12:00 Utc.
				var offset = TimeZoneInfo.Local.BaseUtcOffset;
				var rule = TimeZoneInfo.Local.GetAdjustmentRules().FirstOrDefault(r => dateTime >= r.DateStart && dateTime <= r.DateEnd);
				if (rule != null && TimeZoneInfo.Local.IsDaylightSavingTime(dateTime))
					offset = offset.Add(rule.DaylightDelta);

				res = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc).Subtract(offset);
			}
			else
			{
				// Utc input comes back unchanged, and ToUniversalTime treats Unspecified input as
				// local.
				res = dateTime.ToUniversalTime();
			}
			return res;
		}

		/// <summary>
		/// Converte una data dai tempi universali coordinati (UTC) al fuso orario locale del computer corrente.
		/// </summary>
		/// <param name="dateTime">Data da convertire.</param>
		/// <returns>Oggetto <see cref="DateTime"/> rappresentante l'ora locale che corrisponde all'elemento <see cref="DateTime"/> nel fuso orario locale.</returns>
		public static DateTime AsLocalTimeExact(this DateTime dateTime)
		{
			return dateTime.ToLocalTime();
		}

		/// <summary>
		/// Converte una data dai tempi universali coordinati (UTC) al fuso orario locale del computer corrente.
		/// </summary>
		/// <remarks>
		/// Se la conversione non calcola correttamente l'ora legale è possibile utilizzare questo metodo in alternativa a <see cref="AsLocalTimeExact"/>.
		/// </remarks>
		/// <param name="dateTime">Data da convertire.</param>
		/// <returns>Oggetto <see cref="DateTime"/> rappresentante l'ora locale che corrisponde all'elemento <see cref="DateTime"/> nel fuso orario locale.</returns>
		public static DateTime AsLocalTimeManual(this DateTime dateTime)
		{
			// Unspecified input is taken as UTC, and rebuilding it keeps only whole milliseconds.
			if (dateTime.Kind == DateTimeKind.Unspecified)
			{
				dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond, DateTimeKind.Utc);
			}

			DateTime res;
			if (dateTime.Kind == DateTimeKind.Utc)
			{
				// The same offset as in AsUtcTimeExact is added instead of subtracted, so 12:00
				// Utc in July becomes 14:00 Local.
				var offset = TimeZoneInfo.Local.BaseUtcOffset;
				var rule = TimeZoneInfo.Local.GetAdjustmentRules().FirstOrDefault(r => dateTime >= r.DateStart && dateTime <= r.DateEnd);
				if (rule != null && TimeZoneInfo.Local.IsDaylightSavingTime(dateTime))
					offset = offset.Add(rule.DaylightDelta);
				res = DateTime.SpecifyKind(dateTime, DateTimeKind.Local).Add(offset);
			}
			else
			{
				res = dateTime.ToLocalTime();
			}
			return res;
		}

		/// <summary>
		/// Ottiene la stringa dell'ID del medico
		/// </summary>
		/// <param name="practitioner">Medico corrente</param>
		/// <returns>Id completo del medico</returns>
		public static string GetFullPractitionerId(this Model.Practitioner practitioner)
		{
			// Context.GetCurrentPractitioner strips this same prefix to recover the bare Id.
			return $"urn:rete.valvivex.it:personnelregistry:personnel:{practitioner.Id}";
		}

		/// <summary>
		/// Ottiene una data monodimensionale da inviare nei messaggi SOAP.
		/// Problemi di TimeZone potrebbero richiedere tempi differenti. Soprattutto con i mesi estivi.
		/// Problemi noti solo in dataDiNascita.
		/// </summary>
		/// <param name="dateTime">La data di nascità da verificare</param>
		/// <returns>Il valore della data reale da utilizzare</returns>
		public static string AdjustDateOfBirth(this DateTime dateTime)
		{
			try
			{
				// With Local mode, a Utc value is converted first and an Unspecified one is taken
				// as local. Parse then reads the string back as local time, so the output shows
				// the local calendar day.
				var localDate = DateTime.Parse(XmlConvert.ToString(dateTime, XmlDateTimeSerializationMode.Local));
				return localDate.ToString(Constants.DisplayDateTimeFormat);
			}
			catch { }
			// Reached only when the round trip throws: any non-midnight hour is pushed to the next
			// day. For example, 23:00 on the 10th becomes 00:00 on the 11th, and 22:30 becomes
			// 00:30 because the minutes are kept.
			if (dateTime.Hour > 0)
				dateTime = dateTime.AddHours(24 - dateTime.Hour);
			return dateTime.ToString(Constants.DisplayDateTimeFormat);
		}

		/// <summary>
		/// Esegue una serie di sostituzioni testuali per la stringa originale.
		/// </summary>
		/// <param name="value">Originale</param>
		/// <param name="oldValues">Valori da trovare</param>
		/// <param name="newValue">Sostituzione da applicare</param>
		/// <returns>Stringa modificata</returns>
		public static string Replace(this string value, string[] oldValues, string newValue)
		{
			// Null input yields an empty string, not null.
			if (value is null)
				return "";
			var sb = new System.Text.StringBuilder(value);
			foreach (var oldValue in oldValues)
			{
				// Replacements apply in array order, so each one sees the result of the previous
				// ones. A null or empty entry makes StringBuilder.Replace throw.
				sb = sb.Replace(oldValue, newValue);
			}
			return sb.ToString();
		}
	}
}
