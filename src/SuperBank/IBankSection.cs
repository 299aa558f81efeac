using System;
using System.Collections;

namespace SuperBank
{
    /// <summary>
    /// Content of one bank tab. OnScroll passes the current page and the page count to the pager.
    /// </summary>
    public interface IBankSection
    {
        event Action<int, int> OnScroll;

        void OpenWindow(int id, Hashtable contentParams);

        void HideSection();

        bool IsThinDown { get; }
    }
}
