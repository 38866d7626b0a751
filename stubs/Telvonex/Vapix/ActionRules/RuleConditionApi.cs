// Stand-in for the maker's library Telvonex.Vapix: the event descriptions of the device events that recording and status rules start on or need.
using System;
using System.Globalization;

namespace Telvonex.Vapix.ActionRules
{
    public static class RuleConditionApi
    {
        public const string VideoMotionTopic = "tns1:VideoAnalytics/tnstelvonex:MotionDetection";
        public const string PirTopic = "tns1:Device/tnstelvonex:Sensor/PIR";
        public const string VideoMotionDetection2Topic = "tns1:RuleEngine/tnstelvonex:VMD2/xinternal_data";
        public const string VideoMotionDetection3TopicPrefix = "tns1:RuleEngine/tnstelvonex:VMD3/vmd3_video_";
        public const string StorageDisruptionTopic = "tns1:Device/tnstelvonex:Storage/Disruption";
        public const string StorageAvailableTopic = "tns1:Device/tnstelvonex:Storage/Available";
        public const string StorageLockedTopic = "tns1:Device/tnstelvonex:Storage/Locked";
        public const string StorageFullTopic = "tns1:Device/tnstelvonex:Storage/Full";

        public static readonly Func<EventDescription, bool> IsVideoMotion = description => Is(description, VideoMotionTopic);

        public static readonly Func<EventDescription, bool> IsPirMotionDetection = description => Is(description, PirTopic);

        public static readonly Func<EventDescription, bool> IsVideoMotionDetection2 = description => Is(description, VideoMotionDetection2Topic);

        public static readonly Func<EventDescription, bool> IsVideoMotionDetection3 =
            description => description != null && description.TopicExpression.StartsWith(VideoMotionDetection3TopicPrefix, StringComparison.Ordinal);

        /// <summary>Motion in the window of that id (any window when null).</summary>
        public static EventDescription VideoMotionDetectionEvent(string windowId)
        {
            return new EventDescription(VideoMotionTopic, windowId == null ? Item("motion", true) : Item("window", windowId) + " and " + Item("motion", true));
        }

        public static EventDescription PirMotionDetectionEvent()
        {
            return new EventDescription(PirTopic, Item("state", true));
        }

        public static EventDescription VideoMotionDetection2Event()
        {
            return new EventDescription(VideoMotionDetection2Topic, Item("active", true));
        }

        /// <summary>Motion seen by the motion detection application in the video source of that index.</summary>
        public static EventDescription VideoMotionDetection3Event(int videoSourceIndex)
        {
            return new EventDescription(VideoMotionDetection3TopicPrefix + (videoSourceIndex + 1).ToString(CultureInfo.InvariantCulture), Item("active", true));
        }

        /// <summary>The disk is (or is not) disrupted.</summary>
        public static EventDescription StorageDisruptionEvent(string diskId, bool isDisrupted)
        {
            return DiskEvent(StorageDisruptionTopic, diskId, "disruption", isDisrupted);
        }

        public static EventDescription StorageAvailableEvent(string diskId, bool isAvailable)
        {
            return DiskEvent(StorageAvailableTopic, diskId, "available", isAvailable);
        }

        public static EventDescription StorageLockedEvent(string diskId, bool isLocked)
        {
            return DiskEvent(StorageLockedTopic, diskId, "locked", isLocked);
        }

        public static EventDescription StorageFullEvent(string diskId, bool isFull)
        {
            return DiskEvent(StorageFullTopic, diskId, "full", isFull);
        }

        private static EventDescription DiskEvent(string topic, string diskId, string name, bool value)
        {
            return new EventDescription(topic, Item("disk_id", diskId) + " and " + Item(name, value));
        }

        private static bool Is(EventDescription description, string topic)
        {
            return description != null && description.TopicExpression == topic;
        }

        private static string Item(string name, bool value)
        {
            return Item(name, value ? "1" : "0");
        }

        private static string Item(string name, string value)
        {
            return "boolean(//SimpleItem[@Name=\"" + name + "\" and @Value=\"" + value + "\"])";
        }
    }
}
