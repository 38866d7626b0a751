// Stand-in for the maker's library Telvonex.Vapix: lists, adds and removes a device's action rules and schedules, and reads its action templates and events, through HTTP requests to its actionrules.cgi (XML documents).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Telvonex.Core.Contracts;
using Telvonex.Vapix.ActionRules.Events;
using Telvonex.Vapix.ActionRules.Schedules;

namespace Telvonex.Vapix.ActionRules
{
    /// <summary>
    /// actionrules.cgi?action=listrules | listtemplates | listevents | listschedules (viewers), addrule and addschedule (a
    /// posted document; the answer &lt;Added Id=""/&gt;), removerule&amp;id= and removeschedule&amp;id= (administrators). A rule is
    /// &lt;ActionRule Id Name Enabled ActivationTimeout&gt; with &lt;StartEvent Topic Content/&gt;, &lt;Condition Topic Content/&gt;,
    /// &lt;Schedule Id/&gt;, &lt;Action Name Template&gt;&lt;Parameter Name Value/&gt;&lt;/Action&gt; and &lt;FailoverAction&gt;.
    /// </summary>
    public class ActionRuleClient : IActionRuleClient
    {
        internal const string Path = VapixHttp.CgiRoot + "actionrules.cgi";

        public async Task<IList<ActionRule>> ListActionRulesAsync(VapixDevice device, CancellationToken ct)
        {
            var document = await GetDocumentAsync(device, "listrules", ct).ConfigureAwait(false);
            return document.Root.Elements("ActionRule").Select(ReadRule).ToList();
        }

        public async Task AddActionRuleAsync(VapixDevice device, ActionRule actionRule, CancellationToken ct)
        {
            Parameter.RequiresNotNull(actionRule, nameof(actionRule));
            await PostAsync(device, "addrule", WriteRule(actionRule), ct).ConfigureAwait(false);
        }

        public Task RemoveActionRuleAsync(VapixDevice device, ActionRule actionRule, CancellationToken ct)
        {
            Parameter.RequiresNotNull(actionRule, nameof(actionRule));
            if (actionRule.Id == null)
            {
                throw new VapixException("The rule " + actionRule.Name + " was not read from " + device + ": it has no id to remove.");
            }

            return GetDocumentAsync(device, "removerule", ct, VapixHttp.Pair("id", actionRule.Id));
        }

        public async Task<IList<string>> GetActionTemplateIdsAsync(VapixDevice device, CancellationToken ct)
        {
            var document = await GetDocumentAsync(device, "listtemplates", ct).ConfigureAwait(false);
            return document.Root.Elements("Template").Select(template => Attribute(template, "Id")).ToList();
        }

        public async Task<IList<Topic>> GetEventDescriptionsAsync(VapixDevice device, CancellationToken ct)
        {
            var document = await GetDocumentAsync(device, "listevents", ct).ConfigureAwait(false);
            return document.Root.Elements("Topic").Select(topic => new Topic(Attribute(topic, "Expression"), (string)topic.Attribute("NiceName"))).ToList();
        }

        public async Task<IList<Schedule>> ListSchedulesAsync(VapixDevice device, CancellationToken ct)
        {
            var document = await GetDocumentAsync(device, "listschedules", ct).ConfigureAwait(false);
            return document.Root.Elements("Schedule")
                .Select(schedule => new Schedule(Attribute(schedule, "Id"), (string)schedule.Attribute("Name"), schedule.Value))
                .ToList();
        }

        public async Task<string> AddScheduleAsync(VapixDevice device, Schedule schedule, CancellationToken ct)
        {
            Parameter.RequiresNotNull(schedule, nameof(schedule));
            var element = new XElement("Schedule", new XAttribute("Name", schedule.Name ?? string.Empty), schedule.ScheduleDefinition ?? string.Empty);
            if (!string.IsNullOrEmpty(schedule.Id))
            {
                element.Add(new XAttribute("Id", schedule.Id));
            }

            return await PostAsync(device, "addschedule", element, ct).ConfigureAwait(false);
        }

        public Task RemoveScheduleAsync(VapixDevice device, string scheduleId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(scheduleId, nameof(scheduleId));
            return GetDocumentAsync(device, "removeschedule", ct, VapixHttp.Pair("id", scheduleId));
        }

