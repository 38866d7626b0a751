/*
 * Hands out themed images as ImageSource values, with one static getter for each image extension
 * class in this namespace. Each getter takes the file name from the matching extension's static
 * ImageFileName and asks the static ThemeImageCache.GetImage for it, so each file name lives in
 * one place and code can get an image without creating an extension. The class holds no state.
 * Every read is a fresh GetImage call, and what comes back, including for a missing file, is
 * decided by ThemeImageCache.
 */
using System.Windows.Media;
using Telvonex.Themes.ThemeImage;

namespace CameraCompanion.Themes
{
    public static class ThemeImageConstants
    {
        /// <summary>
        /// Trace: reading AndroidLogo takes "AndroidLogo.png" from
        /// AndroidLogoExtension.ImageFileName and returns
        /// ThemeImageCache.GetImage("AndroidLogo.png").
        /// </summary>
        public static ImageSource AndroidLogo
        {
            get
            {
                // Reading the static field can only trigger AndroidLogoExtension's static
                // initialization; its constructor, with its ServiceResolver lookups, does not run
                // here.
                return ThemeImageCache.GetImage(AndroidLogoExtension.ImageFileName);
            }
        }

        public static ImageSource AppleLogo
        {
            get
            {
                return ThemeImageCache.GetImage(AppleLogoExtension.ImageFileName);
            }
        }

        public static ImageSource ArrowLeft
        {
            get
            {
                return ThemeImageCache.GetImage(ArrowLeftExtension.ImageFileName);
            }
        }

        public static ImageSource ArrowRight
        {
            get
            {
                return ThemeImageCache.GetImage(ArrowRightExtension.ImageFileName);
            }
        }

        /// <summary>
        /// Property names drop the Extension suffix of their class. Adding an image means creating
        /// a new extension class with an ImageFileName and adding a matching getter here.
        /// </summary>
        public static ImageSource Camera
        {
            get
            {
                // GetImage is called on the ThemeImageCache type, not on an IThemeImageCache from
                // ServiceResolver, so this class makes no resolver calls of its own.
                return ThemeImageCache.GetImage(CameraExtension.ImageFileName);
            }
        }

        public static ImageSource Checkmark
        {
            get
            {
                return ThemeImageCache.GetImage(CheckmarkExtension.ImageFileName);
            }
        }

        public static ImageSource Error
        {
            get
            {
                return ThemeImageCache.GetImage(ErrorExtension.ImageFileName);
            }
        }

        public static ImageSource Information
        {
            get
            {
                return ThemeImageCache.GetImage(InformationExtension.ImageFileName);
            }
        }

        public static ImageSource InvalidCredentials
        {
            get
            {
                return ThemeImageCache.GetImage(InvalidCredentialsExtension.ImageFileName);
            }
        }

        public static ImageSource LogoReversed
        {
            get
            {
                return ThemeImageCache.GetImage(LogoReversedExtension.ImageFileName);
            }
        }

        public static ImageSource LogoTransparent
        {
            get
            {
                return ThemeImageCache.GetImage(LogoTransparentExtension.ImageFileName);
            }
        }

        public static ImageSource Menu
        {
            get
            {
                return ThemeImageCache.GetImage(MenuExtension.ImageFileName);
            }
        }

        public static ImageSource NoContact
        {
            get
            {
                return ThemeImageCache.GetImage(NoContactExtension.ImageFileName);
            }
        }

        /// <summary>
        /// NoRecordingAvailable and RecordingAvailable read different fields, so each returns its
        /// own file's image.
        /// </summary>
        public static ImageSource NoRecordingAvailable
        {
            get
            {
                return ThemeImageCache.GetImage(NoRecordingAvailableExtension.ImageFileName);
            }
        }

        public static ImageSource RecordingAvailable
        {
            get
            {
                return ThemeImageCache.GetImage(RecordingAvailableExtension.ImageFileName);
            }
        }

        public static ImageSource SdCard
        {
            get
            {
                return ThemeImageCache.GetImage(SdCardExtension.ImageFileName);
            }
        }

        public static ImageSource Share
        {
            get
            {
                return ThemeImageCache.GetImage(ShareExtension.ImageFileName);
            }
        }

        public static ImageSource SnapshotLoading
        {
            get
            {
                return ThemeImageCache.GetImage(SnapshotLoadingExtension.ImageFileName);
            }
        }

        public static ImageSource SplashScreen
        {
            get
            {
                return ThemeImageCache.GetImage(SplashScreenExtension.ImageFileName);
            }
        }

        /// <summary>
        /// The three status getters are separate and there is no lookup by status, so callers pick
        /// the getter themselves.
        /// </summary>
        public static ImageSource StatusPaused
        {
            get
            {
                return ThemeImageCache.GetImage(StatusPausedExtension.ImageFileName);
            }
        }

        public static ImageSource StatusPlaying
        {
            get
            {
                return ThemeImageCache.GetImage(StatusPlayingExtension.ImageFileName);
            }
        }

        public static ImageSource StatusStopped
        {
            get
            {
                return ThemeImageCache.GetImage(StatusStoppedExtension.ImageFileName);
            }
        }

        /// <summary>
        /// Results are not stored here, so a caller that needs the same ImageSource object across
        /// reads depends on ThemeImageCache returning it.
        /// </summary>
        public static ImageSource UserAccount
        {
            get
            {
                return ThemeImageCache.GetImage(UserAccountExtension.ImageFileName);
            }
        }

        public static ImageSource UserAdmin
        {
            get
            {
                return ThemeImageCache.GetImage(UserAdminExtension.ImageFileName);
            }
        }

        public static ImageSource UserOperator
        {
            get
            {
                return ThemeImageCache.GetImage(UserOperatorExtension.ImageFileName);
            }
        }

        public static ImageSource UserViewer
        {
            get
            {
                return ThemeImageCache.GetImage(UserViewerExtension.ImageFileName);
            }
        }

        /// <summary>
        /// These getters are read-only with no setter, so an image can only change through
        /// ThemeImageCache or through the file name in WarningExtension.
        /// </summary>
        public static ImageSource Warning
        {
            get
            {
                return ThemeImageCache.GetImage(WarningExtension.ImageFileName);
            }
        }
    }
}
