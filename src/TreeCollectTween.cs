/*
 * Plays a short punch animation on a collected resource object. Parents whose names appear in
 * RotateArray get a random rotation punch, and all others get a vertical scale punch.
 * AnimateResource rewrites the shared static timing and scale limits before each animation, so
 * those public fields hold the values from the most recent call.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class TreeCollectTween
{
    public static float ANGLE_MIN_ROTATE = 7f;
    public static float ANGLE_MAX_ROTATE = 12f;

    public static float ROTATE_TIME_MIN = 1.75f;
    public static float ROTATE_TIME_MAX = 3f;

    public static float MIN_SCALE = 0.075f * -1f;
    public static float MAX_SCALE = 0.025f * -1f;


    static float curTime = 0f;

    static string [] RotateArray =
    {
        "34", "35", "36", "37", "38", "39", "40", "41", "43", "54", "56", "57",
        "58", "59", "61", "65", "67", "68", "115", "116"
    };

    public static void AnimateResource(GameObject go)
    {
        //корректируем имя объекта
        string name = go.transform.parent.name;
        // TrimEnd removes every trailing character that appears in the set of "(Clone)", so
        // "34(Clone)" becomes "34".
        name = name.TrimEnd("(Clone)".ToCharArray());

        bool isRotateObj = RotateArray.Contains(name);

        if (isRotateObj)
        {
            ROTATE_TIME_MIN = 1.75f;
            ROTATE_TIME_MAX = 3f;

            MIN_SCALE = 0.075f * -1f;
            MAX_SCALE = 0.025f * -1f;

            RotateResource(go);
        }
        else
        {
            ROTATE_TIME_MIN = 1f;
            ROTATE_TIME_MAX = 1.5f;

            MIN_SCALE = 0.1f * -1f;
            MAX_SCALE = 0.05f * -1f;

            ScaleResource(go);
        };
    }

    static void RotateResource (GameObject go) {
        Hashtable hash = new Hashtable();
        float angle = Random.Range(ANGLE_MIN_ROTATE, ANGLE_MAX_ROTATE);
        int randomAngle = Random.Range(0, 2);
        // Random.Range with int bounds excludes the upper bound, giving 0 or 1, so the punch turns
        // 7 to 12 degrees either way with equal chance.
        angle = randomAngle == 0 ? angle : -angle;

        float time = Random.Range(ROTATE_TIME_MIN, ROTATE_TIME_MAX);
        curTime = time;

        hash.Add("z", angle);
        hash.Add("islocal", false);
        hash.Add("time", time);
        hash.Add("easetype", iTween.EaseType.easeInOutElastic);
        iTween.PunchRotation(go, hash);
    }

    static void ScaleResource(GameObject go)
    {
        Hashtable hash = new Hashtable();
        // Both limits are negative, so for non-rotating objects the y punch amount lies between
        // -0.1 and -0.05.
        float scale = Random.Range((float)MIN_SCALE, (float)MAX_SCALE);
        curTime = Random.Range((float)ROTATE_TIME_MIN, (float)ROTATE_TIME_MAX);
        float time = curTime;

        hash.Add("y", scale);
        hash.Add("islocal", true);
        hash.Add("time", time);
        hash.Add("easetype", iTween.EaseType.easeInOutBounce);

        iTween.PunchScale(go, hash);
    }
}
