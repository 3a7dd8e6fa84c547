/*
 * Holds one item's file paths, name and number strings, three time stamps, several Boolean flags,
 * a count and a list of error messages, with no other logic. The ShouldSerialize methods omit each
 * time while it is DateTime.MinValue and omit Errors while it is null or empty. AddError is how
 * entries reach that list without duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenveNor.Tacho.Container
{
    public class UploadHelperItem
    {
        public UploadHelperItem()
        {
        }

        public Boolean PhaseState { get; set; }
        /// <summary>
        /// Bei Fehler Angabe
        /// </summary>
        public String PhaseMessage { get; set; }
        public String File { get; set; }
        public String FullFile { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string ReadName { get; set; }
        public string ReadNumber { get; set; }
        public Boolean WarnLockState { get; set; }
        public string ErwReadNumber { get; set; }
        public string ErwReadName { get; set; }
        public string Type { get; set; }
        public string Surname { get; set; }
        public string FirstName { get; set; }
        public DateTime ReadoutTime { get; set; }
        public Boolean ShouldSerializeReadoutTime()
        {
            return ReadoutTime > DateTime.MinValue;
        }
        public DateTime FirstData { get; set; }
        public Boolean ShouldSerializeFirstData()
        {
            return FirstData > DateTime.MinValue;
        }
        public DateTime LastData { get; set; }
        public Boolean ShouldSerializeLastData()
        {
            return LastData > DateTime.MinValue;
        }
        public Boolean CertificateState { get; set; }
        public Boolean IsECPublicKeyAvailable { get; set; }
        public Boolean InvalidDataFound { get; set; }
        public String InvalidDataError { get; set; }
        public Boolean IsGenuineCAorMSCertificate { get; set; }
        public Boolean IsGenuineCardorVuCertificate { get; set; }
        public long AcCount { get; set; }
        #region Errors
        public List<String> Errors { get; set; }
        public Boolean ShouldSerializeErrors()
        {
            return this.Errors != null && this.Errors.Count > 0;
        }
        /// <summary>
        /// Ignores null or empty messages, creates the list on first use and adds a message only if
        /// an equal string is not already present, so a repeated error is recorded once, in
        /// first-seen order.
        /// </summary>
        public void AddError(String message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                if (this.Errors == null)
                {
                    this.Errors = new List<string>();
                }
                if (!this.Errors.Contains(message))
                {
                    this.Errors.Add(message);
                }
            }
        }
        #endregion
    }
}
