// Stand-in for the maker's library Telvonex.Vapix: an event a rule starts on or a condition it needs (an event topic and a filter on the event's content).
using Telvonex.Core.Contracts;

namespace Telvonex.Vapix.ActionRules
{
    public class EventDescription
    {
        public EventDescription(string topicExpression, string messageContent)
        {
            Parameter.RequiresNotNullOrWhiteSpace(topicExpression, nameof(topicExpression));
            TopicExpression = topicExpression;
            MessageContent = messageContent ?? string.Empty;
        }

        /// <summary>The event's topic, such as "tns1:Storage/Disruption".</summary>
        public string TopicExpression { get; private set; }

        /// <summary>The filter on the event's data, such as boolean(//SimpleItem[@Name="disk_id" and @Value="SD_DISK"]).</summary>
        public string MessageContent { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as EventDescription;
            return other != null && other.TopicExpression == TopicExpression && other.MessageContent == MessageContent;
        }

        public override int GetHashCode()
        {
            return TopicExpression.GetHashCode() ^ MessageContent.GetHashCode();
        }

        public override string ToString()
        {
            return TopicExpression + " " + MessageContent;
        }
    }
}
