using System;

namespace cyriLia.Certificati.Core.ViewModels.Data
{
    /// <summary>
    /// One row of the sent certificates list, from the device or from the SAC.
    /// </summary>
    public class SicknessNoteItemViewData
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string ProtocolId { get; set; }
        public bool Annullato { get; set; }
        public DateTime DataRilascio { get; set; }
        public DateTime DataInizio { get; set; }
        public DateTime DataFine { get; set; }
        public string TipoVisita { get; set; }
        public string TipoCertificato { get; set; }
    }
}
