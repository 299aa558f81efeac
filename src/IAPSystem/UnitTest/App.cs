using LitJson;

namespace IAPSystem.UnitTest
{
    public static class App
    {
        /// <summary>
        /// Walks a "/" separated path through the data, e.g. "storage/5/devel/req/0/tm"; a number
        /// indexes an array. Throws when a step is missing.
        /// </summary>
        public static JsonData GetTokenData(JsonData data, string path)
        {
            JsonData current = data;
            foreach (string step in path.Split('/'))
            {
                int index;
                if (current.IsArray && int.TryParse(step, out index))
                {
                    current = current[index];
                }
                else
                {
                    current = current[step];
                }
            }
            return current;
        }
    }
}
