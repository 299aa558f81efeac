namespace SpecialOffers
{
    /// <summary>
    /// Layout of an offer page: a featured object with its own picture, or a set of items.
    /// </summary>
    public enum OfferType
    {
        generalObject,
        set
    }
}
