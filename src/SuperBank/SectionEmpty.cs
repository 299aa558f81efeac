/*
 * Implements IBankSection as an empty section: OpenWindow and HideSection do nothing, OnScroll is
 * never raised here, and IsThinDown always returns true.
 */
using System;
using System.Collections;
using UnityEngine;
using SuperBank;

namespace SuperBank
{
    public class SectionEmpty : MonoBehaviour, IBankSection
    {
        public event Action<int, int> OnScroll;

        #region IBankSection implementation

        public void OpenWindow(int id, Hashtable contentParams)
        {

        }

        public void HideSection()
        {

        }

        public bool IsThinDown
        {
            get { return true; }
        }
        #endregion
    }
}
