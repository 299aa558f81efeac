using UnityEngine;

namespace SuperBank
{
    /// <summary>
    /// Inspector entry of the bank window: the tab button, the section it opens and the prefab
    /// created for that section on first open.
    /// </summary>
    [System.Serializable]
    public class BankSectionInfo
    {
        public SuperBankTab tab;
        public BankTabsList sectionId;
        public GameObject contentPrefab;
    }
}
