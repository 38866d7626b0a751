using System;

namespace Common.Testing
{
    /// <summary>
    /// Provides a custom extension of the <see cref="EventAsserter{T}"/> class.
    /// </summary>
    /// <typeparam name="T">The type of the EventArgs.</typeparam>
    public class CustomEventAsserter<T> : EventAsserter<T> where T : EventArgs
    {
        /// <summary>
        /// The event handler.
        /// </summary>
        /// <param name="sender">The object that has raised the event.</param>
        /// <param name="e">The EventArgs associated with the event.</param>
        public void Handler(object sender, T e)
        {
            // A method rather than a delegate property, so it converts to any delegate type with a
            // matching signature.
            EventHandlerImplementation(sender, e);
        }
    }
}
