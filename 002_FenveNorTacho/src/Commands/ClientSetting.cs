using System;

namespace FenveNor.Tacho.Commands
{
    /// <summary>
    /// Writer Flags.
    /// </summary>
    [Flags]
    public enum ClientSettingsFlags : byte
    {
        /// <summary>
        /// No Flags
        /// </summary>
        None = 0x00,

        /// <summary>
        /// AppAutorun
        /// </summary>
        AppAutorun = 0x01,

        /// <summary>
        /// Delete files from DIGI-DOWN folder.
        /// </summary>
        DeleteFilesFromDigidown = 0x02,

        /// <summary>
        /// Archive files from DIGI-DOWN folder.
        /// </summary>
        ArchivFilesFromDigiDown = 0x04,

        /// <summary>
        /// Examine for Update from NaviKit server and enable auto update.
        /// </summary>
        AutoUpgrade = 0x08,

        /// <summary>
        /// Examine for SMTP Settings from NaviKit server.
        /// </summary>
        SMTPSettings = 0x10,

        /// <summary>
        /// Set flag to system as Service.
        /// </summary>
        ServiceControler = 0x20,

        /// <summary>
        /// Blank
        /// </summary>
        Reserved4 = 0x40,

        /// <summary>
        /// Blank
        /// </summary>
        Reserved5 = 0x80
    }

    /// <summary>
    /// Download Mode.
    /// </summary>
    [Flags]
    public enum DownloadMode : byte
    {
        /// <summary>
        /// Each bit selects one part of the download, so values are combined with OR.
        /// </summary>
        None = 0x00,

        Overview = 0x01,

        Activities = 0x02,

        EventsAndFaults = 0x04,

        DetailedSpeed = 0x08,

        TechnicalData = 0x10,

        Drivercard = 0x20,

        Codrivercard = 0x40,

        /// <summary>
        /// Test takes the top bit of the byte.
        /// </summary>
        Test = 0x80
    }

    /// <summary>
    /// Driver identification sources, combinable as bits.
    /// </summary>
    [Flags]
    public enum DriverFlag : byte
    {
        None = 0x00,

        DriverCard = 0x01,

        DriverLicense = 0x02,

        DriverLicenseTag = 0x04
    }
}
