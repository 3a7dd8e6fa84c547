using FenveNor.Tacho.ExtCommands;
using System;

namespace PelnoNex.Service
{
    /// <summary>
    /// Holds the state of one file's upload, filled phase by phase and read back by the client.
    /// </summary>
    public class UploadHelperItem
    {
        /// <summary>
        /// Upload file this state belongs to; kept internal to the service assembly.
        /// </summary>
        internal UploadFile Uplf { get; set; }

        /// <summary>
        /// true ... fáze proběhla v pořádku; false ... známka chyby
        /// </summary>
        public bool PhaseState { get; set; }
        /// <summary>
        /// state o nahrání topu na avRTS.  false...došlo k chybě
        /// </summary>
        public bool UploadStateAv { get; set; }
        /// <summary>
        /// state o nahrání Online až do konce.  false...došlo k chybě
        /// </summary>
        public bool UploadState { get; set; }

        /// <summary>
        /// text upřesňující fázi, případně chybu
        /// </summary>
        public string PhaseMessage { get; set; }

        /// <summary>
        /// uložený soubor
        /// </summary>
        public string File { get; set; }

        /// <summary>
        /// uložený soubor
        /// </summary>
        public string FullFile { get; set; }

        /// <summary>
        /// jméno řidiče v Name_Number
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Číslo řidiče v Name_Number
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// jméno řidiče přečtené z karty
        /// </summary>
        public string ReadName { get; set; }
        /// <summary>
        /// Číslo řidiče přečtené z karty
        /// </summary>
        public string ReadNumber { get; set; }
        /// <summary>
        /// character 1 nastavuje WarnLock
        /// </summary>
        public bool WarnLockState { get; set; }
        /// <summary>
        /// Číslo řidiče přečtené z karty na RTS2
        /// </summary>
        public string ErwReadNumber { get; set; }

        /// <summary>
        /// jméno sjezdu přečtené na RTS2
        /// </summary>
        public string ErwReadName { get; set; }

        /// <summary>
        /// typ sjezdu: D ...DriverCard, C ...CompanyCard, W ...WorkshopCard, F ...ControlActivityCard, T ...Tacho40 - Soubory DDD
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// příjmení držitele karty
        /// </summary>
        public string Surname { get; set; }

        /// <summary>
        /// jméno držitele karty
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// čas vytažení karty z nejsledující čteční
        /// </summary>
        public DateTime ReadoutTime { get; set; }

        /// <summary>
        /// nejstarší data stažená o této kartě
        /// </summary>
        public DateTime FirstData { get; set; }

        /// <summary>
        /// nejmladší data stažená o této kartě
        /// </summary>
        public DateTime LastData { get; set; }

        /// <summary>
        /// datum do kterého je nutné provést kalibraci
        /// </summary>
        public DateTime NextCalibration { get; set; }

        /// <summary>
        /// certifikát je V POŘÁDKU true
        /// </summary>
        public bool CertificateState { get; set; }

        /// <summary>
        /// má privatní klíč a public klíč přítomen
        /// </summary>
        public bool IsECPublicKeyAvailable { get; set; }

        /// <summary>
        /// některé soubory nebyly načteny z důvodu chyb v datech
        /// </summary>
        public Boolean InvalidDataFound { get; set; }

        /// <summary>
        /// chyby v datech
        /// </summary>
        public string InvalidDataError { get; set; }

        /// <summary>
        /// kvůli onlineu. r_GENUINE_CA_OR_MS_CERTIFICATE_IS_AVAILABLE
        /// </summary>
        public bool IsGenuineCAorMSCertificate { get; set; }

        /// <summary>
        /// kvůli onlineu r_GENUINE_CARD_OR_VU_CA_CERTIFICATE_IS_AVAILABLE
        /// </summary>
        public bool IsGenuineCardorVuCertificate { get; set; }

        /// <summary>
        /// pokud nema zadne sjezdy, je nutne ho vymazat.
        /// </summary>
        public bool RemoveIsEmtyFile { get; set; }

        /// <summary>
        /// kolik je akc_misto zaznamu.
        /// </summary>
        public long AcCount { get; set; }
    }
}
