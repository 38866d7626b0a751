// Stand-in for the maker's library Telvonex.Vapix: the names of the device's read-only Properties parameters that the program reads.
// A group whose parameter has the group's own name (Properties.LightControl.LightControl) takes it from a base class,
// since C# lets no member carry its class's name.
namespace Telvonex.Vapix.Parameters.Properties
{
    public static class System
    {
        public const string SerialNumber = "Properties.System.SerialNumber";
        public const string Architecture = "Properties.System.Architecture";
    }

    public static class Firmware
    {
        public const string Version = "Properties.Firmware.Version";
    }

    public static class Image
    {
        public const string NbrOfViews = "Properties.Image.NbrOfViews";
        public const string Dewarp = "Properties.Image.Dewarp";
        public const string Resolution = "Properties.Image.Resolution";
        /// <summary>The rotations the device offers, separated by commas (0,180).</summary>
        public const string Rotation = "Properties.Image.Rotation";

        public static Group I(int index)
        {
            return new Group("Properties.Image.I" + index);
        }

        public sealed class Group
        {
            private readonly string name;

            internal Group(string name)
            {
                this.name = name;
            }

            public string Resolution
            {
                get { return name + ".Resolution"; }
            }
        }
    }

    public static class EmbeddedDevelopment
    {
        public const string Version = "Properties.EmbeddedDevelopment.Version";

        public static class RuleEngine
        {
            public const string MultiConfiguration = "Properties.EmbeddedDevelopment.RuleEngine.MultiConfiguration";
        }
    }

    public abstract class LightControlGroup
    {
        public const string LightControl = "Properties.LightControl.LightControl";
    }

    public sealed class LightControl : LightControlGroup
    {
        private LightControl()
        {
        }
    }

    public abstract class LocalStorageGroup
    {
        public const string LocalStorage = "Properties.LocalStorage.LocalStorage";
    }

    public sealed class LocalStorage : LocalStorageGroup
    {
        private LocalStorage()
        {
        }
    }

    public abstract class AudioGroup
    {
        /// <summary>Whether the device has audio (yes/no).</summary>
        public const string Audio = "Properties.Audio.Audio";
    }

    public sealed class Audio : AudioGroup
    {
        /// <summary>The audio encoders the device offers, separated by commas (g711,g726,aac).</summary>
        public const string Format = "Properties.Audio.Format";
    }
}
