namespace SpecialOffers
{
    /// <summary>
    /// One layout of an offer page; SpecialOffer picks the view whose OfferType matches the action.
    /// </summary>
    public interface ISpecialOfferView
    {
        OfferType OfferType { get; }

        void Initialization(GameDataModel.ActionData actionData);

        void SetPrice(string price);

        void SetTime(string time);

        void SetBuyAction(System.Action action);

        void SetVisibleState(bool isVisible);
    }
}
