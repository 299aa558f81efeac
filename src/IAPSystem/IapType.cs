namespace IAPSystem
{
    /// <summary>
    /// A store product, known by its product id.
    /// </summary>
    public class IapType
    {
        public IapType() : this(string.Empty)
        {
        }

        public IapType(string iapName)
        {
            IapName = iapName;
        }

        public string IapName { get; private set; }
    }
}
