/*
 * Enumerates database tool kinds, giving each member an explicit integer value.
 */
namespace Minonex.WebServices
{
    public enum DatabaseToolType
    {
        MSSQL2005=0,
        MySQL=1,
        All=2

    }
}