        internal static XElement WriteRule(ActionRule rule)
        {
            var element = new XElement("ActionRule",
                new XAttribute("Name", rule.Name),
                new XAttribute("Enabled", rule.IsEnabled ? "true" : "false"));
            if (rule.ActivationTimeout.HasValue)
            {
                element.Add(new XAttribute("ActivationTimeout", ((int)rule.ActivationTimeout.Value.TotalSeconds).ToString(CultureInfo.InvariantCulture)));
            }

            if (rule.StartEventDescription != null)
            {
                element.Add(WriteEvent("StartEvent", rule.StartEventDescription));
            }

            element.Add(rule.ConditionDescriptions.Select(condition => WriteEvent("Condition", condition)));
            element.Add(rule.ScheduleIds.Select(id => new XElement("Schedule", new XAttribute("Id", id))));
            element.Add(WriteAction("Action", rule.Action));
            if (rule.FailoverAction != null)
            {
                element.Add(WriteAction("FailoverAction", rule.FailoverAction));
            }

            return element;
        }

        private static XElement WriteEvent(string name, EventDescription description)
        {
            return new XElement(name, new XAttribute("Topic", description.TopicExpression), new XAttribute("Content", description.MessageContent));
        }

        private static XElement WriteAction(string name, Actions.Action action)
        {
            return new XElement(name,
                new XAttribute("Name", action.Name),
                new XAttribute("Template", action.TemplateId),
                action.Parameters.Select(pair => new XElement("Parameter", new XAttribute("Name", pair.Key), new XAttribute("Value", pair.Value))));
        }

        private static ActionRule ReadRule(XElement element)
        {
            var timeout = (string)element.Attribute("ActivationTimeout");
            var start = element.Element("StartEvent");
            var failover = element.Element("FailoverAction");
            var action = element.Element("Action");
            if (action == null)
            {
                throw new VapixProtocolException("The rule " + (string)element.Attribute("Name") + " has no action.");
            }

            return new ActionRule(
                Attribute(element, "Id"),
                Attribute(element, "Name"),
                Attribute(element, "Enabled") == "true",
                ReadAction(action),
                failover != null ? ReadAction(failover) : null,
                timeout != null ? TimeSpan.FromSeconds(int.Parse(timeout, CultureInfo.InvariantCulture)) : null,
                start != null ? ReadEvent(start) : null,
                element.Elements("Condition").Select(ReadEvent).ToList(),
                element.Elements("Schedule").Select(schedule => Attribute(schedule, "Id")).ToList());
        }

        private static EventDescription ReadEvent(XElement element)
        {
            return new EventDescription(Attribute(element, "Topic"), (string)element.Attribute("Content"));
        }

        private static Actions.Action ReadAction(XElement element)
        {
            return Actions.Action.Create(
                Attribute(element, "Name"),
                Attribute(element, "Template"),
                element.Elements("Parameter").ToDictionary(parameter => Attribute(parameter, "Name"), parameter => (string)parameter.Attribute("Value")));
        }

        private static string Attribute(XElement element, string name)
        {
            var attribute = element.Attribute(name);
            if (attribute == null)
            {
                throw new VapixProtocolException("<" + element.Name + "> has no " + name + ".");
            }

            return attribute.Value;
        }

        private static async Task<XDocument> GetDocumentAsync(VapixDevice device, string action, CancellationToken ct, params KeyValuePair<string, string>[] more)
        {
            var query = new[] { VapixHttp.Pair("action", action) }.Concat(more);
            return Parse(device, await VapixHttp.GetTextAsync(device, Path, query, ct).ConfigureAwait(false));
        }

        private static async Task<string> PostAsync(VapixDevice device, string action, XElement content, CancellationToken ct)
        {
            var body = Encoding.UTF8.GetBytes(content.ToString(SaveOptions.DisableFormatting));
            var response = await VapixHttp.PostAsync(device, Path, new[] { VapixHttp.Pair("action", action) }, body, "text/xml", ct).ConfigureAwait(false);
            return Attribute(Parse(device, response.Text).Root, "Id");
        }

        private static XDocument Parse(VapixDevice device, string text)
        {
            try
            {
                return XDocument.Parse(text);
            }
            catch (XmlException e)
            {
                throw new VapixProtocolException(device + " sent an unreadable action rule answer: " + e.Message, e);
            }
        }
    }
}
