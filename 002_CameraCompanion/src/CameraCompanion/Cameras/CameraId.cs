/*
 * Wraps a Guid with value equality. The operators, Equals, the hash code and ToString all pass
 * through to the Guid, so two CameraId objects made from the same Guid are equal.
 */
using System;

namespace CameraCompanion.Cameras
{
    public class CameraId : IEquatable<CameraId>
    {
        private readonly Guid id;

        public CameraId(Guid id)
        {
            this.id = id;
        }

        public static bool operator ==(CameraId left, CameraId right)
        {
            // object.Equals handles nulls: two nulls are equal and one null is unequal. Otherwise
            // it calls the override.
            return Equals(left, right);
        }

        public static bool operator !=(CameraId left, CameraId right)
        {
            return !Equals(left, right);
        }

        public bool Equals(CameraId other)
        {
            return !ReferenceEquals(other, null) && id == other.id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CameraId);
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

        public override string ToString()
        {
            return id.ToString();
        }
    }
}
