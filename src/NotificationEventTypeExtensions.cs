/*
 * Packs a notification event type and a short parameter into one int id, and splits such an id
 * again; by default the type sits in the low 16 bits and the parameter above them.
 */
using UnityEngine;
using NotificationEnx;

internal static class NotificationEventTypeExtensions
{
    public const int DefaultParameterShift = 16;
    
    public static int ToNotificationId(this NotificationEventType eventType) {
        return (short) eventType;
    }

    public static int ToNotificationId(this NotificationEventType eventType, short parameter, uint parameterShift = DefaultParameterShift) {
        // Example: type 3 with parameter 2 gives 3 | (2 << 16) = 131075, and ParseFromId recovers
        // 3 and 2; the shift must be the same on both sides.
        return (short) eventType | (parameter << (int)parameterShift);
    }

    public static NotificationEventType ParseFromId(int eventId, uint parameterShift = DefaultParameterShift)
    {
        uint allParameterMask = uint.MaxValue << (int)parameterShift;
        return (NotificationEventType)(short)(eventId & ~allParameterMask);
    }

    public static NotificationEventType ParseFromId(int eventId, out short parameter, uint parameterShift = DefaultParameterShift)
    {
        uint allParameterMask = uint.MaxValue << (int) parameterShift;
        var eventType = (NotificationEventType) (short) (eventId & ~allParameterMask);
        parameter = (short)((eventId & allParameterMask) >> (int) parameterShift);
        return eventType;
    }
}
