/*
 * A product's status, which decides the list group it goes into.
 */
namespace RentaBex.CrossPromo.Plugin.Domain
{
    public enum ProductStatus
    {
        Published,
        ComingSoon
    }
}
