// Stand-in for an IP camera's recordings on its disks: those devices.json seeds, and those its recording action rules
// make while they are on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace DeviceStandIn
{
    /// <summary>
    /// The camera keeps its recordings in memory: seeded from devices.json (<c>recordings</c>) or added by a test
    /// (<see cref="AddRecording"/>), and made by its action rules. A rule records while it is on: enabled, with a recording
    /// action (its <c>storage_id</c> names the disk, its <c>stream_options</c> the stream profile and video source), no start
    /// event and no schedule, and all its conditions hold. Of the conditions the stand-in knows its disks' state (the disk
    /// available and not disrupted while it is mounted; never locked or full); motion and other events never happen here,
    /// so a motion rule records nothing. A recording starts when its rule comes on and stops when the rule goes off (removed,
    /// or its disk unmounted). Only the recordings of mounted disks are listed and played.
    /// </summary>
    public sealed partial class StandInDevice
    {
        private readonly object recordingsSync = new object();
        private readonly List<StandInRecording> recordings = new List<StandInRecording>();
        private int nextRecordingNumber = 1;

        /// <summary>All the camera's recordings now, mounted disks or not, in the order they started (copies).</summary>
        public IReadOnlyList<StandInRecording> Recordings
        {
            get
            {
                UpdateRuleRecordings();
                lock (recordingsSync)
                {
                    return recordings.OrderBy(recording => recording.StartTime).ToList();
                }
            }
        }

        /// <summary>
        /// Adds a recording (stopTime null: still recording) of video source <paramref name="source"/> (1, 2, ...) to a disk, as
        /// the camera would have made it.
        /// </summary>
        public StandInRecording AddRecording(string diskId, int source, DateTime startTime, DateTime? stopTime, string eventId,
            int width, int height, int frameRate, bool locked = false, string codec = StandInRecording.DefaultCodec)
        {
            lock (recordingsSync)
            {
                var recording = new StandInRecording(NewRecordingId(startTime), diskId, source, startTime.ToUniversalTime(),
                    stopTime?.ToUniversalTime(), eventId, width, height, frameRate, locked, null, codec);
                recordings.Add(recording);
                return recording;
            }
        }

        /// <summary>The recordings on the disks that are mounted now.</summary>
        internal IList<StandInRecording> AvailableRecordings()
        {
            UpdateRuleRecordings();
            var mounted = Disks.Where(IsUsable).Select(disk => disk.Id).ToList();
            lock (recordingsSync)
            {
                return recordings.Where(recording => mounted.Contains(recording.DiskId)).OrderBy(recording => recording.StartTime).ToList();
            }
        }

        /// <summary>Starts the recordings of the rules that came on and stops those of the rules that went off.</summary>
        internal void UpdateRuleRecordings()
        {
            if (!IsCamera)
            {
                return;
            }

            var now = UtcTime;
            var disks = Disks;
            var recordingRules = ActionRulesCgi.Rules(this).Where(rule => IsRecording(rule, disks)).ToList();
            lock (recordingsSync)
            {
                foreach (var recording in recordings.Where(r => r.RuleId != null && r.StopTime == null).ToList())
                {
                    if (!recordingRules.Any(rule => (string)rule.Attribute("Id") == recording.RuleId))
                    {
                        recordings[recordings.IndexOf(recording)] = recording.StoppedAt(now);
                    }
                }

                foreach (var rule in recordingRules)
                {
                    var id = (string)rule.Attribute("Id");
                    if (recordings.Any(r => r.RuleId == id && r.StopTime == null))
                    {
                        continue;
                    }

                    var action = rule.Element("Action");
                    var options = HttpRequest.ParseQuery(ActionParameter(action, "stream_options") ?? string.Empty).ToDictionary(p => p.Key, p => p.Value);
                    string source;
                    options.TryGetValue("camera", out source);
                    string profileName;
                    options.TryGetValue("streamprofile", out profileName);
                    var profile = HttpRequest.ParseQuery((profileName != null ? MediaStream.FindProfile(this, profileName) : null) ?? string.Empty)
                        .ToDictionary(p => p.Key, p => p.Value);
                    var sourceNumber = source != null ? int.Parse(source, CultureInfo.InvariantCulture) : 1;
                    string resolution;
                    profile.TryGetValue("resolution", out resolution);
                    resolution = resolution ?? MediaStream.Resolutions(this, sourceNumber).FirstOrDefault() ?? "640x480";
                    string fps;
                    profile.TryGetValue("fps", out fps);
                    int frameRate;
                    if (fps == null || !int.TryParse(fps, NumberStyles.None, CultureInfo.InvariantCulture, out frameRate) || frameRate == 0)
                    {
                        frameRate = MediaStream.DefaultFrameRate;
                    }

                    string codec;
                    profile.TryGetValue("videocodec", out codec);
                    var size = resolution.ToLowerInvariant().Split('x');
                    recordings.Add(new StandInRecording(NewRecordingId(now), ActionParameter(action, "storage_id"), sourceNumber, now, null,
                        (string)rule.Attribute("Name"), int.Parse(size[0], CultureInfo.InvariantCulture), int.Parse(size[1], CultureInfo.InvariantCulture),
                        frameRate, false, id, codec ?? StandInRecording.DefaultCodec));
                }
            }
        }

        /// <summary>The rules' recordings follow a change of the rules.</summary>
        internal HttpResponse AfterRulesChanged(HttpResponse response)
        {
            UpdateRuleRecordings();
            return response;
        }

        /// <summary>The rules' recordings follow a change of a disk's state.</summary>
        private void AfterParameterSet(string name)
        {
            if (name.StartsWith("Storage.", StringComparison.OrdinalIgnoreCase))
            {
                UpdateRuleRecordings();
            }
        }

        /// <summary>Adds the recordings devices.json lists for the camera.</summary>
        internal void SeedRecordings(IEnumerable<StandInRecording> seeded)
        {
            lock (recordingsSync)
            {
                foreach (var recording in seeded)
                {
                    recordings.Add(new StandInRecording(NewRecordingId(recording.StartTime), recording.DiskId, recording.Source, recording.StartTime,
                        recording.StopTime, recording.EventId, recording.Width, recording.Height, recording.FrameRate, recording.Locked, null, recording.Codec));
                }
            }
        }

        private static bool IsUsable(StandInDisk disk)
        {
            return disk.Status != "unmounted";
        }

        private static bool IsRecording(XElement rule, IReadOnlyList<StandInDisk> disks)
        {
            var action = rule.Element("Action");
            if ((string)rule.Attribute("Enabled") != "true" || action == null
                || !((string)action.Attribute("Template") ?? string.Empty).Contains(".recording.", StringComparison.Ordinal)
                || rule.Element("StartEvent") != null || rule.Elements("Schedule").Any())
            {
                return false;
            }

            var diskId = ActionParameter(action, "storage_id");
            return disks.Any(disk => disk.Id == diskId) && rule.Elements("Condition").All(condition => Holds(condition, disks));
        }

        // A storage event of a disk holds as the disk's state says; no other event happens on the stand-in.
        private static bool Holds(XElement condition, IReadOnlyList<StandInDisk> disks)
        {
            var topic = (string)condition.Attribute("Topic") ?? string.Empty;
            var items = Regex.Matches((string)condition.Attribute("Content") ?? string.Empty, "@Name=\"([^\"]*)\" and @Value=\"([^\"]*)\"")
                .Cast<Match>()
                .ToDictionary(match => match.Groups[1].Value, match => match.Groups[2].Value);
            string diskId;
            if (!topic.StartsWith("tns1:Device/tnstelvonex:Storage/", StringComparison.Ordinal) || !items.TryGetValue("disk_id", out diskId))
            {
                return false;
            }

            var disk = disks.FirstOrDefault(d => d.Id == diskId);
            var mounted = disk != null && IsUsable(disk);
            var state = new Dictionary<string, bool>
            {
                { "available", mounted },
                { "disruption", !mounted },
                { "locked", false },
                { "full", false }
            };
            return items.Where(item => item.Key != "disk_id").All(item => state.ContainsKey(item.Key) && state[item.Key] == (item.Value == "1"));
        }

        private static string ActionParameter(XElement action, string name)
        {
            return action.Elements("Parameter").Where(p => (string)p.Attribute("Name") == name).Select(p => (string)p.Attribute("Value")).FirstOrDefault();
        }

        private string NewRecordingId(DateTime startTime)
        {
            return startTime.ToUniversalTime().ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + "_"
                + (nextRecordingNumber++).ToString("X4", CultureInfo.InvariantCulture) + "_" + SerialNumber;
        }
    }

    /// <summary>One recording on a camera's disk.</summary>
    public sealed class StandInRecording
    {
        /// <summary>The video encoding a recording has unless its stream profile names another.</summary>
        public const string DefaultCodec = "h264";

        internal StandInRecording(string id, string diskId, int source, DateTime startTime, DateTime? stopTime, string eventId,
            int width, int height, int frameRate, bool locked, string ruleId, string codec = DefaultCodec)
        {
            Codec = codec;
            Id = id;
            DiskId = diskId;
            Source = source;
            StartTime = startTime;
            StopTime = stopTime;
            EventId = eventId;
            Width = width;
            Height = height;
            FrameRate = frameRate;
            Locked = locked;
            RuleId = ruleId;
        }

        public string Id { get; }

        public string DiskId { get; }

        /// <summary>The video source recorded (1, 2, ...).</summary>
        public int Source { get; }

        /// <summary>UTC.</summary>
        public DateTime StartTime { get; }

        /// <summary>UTC; null while the camera is still recording.</summary>
        public DateTime? StopTime { get; }

        /// <summary>The name of the action rule that made it.</summary>
        public string EventId { get; }

        public int Width { get; }

        public int Height { get; }

        public int FrameRate { get; }

        public bool Locked { get; }

        /// <summary>The video encoding (h264, jpeg, mpeg4): of the stream profile it was recorded with.</summary>
        public string Codec { get; }

        /// <summary>The id of the camera's rule that is making it, while it does.</summary>
        internal string RuleId { get; }

        internal StandInRecording StoppedAt(DateTime stopTime)
        {
            return new StandInRecording(Id, DiskId, Source, StartTime, stopTime, EventId, Width, Height, FrameRate, Locked, RuleId, Codec);
        }
    }
}
