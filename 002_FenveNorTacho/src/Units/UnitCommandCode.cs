/*
 * Codes 129 to 132 equal codes 1 to 4 plus 128, so GetATR 2 pairs with ATR 130, and Unknown is
 * 255.
 */
namespace FenveNor.Tacho.Units
{
    public enum UnitCommandCode
    {
        None = 0,
        UnitLogin = 1,
        GetATR = 2,
        ACKorNACK = 129,
        ATR = 130,
        CompanyCardCommand = 3,
        CompanyCardCommandResult = 131,
        AuthenticationResult = 4,
        LastCommandToUnit = 132,
        Unknown = byte.MaxValue
    }
}
