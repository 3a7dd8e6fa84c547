/*
 * RemConInfo holds one remote connection entry whose values live in several UID-keyed dictionaries
 * of ClientInternal.myUserSettings. PhaseByUID reads those dictionaries into the object, unpacking
 * '#'-joined strings, and Save writes the values back in the same layout before persisting the
 * settings file. CompareItem checks the editable values against another entry.
 */
using System.Collections.Generic;
using PelnoNex.Service;

namespace PelnoNex {
    public class RemConInfo {
        public string UID { get; set; }
        public string Name { get; set; }
        public string Desc { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public string Auth { get; set; }
        public string SaveUser { get; set; }
        public string SaveMachine { get; set; }
        public string SaveVersion { get; set; }
        public System.DateTime SaveDate { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// compare other item values with this item 
        /// </summary>
        /// <returns>true if all values are equal</returns>
        public bool CompareItem(RemConInfo ni) {
            // UID, the save signature fields and SaveDate are left out, so two entries that differ
            // only in those still compare equal.
            if ((this.Name != ni.Name) || (this.Desc != ni.Desc) || (this.Host != ni.Host) || (this.Port != ni.Port) || (this.Auth != ni.Auth)
                || (this.Active != ni.Active)) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// phase single instance by UID if for called UID exists an entry
        /// </summary>
        public void PhaseByUID(string mUid) {
            // An unknown UID leaves every property as it was.
            if (ClientInternal.myUserSettings.ConIndexer.ContainsKey(mUid) == true) {
                this.UID = mUid;
                this.Name = ClientInternal.myUserSettings.ConIndexer[mUid];
                this.Desc = ClientInternal.myUserSettings.ConIndexerDesc[mUid];
                // The save signature is used only when it splits into exactly user, machine and
                // version; otherwise those properties keep their earlier values.
                string[] mspl = ClientInternal.myUserSettings.ConIndexerLastSave[mUid].Split('#');
                if (mspl.Length == 3) {
                    this.SaveUser = mspl[0];
                    this.SaveMachine = mspl[1];
                    this.SaveVersion = mspl[2];
                }
                mspl = ClientInternal.myUserSettings.ConIndexerHosts[mUid].Split('#');
                // A two-part host string has no active flag, so the entry counts as active.
                if (mspl.Length == 2) {
                    this.Host = mspl[0];
                    this.Port = (int)Internal.TryGetNumber(mspl[1]);
                    this.Active = true;
                }
                if (mspl.Length == 3) {
                    this.Host = mspl[0];
                    this.Port = (int)Internal.TryGetNumber(mspl[1]);
                    // Only "1" marks the entry active; any other third part makes it inactive.
                    this.Active = (mspl[2] == "1");
                }
                // Auth is reset first so an earlier value does not survive when this UID has no
                // auth entry.
                this.Auth = "";
                if (ClientInternal.myUserSettings.ConIndexerAuth.ContainsKey(mUid)) {
                    this.Auth = ClientInternal.myUserSettings.ConIndexerAuth[mUid];
                }
                // The stored date must match the 14-digit pattern exactly or ParseExact throws a
                // FormatException.
                this.SaveDate = System.DateTime.ParseExact(ClientInternal.myUserSettings.ConIndexerLastSaveDate[mUid], "yyyyMMddHHmmss", null);
            }
        }
        /// <summary>
        /// save this item to user settings ( UID have to be set )
        /// </summary>
        internal bool Save() {
            // Without a UID nothing is written and the call returns false.
            if (string.IsNullOrEmpty(this.UID) == false) {
                /// set names && descriptions
                ClientInternal.myUserSettings.ConIndexer[UID] = this.Name;
                ClientInternal.myUserSettings.ConIndexerDesc[UID] = this.Desc;
                /// set auth code only if it exists
                if (string.IsNullOrWhiteSpace(this.Auth) == false) {
                    ClientInternal.myUserSettings.ConIndexerAuth[UID] = this.Auth;
                } else {
                    // A blank auth removes the entry, so a later PhaseByUID reads Auth as "".
                    if (ClientInternal.myUserSettings.ConIndexerAuth.ContainsKey(UID) == true) {
                        ClientInternal.myUserSettings.ConIndexerAuth.Remove(UID);
                    }
                }
                /// set || modify last save signature ( user, machine, soft, date )
                ClientInternal.myUserSettings.ConIndexerLastSave[UID] = this.SaveUser.Replace("#", "") + "#" + this.SaveMachine.Replace("#", "") + "#" + this.SaveVersion.Replace("#", "");
                /// update hosts
                ClientInternal.myUserSettings.ConIndexerHosts[UID] = this.Host.Replace("#", "") + "#" + this.Port.ToString() + "#" + (this.Active ? "1" : "0");
                // The preceding lines strip '#' from each part so the splits in PhaseByUID find
                // the expected count; host "a#b", port 22, active is stored as "ab#22#1".
                ClientInternal.myUserSettings.ConIndexerLastSaveDate[UID] = this.SaveDate.ToString("yyyyMMddHHmmss");

                /// save to file directly
                ClientInternal.SaveUserSettings();
                /// signal corect save
                return true;
            }
            return false; // no save possible couse no UID set
        }
    }
}
