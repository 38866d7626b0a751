/*
 * A value object describing one motion detection window: identity strings, an include or exclude
 * flag, detection tuning values, edge coordinates and an image source number. Equality compares
 * every one of these twelve properties, and the hash code combines the same twelve, so two windows
 * with equal values behave as one key in sets and dictionaries. The operators route through the
 * same equality, so comparing with null is allowed.
 */
using System;

namespace CameraCompanion.Recordings.MotionDetection.Vmd1
{
    public class MotionDetectionWindow : IEquatable<MotionDetectionWindow>
    {
        public MotionDetectionWindow()
        {
        }

        public MotionDetectionWindow(string id, string group, string name, bool isExclude, int objectSize, int history, int sensitivity,
                                                      int left, int right, int top, int bottom, int imageSource)
        {
            Id = id;
            Group = group;
            Name = name;
            IsExclude = isExclude;
            ObjectSize = objectSize;
            History = history;
            Sensitivity = sensitivity;
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
            ImageSource = imageSource;
        }

        public string Id { get; set; }

        public string Group { get; set; }

        public string Name { get; set; }

        public bool IsExclude { get; set; }

        public int ObjectSize { get; set; }

        public int History { get; set; }

        public int Sensitivity { get; set; }

        public int Left { get; set; }

        public int Right { get; set; }

        public int Top { get; set; }

        public int Bottom { get; set; }

        public int ImageSource { get; set; }

        /// <summary>
        /// The exact type check makes an instance of a derived type never equal to a base instance,
        /// even if all twelve values match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != typeof(MotionDetectionWindow))
            {
                return false;
            }

            return Equals((MotionDetectionWindow)obj);
        }

        public bool Equals(MotionDetectionWindow other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Strings are compared with the static Equals, so two null values count as equal and a
            // null never meets a non-null value as equal.
            return Equals(other.Id, Id)
                   && Equals(other.Group, Group)
                   && Equals(other.Name, Name)
                   && other.IsExclude.Equals(IsExclude)
                   && other.ObjectSize == ObjectSize
                   && other.History == History
                   && other.Sensitivity == Sensitivity
                   && other.Left == Left
                   && other.Right == Right
                   && other.Top == Top
                   && other.Bottom == Bottom
                   && other.ImageSource == ImageSource;
        }

        /// <summary>
        /// Mixes every property that Equals compares, so equal windows always give equal hashes;
        /// the properties are settable, so changing one while the window sits in a hash set or
        /// dictionary leaves it under its old hash.
        /// </summary>
        public override int GetHashCode()
        {
            // Unchecked lets the repeated multiplication by 397 wrap around on overflow instead of
            // throwing under a checked build.
            unchecked
            {
                // Each earlier value is shifted by multiplying with 397 before the next one is
                // XORed in; with all strings null, IsExclude false and every number zero except
                // Bottom = 1, the result is 1 * 397 = 397, while only ImageSource = 5 gives 5.
                var result = Id != null ? Id.GetHashCode() : 0;
                result = (result * 397) ^ (Group != null ? Group.GetHashCode() : 0);
                result = (result * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                result = (result * 397) ^ IsExclude.GetHashCode();
                result = (result * 397) ^ ObjectSize;
                result = (result * 397) ^ History;
                result = (result * 397) ^ Sensitivity;
                result = (result * 397) ^ Left;
                result = (result * 397) ^ Right;
                result = (result * 397) ^ Top;
                result = (result * 397) ^ Bottom;
                result = (result * 397) ^ ImageSource;
                return result;
            }
        }

        public static bool operator ==(MotionDetectionWindow left, MotionDetectionWindow right)
        {
            // The static object.Equals returns true for two nulls and false for one null before
            // calling the instance Equals, so neither operand may cause a null dereference.
            return Equals(left, right);
        }
        public static bool operator !=(MotionDetectionWindow left, MotionDetectionWindow right)
        {
            return !Equals(left, right);
        }
    }
}
