/*
 * Lists price kinds; PRICE_OPEN is zero, the default when unset.
 */
namespace QuantFramework.Common
{
        public enum PriceType
        {
                PRICE_OPEN,
                PRICE_HIGH,
                PRICE_LOW,
                PRICE_CLOSE,
                PRICE_MEDIAN
        }
}
