// Stand-in for the maker's library Telvonex.Vapix: an event topic that a device offers (what its rules can start on or need).
using Telvonex.Core.Contracts;

namespace Telvonex.Vapix.ActionRules.Events
{
    public class Topic
    {
        public Topic(string topicExpression, string niceName)
        {
            Parameter.RequiresNotNullOrWhiteSpace(topicExpression, nameof(topicExpression));
            TopicExpression = topicExpression;
            NiceName = niceName;
        }

        /// <summary>The topic, such as "tns1:Storage/Disruption".</summary>
        public string TopicExpression { get; private set; }

        public string NiceName { get; private set; }

        public override string ToString()
        {
            return TopicExpression;
        }
    }
}
