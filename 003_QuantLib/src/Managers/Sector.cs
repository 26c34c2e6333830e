/*
 * A sector name entry; its Name is inherited from MetaDataClass.
 */
namespace Managers
{
    public class Sector : MetaDataClass
    {
    }
}
