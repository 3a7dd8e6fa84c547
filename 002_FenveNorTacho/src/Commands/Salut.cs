/*
 * Form-of-address codes, with None as the zero default.
 */
namespace FenveNor.Tacho.Commands
{
    public enum Salut
    {
        None = 0,
        Mr = 1,
        Mrs = 2,
        Ms = 2
    }
}
