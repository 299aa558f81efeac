/*
 * Stores fixed waypoint paths for six routes of three treasure legs each, and returns the path
 * picked by route and treasure index. Within a route, each leg starts at the exact point where the
 * previous leg ends, so the legs can be played back to back. Every route ends closer to the origin
 * than it starts. Every point has a z of 0, since only x and y are given. A route outside 0 to 5
 * or a treasure outside 0 to 2 returns null.
 */
using UnityEngine;

/// <summary>
/// Has no state, so CurrentPosition gives the same result for the same indices on any instance.
/// </summary>
public class MapOfTreasuresEventAdditional : MonoBehaviour
{

    /// <summary>
    /// Builds a new array on each call, so a caller may change the result without altering later
    /// results. For example, route 2, treasure 1 gives six points running from (402, 303) to (292,
    /// 188).
    /// </summary>
    public Vector3[] CurrentPosition(int tempRoute, int tempTreasure)
    {
        // Stays null when either index matches no case; that is the only way to get a null result.
        Vector3[] tempPosition = null;

        switch (tempRoute)
        {
            // Route 0 legs have 4, 5 and 5 points, joined at (-275, 305) and (-170, 174), and the
            // route ends at (-30, 95).
            case 0:

                switch (tempTreasure)
                {
                    case 0:
                        tempPosition = new Vector3[]
                        {
                            new Vector3(-658, 450),
                            new Vector3(-604, 400),
                            new Vector3(-405, 398),
                            new Vector3(-275, 305)
                        };
                        break;
                    // Starts at the last point of leg 0, so there is no jump between the two legs.
                    case 1:
                        tempPosition = new Vector3[]
                        {
                            new Vector3(-275, 305),
                            new Vector3(-218, 263),
                            new Vector3(-192, 236),
                            new Vector3(-172, 195),
                            new Vector3(-170, 174)
                        };
                        break;
                    // Starts where leg 1 ended and runs right along y 95 at its end.
                    case 2:
                        tempPosition = new Vector3[]
                        {
                            new Vector3(-170, 174),
                            new Vector3(-151, 142),
                            new Vector3(-122, 117),
                            new Vector3(-83, 95),
                            new Vector3(-30, 95)
                        };
                        break;
                }

                break;
            // Route 1 legs have 3, 4 and 5 points. Leg 0 first moves right to (179, 386) before
            // turning back to (116, 309), and the last leg ends at (42, 172).
            case 1:

                switch (tempTreasure)
                {
                    case 0:
                        tempPosition = new Vector3[]
                        {
                            new Vector3(142, 444),
                            new Vector3(179, 386),
                            new Vector3(116, 309),
                        };
                        break;
                    case 1:
                        tempPosition = new Vector3[]
                        {
                            new Vector3(116, 309),
                            new Vector3(102, 287),
                            new Vector3(88, 272),
                            new Vector3(58, 256),
                        };
                        break;
                    case 2:
                        tempPosition = new Vector3[]
                        {
                            new Vector3(58, 256),
                            new Vector3(48, 244),
                            new Vector3(36, 225),
                            new Vector3(36, 187),
                            new Vector3(42, 172),
                        };
                        break;
                }

                break;
            // Route 2 legs have 3, 6 and 5 points, joined at (402, 303) and (292, 188), and the
            // route ends at (219, 129).
            case 2:

                switch (tempTreasure)
                {
                    case 0:
                        tempPosition = new Vector3[]
                        {
                            new Vector3(558, 440),
                            new Vector3(443, 364),
                            new Vector3(402, 303)
                        };
                        break;
                    // The longest leg in the table, with six points.
                    case 1:
                        tempPosition = new Vector3[]
                        {
                            new Vector3(402, 303),
                            new Vector3(373, 284),
                            new Vector3(354, 260),
                            new Vector3(328, 231),
                            new Vector3(318, 207),
                            new Vector3(292, 188),
                        };
                        break;
                    case 2:
                        tempPosition = new Vector3[]
                        {
                            new Vector3(292, 188),
                            new Vector3(279, 175),
                            new Vector3(264, 160),
                            new Vector3(241, 144),
                            new Vector3(219, 129)
                        };
                        break;
                }

                break;
            // Route 3 legs have 3, 3 and 5 points, joined at (437, -73) and (322, -46), and the
            // route ends at (159, 19). This route starts near y 0 and dips below it before coming
            // back up.
            case 3:

                switch (tempTreasure)
                {
                    case 0:
                        tempPosition = new Vector3[]
                        {
                            new Vector3(712, 3),
                            new Vector3(554, -78),
                            new Vector3(437, -73)
                        };
                        break;
                    case 1:
                        tempPosition = new Vector3[]
                        {
                            new Vector3(437, -73),
                            new Vector3(354, -46),
                            new Vector3(322, -46),
                        };
                        break;
                    case 2:
                        tempPosition = new Vector3[]
                        {
                            new Vector3(322, -46),
                            new Vector3(274, -27),
                            new Vector3(233, -17),
                            new Vector3(195, 2),
                            new Vector3(159, 19)
                        };
                        break;
                }

                break;
            // Route 4 legs have 4 points each, joined at (229, -231) and (135, -125), and the
            // route ends at (68, -39).
            case 4:

                switch (tempTreasure)
                {
                    case 0:
                        tempPosition = new Vector3[]
                        {
                            new Vector3(413, -436),
                            new Vector3(358, -271),
                            new Vector3(266, -252),
                            new Vector3(229, -231)
                        };
                        break;
                    case 1:
                        tempPosition = new Vector3[]
                        {
                            new Vector3(229, -231),
                            new Vector3(221, -173),
                            new Vector3(188, -148),
                            new Vector3(135, -125)
                        };
                        break;
                    case 2:
                        tempPosition = new Vector3[]
                        {
                            new Vector3(135, -125),
                            new Vector3(116, -104),
                            new Vector3(89, -83),
                            new Vector3(68, -39),
                        };
                        break;
                }

                break;
            // Route 5 legs have 3, 3 and 5 points, joined at (-108, -211) and (61, -164), and the
            // route ends at (-18, -16).
            case 5:

                switch (tempTreasure)
                {
                    case 0:
                        tempPosition = new Vector3[]
                        {
                            new Vector3(-306, -435),
                            new Vector3(-245, -228),
                            new Vector3(-108, -211)
                        };
                        break;
                    case 1:
                        tempPosition = new Vector3[]
                        {
                            new Vector3(-108, -211),
                            new Vector3(21, -198),
                            new Vector3(61, -164),
                        };
                        break;
                    case 2:
                        // This leg first moves right to (82, -134), then turns left through (28,
                        // -70) to finish left of the origin.
                        tempPosition = new Vector3[]
                        {
                            new Vector3(61, -164),
                            new Vector3(82, -134),
                            new Vector3(28, -70),
                            new Vector3(6, -42),
                            new Vector3(-18, -16),
                        };
                        break;
                }

                break;
        }

        return tempPosition;
    }
}
