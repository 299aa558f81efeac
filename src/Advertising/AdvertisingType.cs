/*
 * Advertising kinds, implicitly numbered: BIGSALE is 0 and NULL is 1.
 */
namespace Advertising
{
    public enum AdvertisingType
    {
        BIGSALE,
        NULL
    }
}
