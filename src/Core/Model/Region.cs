namespace cyriLia.Certificati.Core.Model
{
	public class Region
	{
		public Region(string codiceRegione, string descrizioneRegione)
		{
			CodiceRegione = codiceRegione;
			DescrizioneRegione = descrizioneRegione;
		}

		public string CodiceRegione { get; set; }

		public string DescrizioneRegione { get; set; }
	}
}
