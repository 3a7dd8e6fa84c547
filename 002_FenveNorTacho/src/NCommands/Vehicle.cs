/*
 * Represents a vehicle with open lists of feature and state strings, and converts it to and from
 * the flag-based Commands.Vehicle. ToOld maps known strings onto VFlags, VSetFlags and VFlags1
 * bits, and copies dates only when DataHelper.CheckSholdSerializeDateTime accepts them. The From
 * overloads do the reverse for a full Commands.Vehicle or a VehicleFastUpdate, creating fresh
 * lists each time. The add, remove and check helpers tolerate a null list and keep each list free
 * of duplicates, and the remote download checks are built on them.
 */
using FenveNor.Tacho.Commands;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenveNor.Tacho.NCommands
{
    public class Vehicle
    {
        public Vehicle()
        {

        }
        /// <summary>
        /// Datenbank id des Fa hrzeugs
        /// </summary>
        public uint Id { get; set; }
        /// <summary>
        /// Fahrzeugname oder Beschreibung
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Fahrzeugnummer / Kemanummer
        /// </summary>
        public string Number { get; set; }
        /// <summary>
        /// Fahrer ID-Card Nummer
        /// </summary>
        public string DriverNumber { get; set; }
        /// <summary>
        /// Beifahrer ID-Card Nummer
        /// </summary>
        public string CoDriverNumber { get; set; }
        /// <summary>
        /// Zeitpunkt des letzten Auslesen
        /// </summary>
        public DateTime LastRead { get; set; }
        /// <summary>
        /// Zeitpunkt des nächsten Auslesen (wird auf einen Wert Gesetzt auch wenn der zeitplan den Eintrag abgedeckt hatt)
        /// </summary>
        public DateTime NextRead { get; set; }
        /// <summary>
        /// Ablaufdatum der KEMA Zulassung
        /// </summary>
        public DateTime TachoAuth { get; set; }
        /// <summary>
        /// Stillegungsdatum des Fahrzeugs
        /// </summary>
        public DateTime TachoDown { get; set; }

        /// <summary>
        /// Prüft ob NextRead gesetzt werden sollte
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeNextRead()
        {
            // The same date test drives serialization here and the date copying in ToOld and From,
            // so a date left out of output is also not carried over by the conversions.
            return FenveNor.Tacho.DataHelper.CheckSholdSerializeDateTime(this.NextRead);
        }
        /// <summary>
        /// Prüft ob LastRead gesetzt werden sollte
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeLastRead()
        {
            return FenveNor.Tacho.DataHelper.CheckSholdSerializeDateTime(this.LastRead);
        }
        /// <summary>
        /// Prüft ob TachoAuth gesetzt werden sollte
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeTachoAuth()
        {
            return FenveNor.Tacho.DataHelper.CheckSholdSerializeDateTime(this.TachoAuth);
        }
        /// <summary>
        /// Prüft ob TachoDown gesetzt werden sollte
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeTachoDown()
        {
            return FenveNor.Tacho.DataHelper.CheckSholdSerializeDateTime(this.TachoDown);
        }

        /// <summary>
        /// Fahrzeugattribute
        /// </summary>
        public List<string> features { get; set; }
        /// <summary>
        /// Prüft ob das Objekt gesetzt werden muss
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializefeatures()
        {
            return this.features != null && this.features.Count > 0;
        }
        /// <summary>
        /// Platz für Statusanzeigen (VehicleState wie aktuelles Fa hrzeug Gespeichert)
        /// </summary>
        public List<string> states { get; set; }
        /// <summary>
        /// Prüft ob das Objekt gesetzt werden muss
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializestates()
        {
            return this.states != null && this.states.Count > 0;
        }

        /// <summary>
        /// Exact, case-sensitive string match; a null list counts as the feature being absent.
        /// </summary>
        public bool Checkfeature(string feature)
        {
            return this.features != null && this.features.Contains(feature);
        }
        public bool Checkstate(string state)
        {
            return this.states != null && this.states.Contains(state);
        }
        /// <summary>
        /// Acts only when the list exists and holds the entry. Since AddFeature prevents
        /// duplicates, one Remove clears it.
        /// </summary>
        public void RemoveFeature(string feature)
        {
            if (this.features != null && this.features.Contains(feature))
            {
                this.features.Remove(feature);
            }
        }
        public void RemoveState(string state)
        {
            if (this.states != null && this.states.Contains(state))
            {
                this.states.Remove(state);
            }
        }
        /// <summary>
        /// Creates the list on first use and skips values already present, so each feature appears
        /// at most once; AddState below follows the same rule.
        /// </summary>
        public void AddFeature(string feature)
        {
            if (this.features == null)
            {
                this.features = new List<string>();
            }
            if (!features.Contains(feature))
            {
                features.Add(feature);
            }
        }
        public void AddState(string state)
        {
            if (this.states == null)
            {
                this.states = new List<string>();
            }
            if (!states.Contains(state))
            {
                states.Add(state);
            }
        }

        /// <summary>
        /// Requires both online features and the "ignition" state. A vehicle with both features but
        /// without ignition fails here yet passes CanLaterRemoteDownload.
        /// </summary>
        public bool CanRemoteDownload()
        {
            return Checkfeature("unit.tacho.online") && Checkfeature("tacho.online") && Checkstate("ignition");
        }
        public bool CanLaterRemoteDownload()
        {
            return Checkfeature("unit.tacho.online") && Checkfeature("tacho.online");
        }

        /// <summary>
        /// VFlags and VSetFlags start at None, so the bits set below are the only ones they carry.
        /// Dates start at DateTime.MinValue and are overwritten only when the helper accepts them.
        /// </summary>
        public Commands.Vehicle ToOld()
        {
            Commands.Vehicle data = new Commands.Vehicle()
            {
                Id = this.Id,
                Name = DataHelper.GetSetStringValue2(this.Name),
                Number = DataHelper.GetSetStringValue2(this.Number),
                DriverNumber = DataHelper.GetSetStringValue2(this.DriverNumber),
                CoDriverNumber = DataHelper.GetSetStringValue2(this.CoDriverNumber),
                TachoAuth = DateTime.MinValue,
                LastRead = DateTime.MinValue,
                NextRead = DateTime.MinValue,
                TachoDown = DateTime.MinValue,
                VFlags = Commands.VehicleFlag.None,
                VSetFlags = Commands.VehicleSetFlag.None
            };
            if (FenveNor.Tacho.DataHelper.CheckSholdSerializeDateTime(this.TachoAuth))
            {
                data.TachoAuth = TachoAuth;
            }
            if (FenveNor.Tacho.DataHelper.CheckSholdSerializeDateTime(this.LastRead))
            {
                data.LastRead = this.LastRead;
            }
            if (FenveNor.Tacho.DataHelper.CheckSholdSerializeDateTime(this.NextRead))
            {
                data.NextRead = this.NextRead;
            }
            if (FenveNor.Tacho.DataHelper.CheckSholdSerializeDateTime(this.TachoDown))
            {
                data.TachoDown = this.TachoDown;
            }
            // "unit.tacho.online" maps to VFlags.RemTacho, while "tacho.online" maps to the
            // separate VSetFlags.RemTacho bit; From maps each one back the same way.
            if (this.Checkfeature("unit.tacho.online"))
            {
                // Fähig Remote auszulesen
                data.VFlags |= VehicleFlag.RemTacho;
            }
            if (this.Checkfeature("tacho.online"))
            {
                // Fähig Remote auszulesen
                data.VSetFlags |= VehicleSetFlag.RemTacho;
            }
            // "tacho.digital" sets VSetFlags.DigiTacho, and From reads that bit back as the same
            // feature.
            if (this.Checkfeature("tacho.digital"))
            {
                // Digitaler Tacho (DDD-Newstyle)
                data.VSetFlags |= VehicleSetFlag.DigiTacho;
            }
            // The Driver and CoDriver bits are derived from the converted card numbers, not from
            // any state string, and From has no reverse mapping for them.
            if (!string.IsNullOrEmpty(data.DriverNumber))
            {
                // Fahrer
                data.VFlags |= VehicleFlag.Driver;
            }
            if (!string.IsNullOrEmpty(data.CoDriverNumber))
            {
                // Beifahrer
                data.VFlags |= VehicleFlag.CoDriver;
            }
            // Only the state strings tested in this method become bits. Any other feature or state
            // string is dropped by the conversion.
            if (this.Checkstate("auth.onignition"))
            {
                // Zeitstempel ist radomisiert wenn Zündung an geht
                data.VFlags |= VehicleFlag.AuthIgnited;
            }
            if (this.Checkstate("power"))
            {
                data.VFlags |= VehicleFlag.Power;
            }
            if (this.Checkstate("ignition"))
            {
                data.VFlags |= VehicleFlag.Ignition;
            }
            // Records whether a VFlags1 bit was set, so that AnotherFlagset in VFlags is set
            // exactly when one of these warning bits is. For example, the state "driver.warn"
            // alone yields DriverAllowWarning in VFlags1 plus AnotherFlagset in VFlags.
            Boolean SetSecSet = false;
            if (this.Checkstate("driver.warn"))
            {
                data.VFlags1 |= VehicleFlag1.DriverAllowWarning;
                SetSecSet = true;
            }
            if (this.Checkstate("codriver.warn"))
            {
                data.VFlags1 |= VehicleFlag1.CoDriverAllowWarning;
                SetSecSet = true;
            }
            if (SetSecSet)
            {
                data.VFlags |= VehicleFlag.AnotherFlagset; ;
            }
            return data;
        }

        /// <summary>
        /// Reverses ToOld for the dates, the three features and the five state strings; the Driver,
        /// CoDriver and AnotherFlagset bits are not turned into strings. A date the helper rejects
        /// stays at its default, DateTime.MinValue.
        /// </summary>
        public static Vehicle From(Commands.Vehicle data)
        {
            Vehicle Vehicle = new Vehicle()
            {
                Id = data.Id,
                Name = DataHelper.GetSetStringValue(data.Name),
                Number = DataHelper.GetSetStringValue(data.Number),
                DriverNumber = DataHelper.GetSetStringValue(data.DriverNumber),
                CoDriverNumber = DataHelper.GetSetStringValue(data.CoDriverNumber),
            };
            if (DataHelper.CheckSholdSerializeDateTime(data.TachoAuth))
            {
                Vehicle.TachoAuth = data.TachoAuth;
            }
            if (DataHelper.CheckSholdSerializeDateTime(data.LastRead))
            {
                Vehicle.LastRead = data.LastRead;
            }
            if (DataHelper.CheckSholdSerializeDateTime(data.NextRead))
            {
                Vehicle.NextRead = data.NextRead;
            }
            if (DataHelper.CheckSholdSerializeDateTime(data.TachoDown))
            {
                Vehicle.TachoDown = data.TachoDown;
            }
            // The lists are created even when nothing is added; the ShouldSerialize methods then
            // keep empty lists out of serialized output.
            Vehicle.features = new List<string>();
            Vehicle.states = new List<string>();

            // Each set bit adds one fixed string to a list that starts empty, so no duplicates
            // arise. For example, VFlags with Power and Ignition gives states ["power",
            // "ignition"].
            if ((data.VFlags & VehicleFlag.RemTacho) == VehicleFlag.RemTacho)
            {
                // Fähig Remote auszulesen
                Vehicle.features.Add("unit.tacho.online");
            }
            if ((data.VSetFlags & VehicleSetFlag.RemTacho) == VehicleSetFlag.RemTacho)
            {
                // Fähig Remote auszulesen
                Vehicle.features.Add("tacho.online");
            }
            if ((data.VSetFlags & VehicleSetFlag.DigiTacho) == VehicleSetFlag.DigiTacho)
            {
                // Digitaler Tacho (DDD-Newstyle)
                Vehicle.features.Add("tacho.digital");
            }
            if ((data.VFlags & VehicleFlag.AuthIgnited) == VehicleFlag.AuthIgnited)
            {
                // Zeitstempel ist radomisiert wenn Zündung an geht
                Vehicle.states.Add("auth.onignition");
            }
            if ((data.VFlags & VehicleFlag.Power) == VehicleFlag.Power)
            {
                Vehicle.states.Add("power");
            }
            if ((data.VFlags & VehicleFlag.Ignition) == VehicleFlag.Ignition)
            {
                Vehicle.states.Add("ignition");
            }
            if ((data.VFlags1 & VehicleFlag1.DriverAllowWarning) == VehicleFlag1.DriverAllowWarning)
            {
                Vehicle.states.Add("driver.warn");
            }
            if ((data.VFlags1 & VehicleFlag1.CoDriverAllowWarning) == VehicleFlag1.CoDriverAllowWarning)
            {
                Vehicle.states.Add("codriver.warn");
            }
            return Vehicle;
        }
        /// <summary>
        /// A fast update supplies only Id, the two card numbers and some flags, so Name, Number and
        /// all dates keep their defaults.
        /// </summary>
        public static Vehicle From(Commands.VehicleFastUpdate data)
        {
            Vehicle Vehicle = new Vehicle()
            {
                Id = data.Id,
                DriverNumber = DataHelper.GetSetStringValue(data.DriverNumber),
                CoDriverNumber = DataHelper.GetSetStringValue(data.CoDriverNumber),
            };
            Vehicle.features = new List<string>();
            Vehicle.states = new List<string>();

            if ((data.VFlags & VehicleFlag.RemTacho) == VehicleFlag.RemTacho)
            {
                // Fähig Remote auszulesen
                Vehicle.features.Add("unit.tacho.online");
            }
            // Unlike the full conversion, only RemTacho and Ignition are read from VFlags here,
            // and the Power and AuthIgnited bits are ignored.
            if ((data.VFlags & VehicleFlag.Ignition) == VehicleFlag.Ignition)
            {
                Vehicle.states.Add("ignition");
            }
            if ((data.VFlags1 & VehicleFlag1.DriverAllowWarning) == VehicleFlag1.DriverAllowWarning)
            {
                Vehicle.states.Add("driver.warn");
            }
            if ((data.VFlags1 & VehicleFlag1.CoDriverAllowWarning) == VehicleFlag1.CoDriverAllowWarning)
            {
                Vehicle.states.Add("codriver.warn");
            }
            return Vehicle;
        }
    }
}
