/*
 * Numbers equipment kinds from None (0) to ten; the code here stores it as one byte.
 */
namespace FenveNor.Tacho.Commands
{
    public enum EquipmentType : int
    {
        None = 0,
        DriverCard = 1,
        WorkshopCard = 2,
        ControlCard = 3,
        CompanyCard = 4,
        ManufacturingCard = 5,
        VehicleUnit = 6,
        RFIDTag = 7,
        VDO = 8,
        UNK = 9,
        EGK = 10
    }
}
