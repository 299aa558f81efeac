/*
 * Describes one notification to schedule: a delay in milliseconds, text, sound, vibration, light,
 * colour, icons, importance, actions and extra data. Each constructor first sets the sound and
 * icon names from the virtual defaults, then fills in delay, title and message or stores the
 * hashtable. The With methods and Silently each change one aspect and return the same object, so
 * calls can be chained. LocalNotificationData adds a repeat setting, and both subclasses expose
 * static Construct factories.
 */
using System.Collections;
using UnityEngine;

namespace NotificationEnx {
	public class NotificationData 	{
		/// <summary>
		/// Relative to when the data is handed over; NotificationManager turns it into an absolute
		/// due time and later overwrites it with the remaining delay.
		/// </summary>
		public long Delay_ms;
		public string Title;
		public string Message;
		public string ShortMessage;

		public bool Sound = true;
		public string SoundName;
		public bool Vibrate;

		public bool Lights;
		public Color32 BgColor = new Color32(255, 68, 68, 255);

		public string IconSmallName;
		public string IconBigName = string.Empty;

        public NotificationImportance NotificationImportance;

        public NotificationAction[] Actions;

		public Hashtable ExtraData;


        /// <summary>
        /// The constructors call these virtual properties, so a subclass override supplies the
        /// defaults even though the base constructor runs first.
        /// </summary>
        public virtual string DefaultSoundName => "notify_sound_boing";
        public virtual string DefaultSmallIconName => "notify_icon_small";
        public virtual string DefaultBigIconName => "notify_icon_big";


		public NotificationData(System.TimeSpan delay, string title, string message)
		{
			SoundName = DefaultSoundName;
			IconSmallName = DefaultSmallIconName;
			IconBigName = DefaultBigIconName;
			AssignBaseParams(delay, title, message);
		}

		public NotificationData(long delay_ms, string title, string message)
		{
			SoundName = DefaultSoundName;
			IconSmallName = DefaultSmallIconName;
			IconBigName = DefaultBigIconName;
			AssignBaseParams(delay_ms, title, message);
		}

		/// <summary>
		/// Leaves the delay at 0 and the title and message null; only the defaults and ExtraData
		/// are set.
		/// </summary>
		public NotificationData(Hashtable data) {
			SoundName = DefaultSoundName;
			IconSmallName = DefaultSmallIconName;
			IconBigName = DefaultBigIconName;
			WithExtraData(data);
		}

        public NotificationData AssignBaseParams(long delay_ms, string title, string message) {
            Delay_ms = delay_ms;
            Title = title;
            Message = message;

            return this;
        }

		public NotificationData AssignBaseParams(System.TimeSpan delay, string title, string message) {
			// The cast binds to TotalSeconds before the multiply, so fractions of a second are
			// dropped: 2.7 seconds gives 2 * 1000 = 2000 ms.
			Delay_ms = (long) delay.TotalSeconds * 1000;
			Title = title;
			Message = message;

			return this;
		}

		public NotificationData WithBackgroundColor(Color32 bgColor) {
			BgColor = bgColor;
			return this;
		}

		public NotificationData WithShortMessage(string shortMessage) {
			ShortMessage = shortMessage;
			return this;
		}

		/// <summary>
		/// Turns sound back on after Silently.
		/// </summary>
		public NotificationData WithSound(string soundName) {
			Sound = true;
			SoundName = soundName;
			return this;
		}

		public NotificationData Silently()
		{
			Sound = false;
			// Clears the name as well as the flag; WithSound restores both.
			SoundName = null;
			return this;
		}

		public NotificationData WithVibration() {
			Vibrate = true;
			return this;
		}

		public NotificationData WithLight() {
			Lights = true;
			return this;
		}

		/// <summary>
		/// Leaving out the big icon name sets it to an empty string, replacing the default rather
		/// than keeping it.
		/// </summary>
		public NotificationData WithIcons(string iconSmallName, string iconBigName = "") {
			IconSmallName = iconSmallName;
			IconBigName = iconBigName;
			return this;
		}

        public NotificationData WithImportance(NotificationImportance notificationImportance)
        {
            NotificationImportance = notificationImportance;
            return this;
        }

		/// <summary>
		/// Stores the array as passed; called with no arguments, it stores an empty array.
		/// </summary>
		public NotificationData WithActions(params NotificationAction[] actions) {
			Actions = actions;
			return this;
		}

		/// <summary>
		/// Replaces any earlier extra data instead of merging into it.
		/// </summary>
		public NotificationData WithExtraData(Hashtable extraData) {
			ExtraData = extraData;
			return this;
		}
	}

    public class LocalNotificationData : NotificationData
    {

        public bool NeedRepeat;
        public long RepeatTimeout_ms;

        public const string DefaultSound = "notify_sound_boing";
        public const string DefaultSmallIcon = "notify_icon_small";
        public const string DefaultBigIcon = "notify_icon_big";

        /// <summary>
        /// Return this class's constants, which the base constructors pick up through the virtual
        /// defaults.
        /// </summary>
        public override string DefaultSoundName => DefaultSound;
        public override string DefaultSmallIconName => DefaultSmallIcon;
        public override string DefaultBigIconName => DefaultBigIcon;


        public LocalNotificationData(System.TimeSpan delay, string title, string message) : base(delay, title, message) { }

        public LocalNotificationData(long delay_ms, string title, string message) : base(delay_ms, title, message) { }

        public LocalNotificationData(Hashtable data) : base(data) { }


        /// <summary>
        /// Factories equivalent to the matching constructors, for use in chained expressions.
        /// </summary>
        public static LocalNotificationData Construct(long delay_ms, string title, string message) {
            return new LocalNotificationData(delay_ms, title, message);
        }

        public static LocalNotificationData Construct(System.TimeSpan delay, string title, string message) {
            return new LocalNotificationData(delay, title, message);
        }

        public static LocalNotificationData Construct(Hashtable data) {
            return new LocalNotificationData(data);
        }


        /// <summary>
        /// Marks the notification to repeat, by default every 10000 ms, and returns the same object
        /// for chaining.
        /// </summary>
        public LocalNotificationData Repeated(long repeatTimeout_ms = 10000) {
            NeedRepeat = true;
            RepeatTimeout_ms = repeatTimeout_ms;
            return this;
        }
    }

    public class PushNotificationData : NotificationData {

        public const string DefaultSound = "notify_sound_boing";
        public const string DefaultSmallIcon = "notify_icon_small";
        public const string DefaultBigIcon = "notify_icon_big";

        public override string DefaultSoundName => DefaultSound;
        public override string DefaultSmallIconName => DefaultSmallIcon;
        public override string DefaultBigIconName => DefaultBigIcon;

        public PushNotificationData(System.TimeSpan delay, string title, string message) : base(delay, title, message) { }

        public PushNotificationData(long delay_ms, string title, string message) : base(delay_ms, title, message) { }

        public PushNotificationData(Hashtable data) : base(data) { }

        public static PushNotificationData Construct(long delay_ms, string title, string message) {
            return new PushNotificationData(delay_ms, title, message);
        }

        public static PushNotificationData Construct(System.TimeSpan delay, string title, string message) {
            return new PushNotificationData(delay, title, message);
        }

        public static PushNotificationData Construct(Hashtable data) {
            return new PushNotificationData(data);
        }
    }
}
