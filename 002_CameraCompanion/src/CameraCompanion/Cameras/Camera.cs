/*
 * Holds one camera's connection data in properties that only the constructor sets. Equality, the
 * operators and the hash code all depend on Id alone, so two cameras with equal addresses but
 * different ids are different. The ToVapix methods build library objects from the address, port
 * and credentials, with the video source index added where the target needs it.
 */
using System;
using System.Globalization;
using System.Net;
using Telvonex.Vapix;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// A camera of the current site's list with the address and credentials to reach it.
    /// Two cameras are the same camera when their ids are equal.
    /// </summary>
    public class Camera : IEquatable<Camera>
    {
        public Camera(CameraId id, string name, string address, int port, string serialNumber, NetworkCredential credentials, int videoSourceIndex)
        {
            Id = id;
            Name = name;
            Address = address;
            Port = port;
            SerialNumber = serialNumber;
            Credentials = credentials;
            VideoSourceIndex = videoSourceIndex;
        }

        public CameraId Id { get; private set; }

        public string Name { get; private set; }

        public string Address { get; private set; }

        public int Port { get; private set; }

        public string SerialNumber { get; private set; }

        public NetworkCredential Credentials { get; private set; }

        public int VideoSourceIndex { get; private set; }

        public static bool operator ==(Camera left, Camera right)
        {
            // The static object.Equals treats two nulls as equal and one null as unequal, and
            // otherwise calls the Equals override.
            return Equals(left, right);
        }

        public static bool operator !=(Camera left, Camera right)
        {
            return !Equals(left, right);
        }

        public VapixDevice ToVapixDevice()
        {
            return new VapixDevice(Address, Port, Credentials);
        }

        public VapixDevice ToVapixDevice(VapixSecurityMode securityMode)
        {
            return new VapixDevice(Address, Port, Credentials, securityMode);
        }

        public VapixVideoSource ToVapixVideoSource()
        {
            return new VapixVideoSource(Address, Port, Credentials, VideoSourceIndex);
        }

        public VapixCamera ToVapixCamera(bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            return new VapixCamera(Address, Port, Credentials, VideoSourceIndex, isMultiplePortDevice, isMultipleViewDevice);
        }

        public bool Equals(Camera other)
        {
            // A null other gives false. Ids are compared with CameraId's operator, which compares
            // the wrapped Guids.
            return !ReferenceEquals(other, null) && Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Camera);
        }

        public override int GetHashCode()
        {
            // This uses the same key as Equals, so equal cameras share a hash code in dictionaries
            // and sets.
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "'{0}' serial {1} source {2} at {3}:{4}",
                Name, SerialNumber, VideoSourceIndex, Address, Port);
        }
    }
}
