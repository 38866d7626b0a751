namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    /// <summary>
    /// The values of a motion detection window that make one level of sensitivity: the smallest object, the history
    /// and the sensitivity. Two are equal when those values are (whatever their level is named).
    /// </summary>
    internal class VideoMotionSensitivity
    {
        public VideoMotionSensitivity(int objectSize, int history, int sensitivity, MotionDetectionSensitivity name)
        {
            ObjectSize = objectSize;
            History = history;
            Sensitivity = sensitivity;
            Name = name;
        }

        public int ObjectSize { get; private set; }

        public int History { get; private set; }

        public int Sensitivity { get; private set; }

        public MotionDetectionSensitivity Name { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as VideoMotionSensitivity;
            return other != null && other.ObjectSize == ObjectSize && other.History == History && other.Sensitivity == Sensitivity;
        }

        public override int GetHashCode()
        {
            return (ObjectSize * 397 ^ History) * 397 ^ Sensitivity;
        }
    }
}
