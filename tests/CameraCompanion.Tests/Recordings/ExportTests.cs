/*
 * Exports clips of the second StandInNetwork camera to ASF files in a fresh temporary folder and
 * reads the files back to check their header, frames and signature. The constructor mounts the
 * device's SD disk, adds the camera to the site, sets IOpenExportFolderSetting to false and
 * creates the folder; Dispose releases program and network and deletes the folder with its
 * contents. Most tests first call SearchDayAsync, which searches the whole day and polls until the
 * schedule aggregator holds a schedule for the camera, because the clip service takes its clips
 * from that schedule. Clips for an interval then go from IRecordingClipService to
 * IRecordingExportService, and ExportFile splits each written file into its text header and media
 * frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings;
using CameraCompanion.Recordings.Export.Private.RecordingExport;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Playback.Scheduling;
using CameraCompanion.Recordings.Timeline;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Telvonex.MediaStreaming;
using Xunit;

namespace CameraCompanion.Tests.Recordings
{
    /// <summary>
    /// The export of recordings through the program's export services against the stand-in camera: the clips of a chosen
    /// interval taken from the searched day's schedule, and each clip written to a file of its own by the recording output
    /// thread into the ASF writer. The second camera of devices.json holds a morning of continuous recording
    /// (08:00-09:00 on 2026-12-01, 15 frames a second) and motion recordings at 10:15-10:16:30 and 10:40-10:41.
    /// (The export view model holds WPF types and cannot load in the test host: the services under it are tested.)
    /// </summary>
    public sealed class ExportTests : IDisposable
    {
        /// <summary>
        /// Bounds the poll in SearchDayAsync for the day's schedule.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Midnight UTC of the day whose recordings the device holds; every time in the tests is an
        /// offset from it.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder; the "N"
        /// format gives the GUID as 32 hex digits without hyphens.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-export-" + Guid.NewGuid().ToString("N"));
        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly StandInProgram program;
        private readonly StandInDevice device;
        private readonly Camera camera;

        public ExportTests()
        {
            program = new StandInProgram(network);
            // The second camera, the one holding the morning and motion recordings.
            device = network.Cameras[1];
            // Mounted so searches and exports can read the recordings; one test unmounts it later
            // to make the export fail.
            device.SetDisk("SD_DISK", "mounted", "fat32");
            camera = program.AddToSite(device);
            program.Resolve<IOpenExportFolderSetting>().Value = false;
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            program.Dispose();
            network.Dispose();
            if (Directory.Exists(folder))
            {
                // Recursive, so the exported files and ReadMe.txt go with the folder.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task ChosenClipsOfACameraAreExportedToAFileEachHoldingThatClipsFrames()
        {
            await SearchDayAsync();
            // 08:59:50 to 10:15:05: it takes the last 10 s of the continuous recording, skips the
            // gap after 09:00 and takes the first 5 s of the 10:15 motion recording.
            var interval = new DateTimeInterval(Day.AddHours(9).AddSeconds(-10), Day.AddHours(10).AddMinutes(15).AddSeconds(5));
            var clips = program.Resolve<IRecordingClipService>().GetExportClipsWithinInterval(camera.Id, interval).ToList();
            // Each clip is cut to the interval: the first starts at the interval's 08:59:50 and
            // stops at the recording's 09:00 end; the second starts at the recording's 10:15 and
            // stops at the interval's 10:15:05.
            Assert.Equal(new[] { interval.Start, Day.AddHours(10).AddMinutes(15) }, clips.Select(clip => clip.ClipStartTime));
            Assert.Equal(new[] { Day.AddHours(9), interval.End }, clips.Select(clip => clip.ClipStopTime));

            var result = await ExportAsync(clips, null);

            Assert.Equal(ExportResult.AllExportsSuccessful, result);
            var files = Directory.GetFiles(folder, "*.asf").OrderBy(file => file).ToList();
            // One file per clip; the loop pairs files[i] with clips[i], so it relies on the file
            // names sorting in clip order.
            Assert.Equal(2, files.Count);
            for (var i = 0; i < clips.Count; i++)
            {
                var export = ExportFile.Read(files[i]);
                Assert.Contains("DigitalSignature: none", export.Header);
                Assert.Contains(camera.SerialNumber, export.Header);
                var video = export.Frames.Where(frame => frame.MajorFormat == MajorFormat.Video).ToList();
                Assert.Equal(clips[i].ClipStartTime, video.First().StartTime);
                // At 15 frames a second frames are about 0.067 s apart, so the last frame lies
                // within 0.1 s before the clip's stop.
                Assert.InRange(video.Last().StartTime, clips[i].ClipStopTime.AddSeconds(-0.1), clips[i].ClipStopTime);
                // Frames before the stop number the clip length times 15: 10 s gives 150 for the
                // first clip and 5 s gives 75 for the second.
                Assert.Equal((int)(clips[i].ClipLength.TotalSeconds * 15), video.Count(frame => frame.StartTime < clips[i].ClipStopTime));
                // Each frame's payload names its recording, so frames taken from another recording
                // fail here.
                Assert.All(video, frame => Assert.Contains("recording " + clips[i].RecordingId, Encoding.UTF8.GetString(frame.GetData())));
            }

            Assert.True(File.Exists(Path.Combine(folder, "ReadMe.txt")), "the file player is copied beside the export");
        }

        [Fact]
        public async Task ExportWithADigitalSignatureEndsEachFileWithTheHmacOfItsContentUnderThePassword()
        {
            await SearchDayAsync();
            // Two seconds inside the 10:40-10:41 motion recording give a single clip, so a single
            // file is expected.
            var clips = program.Resolve<IRecordingClipService>()
                .GetExportClipsWithinInterval(camera.Id, new DateTimeInterval(Day.AddHours(10).AddMinutes(40), Day.AddHours(10).AddMinutes(40).AddSeconds(2))).ToList();

            Assert.Equal(ExportResult.AllExportsSuccessful, await ExportAsync(clips, "secret"));

            var export = ExportFile.Read(Directory.GetFiles(folder, "*.asf").Single());
            Assert.Contains("DigitalSignature: HMAC-SHA256", export.Header);
            // The signature is the file's last frame, whose data is ASCII text.
            var signature = Encoding.ASCII.GetString(export.Frames.Last().GetData());
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("secret")))
            {
                // The key is the UTF-8 password, the HMAC covers every byte before the last frame,
                // and Convert.ToHexString writes it in upper-case hex after
                // AsfWriter.SignaturePrefix.
                Assert.Equal(AsfWriter.SignaturePrefix + Convert.ToHexString(hmac.ComputeHash(export.Bytes, 0, export.SignedLength)), signature);
            }
        }

        [Fact]
        public async Task ExportReportsItsProgressEachTenSecondsOfVideoUpToTheWhole()
        {
            await SearchDayAsync();
            var clips = program.Resolve<IRecordingClipService>()
                .GetExportClipsWithinInterval(camera.Id, new DateTimeInterval(Day.AddHours(8), Day.AddHours(8).AddSeconds(30))).ToList();
            var reported = new List<double>();
            var progress = new Telvonex.Core.Threading.Progress<double>(value =>
            {
                lock (reported)
                {
                    reported.Add(value);
                }
            });

            var recordings = new Dictionary<Camera, IList<RecordingClip>> { { camera, clips } };
            // Called directly rather than through ExportAsync, which passes no progress.
            await program.Resolve<IRecordingExportService>().ExportRecordingsToAsfAsync(recordings, folder, null, progress);

            // The share of the whole duration exported: at 10 s, at 20 s, then the rest when the clip ends.
            Assert.Equal(new[] { 10d / 30, 20d / 30 }, reported.Take(2), new RoundedComparer());
            // The last report is the whole, 1.0, within the comparer's 0.001.
            Assert.Equal(1d, reported.Last(), new RoundedComparer());
            // Equal to its own sorted copy only if the reports never go down.
            Assert.Equal(reported.OrderBy(value => value), reported);
        }

        [Fact]
        public async Task ExportOfAClipTheCameraCannotPlayFailsAndLeavesNoFile()
        {
            await SearchDayAsync();
            var clips = program.Resolve<IRecordingClipService>()
                .GetExportClipsWithinInterval(camera.Id, new DateTimeInterval(Day.AddHours(8), Day.AddHours(8).AddSeconds(5))).ToList();
            // Unmounted after the search, so the schedule still offers the clip but the camera
            // cannot play it back.
            device.SetDisk("SD_DISK", "unmounted", "fat32");

            // The failed playback is reported as MediaRuntimeException and no partly written ASF
            // file is left behind.
            Assert.Equal(ExportResult.MediaRuntimeException, await ExportAsync(clips, null));
            Assert.Empty(Directory.GetFiles(folder, "*.asf"));
        }

        [Fact]
        public async Task SecondExportOfTheSameClipGetsANumberedNameBesideTheFirst()
        {
            await SearchDayAsync();
            var clips = program.Resolve<IRecordingClipService>()
                .GetExportClipsWithinInterval(camera.Id, new DateTimeInterval(Day.AddHours(8), Day.AddHours(8).AddSeconds(1))).ToList();

            await ExportAsync(clips, null);
            await ExportAsync(clips, null);

            // Sorted by length so the first name comes before the one with the " (2)" suffix.
            var names = Directory.GetFiles(folder, "*.asf").Select(Path.GetFileNameWithoutExtension).OrderBy(name => name.Length).ToList();
            Assert.Equal(2, names.Count);
            Assert.Equal(names[0] + " (2)", names[1]);
        }

        [Fact]
        public async Task OnlyAnIntervalWithRecordingsOfASearchedCameraCanBeExported()
        {
            var clipService = program.Resolve<IRecordingClipService>();
            var morning = new DateTimeInterval(Day.AddHours(8), Day.AddHours(8).AddMinutes(1));
            // Before any search the aggregator holds no schedule, so nothing can be exported.
            Assert.False(clipService.CanExport(camera.Id, morning), "nothing is searched yet");

            await SearchDayAsync();

            Assert.True(clipService.CanExport(camera.Id, morning));
            // 09:00-10:00 lies between the end of the continuous recording and the 10:15 motion
            // recording.
            Assert.False(clipService.CanExport(camera.Id, new DateTimeInterval(Day.AddHours(9), Day.AddHours(10))), "a gap between recordings");
            // A fresh CameraId that was never added to the site or searched.
            Assert.False(clipService.CanExport(new CameraId(Guid.NewGuid()), morning), "a camera that was not searched");
        }

        private async Task SearchDayAsync()
        {
            // The recordings workspace holds the playback service, whose schedule service hands each search to the schedules.
            program.Resolve<IPlaybackService>();
            // Search returns before the search is done, so the loop below polls for its result.
            program.Resolve<IRecordingService>().Search(new DateTimeInterval(Day, Day.AddDays(1)), CancellationToken.None);
            var aggregator = program.Resolve<IScheduleAggregator>();
            var deadline = DateTime.UtcNow + Wait;
            // Null until the search has handed this camera's schedule to the aggregator.
            while (aggregator.TryGetSchedule(camera.Id) == null)
            {
                Assert.True(DateTime.UtcNow < deadline, "the day's recordings are searched");
                await Task.Delay(20);
            }
        }

        private Task<ExportResult> ExportAsync(IList<RecordingClip> clips, string digitalSignature)
        {
            var recordings = new Dictionary<Camera, IList<RecordingClip>> { { camera, clips } };
            // Null asks for no signature (the header then says "none"); any other string is the
            // password the HMAC is keyed with.
            return program.Resolve<IRecordingExportService>().ExportRecordingsToAsfAsync(recordings, folder, digitalSignature);
        }

        /// <summary>
        /// Treats doubles within 0.001 as equal; every value hashes to 0, so two values within that
        /// tolerance never differ in hash.
        /// </summary>
        private sealed class RoundedComparer : IEqualityComparer<double>
        {
            public bool Equals(double x, double y)
            {
                return Math.Abs(x - y) < 0.001;
            }

            public int GetHashCode(double obj)
            {
                return 0;
            }
        }

        // An exported file as the ASF writer stand-in writes it: a text header ending in an empty line, then the frames.
        private sealed class ExportFile
        {
            public string Header { get; private set; }

            public List<MediaFrame> Frames { get; } = new List<MediaFrame>();

            public byte[] Bytes { get; private set; }

            // The length of the file before its last frame (the signature's).
            public int SignedLength { get; private set; }

            public static ExportFile Read(string path)
            {
                var export = new ExportFile { Bytes = File.ReadAllBytes(path) };
                // The header runs up to and including the first blank line, so headerEnd points at
                // the first frame's byte.
                var headerEnd = Encoding.UTF8.GetString(export.Bytes).IndexOf("\n\n", StringComparison.Ordinal) + 2;
                export.Header = Encoding.UTF8.GetString(export.Bytes, 0, headerEnd);
                // A stream over the bytes after the header only, so positions in it are offsets
                // from headerEnd.
                using (var stream = new MemoryStream(export.Bytes, headerEnd, export.Bytes.Length - headerEnd))
                {
                    while (true)
                    {
                        // Taken before the read, so it is the offset at which this frame starts in
                        // the file.
                        var position = headerEnd + (int)stream.Position;
                        // Read synchronously; a null frame marks the end of the stream and returns
                        // the finished ExportFile.
                        var frame = MediaFrameFormat.ReadAsync(stream, CancellationToken.None).GetAwaiter().GetResult();
                        if (frame == null)
                        {
                            return export;
                        }

                        // Overwritten for every frame, so at the end it holds the start of the
                        // last frame, the length the signature covers.
                        export.SignedLength = position;
                        export.Frames.Add(frame);
                    }
                }
            }
        }
    }
}
