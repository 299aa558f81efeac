/*
 * Swings each ball with a punch rotation whenever the bank window opens a section.
 */
using UnityEngine;

public class ChristmasBalls : MonoBehaviour
{

    public SuperBank.SuperBankWindow bank;
    public GameObject[] balls;
    public float dyBalls = 0.1f;

    void OnEnable()
    {
        bank.OnSectionOpen += Animate;
    }

    void OnDisable()
    {
        bank.OnSectionOpen -= Animate;
        bank.OnPageChange -= Animate;
    }

    void Animate()
    {
        for (int i = 0; i < balls.Length; i++)
        {
            // Equals Random.value, so the swing is 0 to 25 degrees about the local forward axis,
            // with a random sign.
            float rnd = 0.5f + UnityEngine.Random.value - 0.5f;
            int sideIter = (UnityEngine.Random.value > 0.5f) ? 1 : -1;
            iTween.PunchRotation(balls[i], iTween.Hash("Amount", Vector3.forward * 25 * rnd * sideIter, "time", 2.3f, "space", Space.Self));
        }
    }
}
