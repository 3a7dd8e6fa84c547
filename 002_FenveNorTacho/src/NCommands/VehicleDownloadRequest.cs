using FenveNor.Tacho.Commands;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenveNor.Tacho.NCommands
{
    public class VehicleDownloadRequest
    {
        public VehicleDownloadRequest()
        {
        }
        public List<string> downloadmode { get; set; }
        public Boolean ShouldSerializedownloadmode()
        {
            return this.downloadmode != null && this.downloadmode.Count > 0;
        }
        public Boolean CheckDownloadMode(string mode)
        {
            return this.downloadmode != null && this.downloadmode.Contains(mode);
        }
        public void RemoveDownloadMode(string mode)
        {
            if (this.downloadmode != null && this.downloadmode.Contains(mode))
            {
                this.downloadmode.Remove(mode);
            }
        }
        /// <summary>
        /// Creates the list on first use and skips a mode that is already listed.
        /// </summary>
        public void AddDownloadMode(string mode)
        {
            if (this.downloadmode == null)
            {
                this.downloadmode = new List<string>();

            }
            if (!this.downloadmode.Contains(mode))
            {
                this.downloadmode.Add(mode);
            }
        }
        /// <summary>
        /// "Test" wins over everything: when it is set, only "Test" is added and the other flags
        /// are ignored. Any of the five vehicle-related flags collapses into the single name
        /// "Vehicle", and "DetailedSpeed" is added as well when that flag is set. Names are
        /// appended to whatever the list already holds, since nothing is cleared first.
        /// </summary>
        public void FromDownloadCode(DownloadMode DownloadMode)
        {
            if (FlagHelper.IsSet(DownloadMode, DownloadMode.Test))
            {
                this.AddDownloadMode("Test");
                return;
            }
            bool setVehicle = false;
            if (FlagHelper.IsSet(DownloadMode, DownloadMode.Activities))
            {
                setVehicle = true;
            }
            if (FlagHelper.IsSet(DownloadMode, DownloadMode.EventsAndFaults))
            {
                setVehicle = true;
            }
            if (FlagHelper.IsSet(DownloadMode, DownloadMode.Overview))
            {
                setVehicle = true;
            }
            if (FlagHelper.IsSet(DownloadMode, DownloadMode.DetailedSpeed))
            {
                setVehicle = true;
            }
            if (FlagHelper.IsSet(DownloadMode, DownloadMode.TechnicalData))
            {
                setVehicle = true;
            }
            if (setVehicle)
            {
                this.AddDownloadMode("Vehicle");
                if (FlagHelper.IsSet(DownloadMode, DownloadMode.DetailedSpeed))
                {
                    this.AddDownloadMode("DetailedSpeed");
                }
            }
            if (FlagHelper.IsSet(DownloadMode, DownloadMode.Drivercard))
            {
                this.AddDownloadMode("Drivercard");
            }
            if (FlagHelper.IsSet(DownloadMode, DownloadMode.Codrivercard))
            {
                this.AddDownloadMode("Codrivercard");
            }
        }
        /// <summary>
        /// "Vehicle" expands to Activities, EventsAndFaults, Overview and TechnicalData together. A
        /// code with only Overview therefore becomes ["Vehicle"] and comes back as all four flags,
        /// and DetailedSpeed returns only if its own name is listed.
        /// </summary>
        public DownloadMode ToDownloadCode()
        {
            DownloadMode DownloadMode = DownloadMode.None;
            if (this.CheckDownloadMode("Test"))
            {
                DownloadMode |= Commands.DownloadMode.Test;
            }
            else
            {
                if (this.CheckDownloadMode("Vehicle"))
                {
                    DownloadMode |= Commands.DownloadMode.Activities;
                    DownloadMode |= Commands.DownloadMode.EventsAndFaults;
                    DownloadMode |= Commands.DownloadMode.Overview;
                    DownloadMode |= Commands.DownloadMode.TechnicalData;
                    if (this.CheckDownloadMode("DetailedSpeed"))
                    {
                        DownloadMode |= Commands.DownloadMode.DetailedSpeed;
                    }
                }
                if (this.CheckDownloadMode("Drivercard"))
                {
                    DownloadMode |= Commands.DownloadMode.Drivercard;
                }
                if (this.CheckDownloadMode("Codrivercard"))
                {
                    DownloadMode |= Commands.DownloadMode.Codrivercard;
                }
            }
            return DownloadMode;
        }




        public List<UInt32> vehicles { get; set; }
        public Boolean ShouldSerializevehicles()
        {
            return this.vehicles != null && this.vehicles.Count > 0;
        }
        /// <summary>
        /// Only the first row's DownloadMode is converted, and ids are collected in order with
        /// duplicates skipped. A null Vehicles leaves both lists null, and an empty one gives an
        /// empty id list and no modes.
        /// </summary>
        public static VehicleDownloadRequest From(ReadOutVehicle data)
        {
            VehicleDownloadRequest request = new VehicleDownloadRequest();
            if (data.Vehicles != null)
            {
                request.vehicles = new List<uint>();
                bool Set = false;
               foreach(ReadOutVehicleRow rov in data.Vehicles)
                {
                    if (!Set)
                    {
                        request.FromDownloadCode(rov.DownloadMode);
                        Set = true;
                    }
                    if (!request.vehicles.Contains(rov.Id))
                    {
                        request.vehicles.Add(rov.Id);
                    }
                }
            }
            return request;
        }
    }
}
