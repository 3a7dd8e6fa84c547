/*
 * Byte-sized bit-flag enums for vehicle state, card reader rows and login acknowledgements, plus a
 * plain upload source enum; flag values are powers of two, so several combine with bitwise OR into
 * one byte.
 */
using System;

namespace FenveNor.Tacho.Commands
{
    //enumerations---------------------------
    [Flags()]
    public enum VehicleFlag : byte
    {
        None = 0,
        RemTacho = 1,
        Ignition = 2,
        Power = 4,
        AuthIgnited = 8,
        Driver = 16,
        CoDriver = 32,
        /// <summary>
        /// No member uses 64, and Extended below names this same 128 bit.
        /// </summary>
        AnotherFlagset = 128,
        /// <summary>
        /// DriverAv and CoDriverAv are aliases with the same bits as Driver and CoDriver, not extra
        /// flags.
        /// </summary>
        DriverAv = Driver,
        CoDriverAv = CoDriver,
        Extended = AnotherFlagset
    }

    [Flags()]
    public enum VehicleFlag1 : byte
    {
        None = 0,
        DriverAllowWarning = 1,
        CoDriverAllowWarning = 2,
        AnotherFlagset = 128,
        Extended = AnotherFlagset
    }

    [Flags()]
    public enum VehicleFlag2 : byte
    {
        None = 0,
        AnotherFlagset = 128
    }

    [Flags()]
    public enum VehicleSetFlag : byte
    {
        None = 0,
        RemTacho = 1,
        DigiTacho = 2
    }

    [Flags()]
    enum TReaderStateRowFlags : byte
    {
        None = 0,
        InfoPresent = 1,
        Reading = 2,
        Present = 4
    }

    [Flags()]
    enum TLoginAckFlags : byte
    {
        None = 0,
        AnyVehicle = 1,
        AnyAssistant = 2,
        AllowRMTacho = 4,
        AllowT2W = 8
    }

    public enum UploadFileSource
    {
        None = 0,
        Folder = 1,
        Digidown = 2,
        DirectRead = 3,
        LSE = 4,
        Unknown = 255
    }
}
