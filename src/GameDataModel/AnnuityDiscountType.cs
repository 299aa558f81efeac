namespace GameDataModel
{
    public enum AnnuityDiscountType
    {
        /// <summary>
        /// None is zero, so an unset discount type reads as None.
        /// </summary>
        None,
        Active,
        Passive,

        /// <summary>
        /// Для списка всех скидок, чтобы прочитать любую
        /// </summary>
        Any
    }
}
