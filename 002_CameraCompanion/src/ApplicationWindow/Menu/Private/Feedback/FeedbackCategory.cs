namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback
{
    /// <summary>
    /// The kind of feedback given.
    /// </summary>
    enum FeedbackCategory
    {
        Information,
        Error
    }
}
