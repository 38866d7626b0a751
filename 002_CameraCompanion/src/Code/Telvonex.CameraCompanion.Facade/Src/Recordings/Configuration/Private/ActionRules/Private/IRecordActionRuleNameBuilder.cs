/*
 * Produces action rule names for continuous, motion and low recordings, and the action name for a
 * recording type. Each rule name can be built from a camera, or from a video source index plus
 * whether the device has multiple ports or multiple views.
 */
using CameraCompanion.Cameras;
using Telvonex.Vapix;

namespace CameraCompanion.Recordings.ActionRules
{
    public interface IRecordActionRuleNameBuilder
	{
        string GetContinuousActionRuleName(VapixCamera camera);
        string GetContinuousActionRuleName(int videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice);
        string GetMotionActionRuleName(VapixCamera camera);
        string GetMotionActionRuleName(int videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice);
        string GetLowActionRuleName(VapixCamera camera);
        string GetLowActionRuleName(int videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice);
        string GetActionName(RecordingType recordingType);
    }
}
