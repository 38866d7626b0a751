// Stand-in for the maker's library Telvonex.Vapix: the names of the device parameters that the program reads and sets (the groups under root).
namespace Telvonex.Vapix.Parameters
{
    public static class Brand
    {
        public const string ProdShortName = "Brand.ProdShortName";
        public const string ProdType = "Brand.ProdType";
    }

    public static class ImageSource
    {
        public const string NbrOfSources = "ImageSource.NbrOfSources";

        public static Group I(int index)
        {
            return new Group("ImageSource.I" + index);
        }

        public sealed class Group
        {
            private readonly string name;

            internal Group(string name)
            {
                this.name = name;
            }

            public string CameraTiltOrientation
            {
                get { return name + ".CameraTiltOrientation"; }
            }

            public SensorGroup Sensor
            {
                get { return new SensorGroup(name + ".Sensor"); }
            }
        }

        public sealed class SensorGroup
        {
            private readonly string name;

            internal SensorGroup(string name)
            {
                this.name = name;
            }

            public string AspectRatio
            {
                get { return name + ".AspectRatio"; }
            }

            /// <summary>The power-line frequency the sensor captures at, in Hz ("50" or "60").</summary>
            public string CaptureFrequency
            {
                get { return name + ".CaptureFrequency"; }
            }
        }
    }

    public static class Image
    {
        public const string OwnDateFormat = "Image.OwnDateFormat";
        public const string OwnDateFormatEnabled = "Image.OwnDateFormatEnabled";
        public const string TimeFormat = "Image.TimeFormat";

        public static Group I(int index)
        {
            return new Group("Image.I" + index);
        }

        public sealed class Group
        {
            private readonly string name;

            internal Group(string name)
            {
                this.name = name;
            }

            public string Enabled
            {
                get { return name + ".Enabled"; }
            }

            public string Name
            {
                get { return name + ".Name"; }
            }

            public AppearanceGroup Appearance
            {
                get { return new AppearanceGroup(name + ".Appearance"); }
            }

            public TextGroup Text
            {
                get { return new TextGroup(name + ".Text"); }
            }
        }

        /// <summary>The text and date/time shown over the video.</summary>
        public sealed class TextGroup
        {
            private readonly string name;

            internal TextGroup(string name)
            {
                this.name = name;
            }

            public string BGColor
            {
                get { return name + ".BGColor"; }
            }

            public string ClockEnabled
            {
                get { return name + ".ClockEnabled"; }
            }

            public string DateEnabled
            {
                get { return name + ".DateEnabled"; }
            }

            public string String
            {
                get { return name + ".String"; }
            }

            public string TextEnabled
            {
                get { return name + ".TextEnabled"; }
            }
        }

        public sealed class AppearanceGroup
        {
            private readonly string name;

            internal AppearanceGroup(string name)
            {
                this.name = name;
            }

            public string Resolution
            {
                get { return name + ".Resolution"; }
            }
        }
    }

    /// <summary>The parameters of the Remote Access ACAP, which it adds to the camera's.</summary>
    public static class RemoteAccess
    {
        public const string OneTimeSetup = "RemoteAccess.OneTimeSetup";
    }

    public static class PIRSensor
    {
        public const string Sensitivity = "PIRSensor.Sensitivity";
    }

    public static class PTZ
    {
        public static class Limit
        {
            public static Group L(int index)
            {
                return new Group("PTZ.Limit.L" + index);
            }

            public sealed class Group
            {
                private readonly string name;

                internal Group(string name)
                {
                    this.name = name;
                }

                public string MinPan
                {
                    get { return name + ".MinPan"; }
                }

                public string MaxPan
                {
                    get { return name + ".MaxPan"; }
                }

                public string MinTilt
                {
                    get { return name + ".MinTilt"; }
                }

                public string MaxTilt
                {
                    get { return name + ".MaxTilt"; }
                }
            }
        }
    }

    public static class Time
    {
        public const string SyncSource = "Time.SyncSource";
        public const string POSIXTimeZone = "Time.POSIXTimeZone";
        public const string ObtainFromDHCP = "Time.ObtainFromDHCP";

        public static class NTP
        {
            public const string Server = "Time.NTP.Server";
            public const string VolatileServer = "Time.NTP.VolatileServer";
        }

        public static class DST
        {
            public const string Enabled = "Time.DST.Enabled";
        }
    }

    public static class AudioSource
    {
        public const string NbrOfSources = "AudioSource.NbrOfSources";

        public static Group A(int index)
        {
            return new Group("AudioSource.A" + index);
        }

        public sealed class Group
        {
            private readonly string name;

            internal Group(string name)
            {
                this.name = name;
            }

            public string AudioEncoding
            {
                get { return name + ".AudioEncoding"; }
            }

            public string AudioSupport
            {
                get { return name + ".AudioSupport"; }
            }
        }
    }

    /// <summary>The audio of each video source.</summary>
    public static class Audio
    {
        public static Group A(int index)
        {
            return new Group("Audio.A" + index);
        }

        public sealed class Group
        {
            private readonly string name;

            internal Group(string name)
            {
                this.name = name;
            }

            public string Enabled
            {
                get { return name + ".Enabled"; }
            }

            public string Source
            {
                get { return name + ".Source"; }
            }
        }
    }

    /// <summary>The camera's web interface.</summary>
    public static class Layout
    {
        /// <summary>"yes": the web interface opens with its initial setup (password, date and time) at the first visit.</summary>
        public const string InitialSetup = "Layout.InitialSetup";
    }

    public static class StreamProfile
    {
        /// <summary>How many stream profiles the camera can hold.</summary>
        public const string MaxGroups = "StreamProfile.MaxGroups";
    }
}
