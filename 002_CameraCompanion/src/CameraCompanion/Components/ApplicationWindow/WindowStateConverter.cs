/*
 * Maps WPF WindowState values to and from the three fixed names "Normal", "Maximized" and
 * "Minimized". The string match is exact and case-sensitive, and any input outside these cases
 * throws the exception that Asserter.FailException builds.
 */
namespace CameraCompanion.Components.ApplicationWindow
{
    using System.Windows;
    using Telvonex.Core.Contracts;

    public static class WindowStateConverter
    {
        public static WindowState ToWindowState(string state)
        {
            switch (state)
            {
                case "Normal":
                    return WindowState.Normal;
                case "Maximized":
                    return WindowState.Maximized;
                case "Minimized":
                    return WindowState.Minimized;
            }

            // Reached for null, empty or differently cased text, so for example "maximized" throws
            // rather than mapping.
            throw Asserter.FailException("Failed to convert string to WindowState: " + state);
        }

        public static string ToStringFromWindowState(WindowState state)
        {
            switch (state)
            {
                case WindowState.Normal:
                    return "Normal";

                case WindowState.Maximized:
                    return "Maximized";

                case WindowState.Minimized:
                    return "Minimized";
            }

            // Reached only for a WindowState value outside the three named members, such as an
            // integer cast to the enum.
            throw Asserter.FailException("Failed to convert WindowState to string: " + state);
        }
    }
}
