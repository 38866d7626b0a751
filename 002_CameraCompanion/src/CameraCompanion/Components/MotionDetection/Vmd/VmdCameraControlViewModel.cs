namespace CameraCompanion.Components.MotionDetection.Vmd
{
}
