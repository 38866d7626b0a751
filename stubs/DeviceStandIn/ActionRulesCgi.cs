// Stand-in for an IP camera's action rule engine (the rules, action templates, events and schedules it keeps) as its actionrules.cgi answers the Telvonex.Vapix action rule client.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace DeviceStandIn
{
    /// <summary>
    /// actionrules.cgi?action=listrules | listtemplates | listevents | listschedules (viewers and up); addrule and
    /// addschedule (administrators: a posted &lt;ActionRule&gt; or &lt;Schedule&gt; document, answered &lt;Added Id="N"/&gt;);
    /// removerule&amp;id=N and removeschedule&amp;id=N (administrators, answered &lt;Removed Id="N"/&gt;). A rule whose action
    /// template the camera lacks, whose events it does not offer or that names a schedule it does not have is refused
    /// (400), as is removing what is not there. The camera offers every action template (recording to a disk, first and
    /// second generation, and status LED control) and the events of its disks, video motion, motion detection 3 per
    /// video source and, with a PIR sensor (Properties.PIRSensor.PIRSensor=yes), the PIR sensor. Rules and schedules are
    /// kept in memory per camera.
    /// </summary>
    internal static class ActionRulesCgi
    {
        public const string Path = "actionrules.cgi";

        public static readonly IReadOnlyList<string> Templates = new[]
        {
            "com.telvonex.action.recording.storage",
            "com.telvonex.action.unlimited.recording.storage",
            "com.telvonex.action.fixed.recording.storage",
            "com.telvonex.action.ledcontrol",
            "com.telvonex.action.unlimited.ledcontrol"
        };

        private static readonly ConditionalWeakTable<StandInDevice, RuleEngine> Engines = new ConditionalWeakTable<StandInDevice, RuleEngine>();

        /// <summary>The group a request needs.</summary>
        public static string RightsFor(string action)
        {
            return action != null && action.StartsWith("list", StringComparison.Ordinal) ? "viewer" : "admin";
        }

        /// <summary>The camera's rules now (a copy), as the documents it lists.</summary>
        public static IList<XElement> Rules(StandInDevice device)
        {
            var engine = Engines.GetOrCreateValue(device);
            lock (engine)
            {
                return engine.Rules.Select(rule => new XElement(rule)).ToList();
            }
        }

        public static HttpResponse Handle(StandInDevice device, HttpRequest request, string action)
        {
            var engine = Engines.GetOrCreateValue(device);
            lock (engine)
            {
                switch (action)
                {
                    case "listrules":
                        return Xml(new XElement("ActionRules", engine.Rules));
                    case "listtemplates":
                        return Xml(new XElement("ActionTemplates", Templates.Select(id => new XElement("Template", new XAttribute("Id", id)))));
                    case "listevents":
                        return Xml(new XElement("Topics", Topics(device).Select(topic => new XElement("Topic", new XAttribute("Expression", topic)))));
                    case "listschedules":
                        return Xml(new XElement("Schedules", engine.Schedules));
                    case "addrule":
                        return device.AfterRulesChanged(Add(request, engine, engine.Rules, rule => CheckRule(device, engine, rule)));
                    case "addschedule":
                        return Add(request, engine, engine.Schedules, schedule => schedule.Name == "Schedule" ? null : "not a <Schedule>");
                    case "removerule":
                        return device.AfterRulesChanged(Remove(request, engine.Rules, "rule"));
                    case "removeschedule":
                        return Remove(request, engine.Schedules, "schedule");
                    default:
                        return HttpResponse.BadRequest("# Error: unknown action '" + action + "'");
                }
            }
        }

        private static IEnumerable<string> Topics(StandInDevice device)
        {
            var topics = new List<string>
            {
                "tns1:Device/tnstelvonex:Storage/Disruption",
                "tns1:Device/tnstelvonex:Storage/Available",
                "tns1:Device/tnstelvonex:Storage/Locked",
                "tns1:Device/tnstelvonex:Storage/Full",
                "tns1:VideoAnalytics/tnstelvonex:MotionDetection",
                "tns1:RuleEngine/tnstelvonex:VMD2/xinternal_data"
            };
            int sources;
            int.TryParse(device.GetParameter("ImageSource.NbrOfSources"), out sources);
            for (var source = 1; source <= Math.Max(1, sources); source++)
            {
                topics.Add("tns1:RuleEngine/tnstelvonex:VMD3/vmd3_video_" + source.ToString(CultureInfo.InvariantCulture));
            }

            if (device.GetParameter("Properties.PIRSensor.PIRSensor") == "yes")
            {
                topics.Add("tns1:Device/tnstelvonex:Sensor/PIR");
            }

            return topics;
        }

        private static string CheckRule(StandInDevice device, RuleEngine engine, XElement rule)
        {
            if (rule.Name != "ActionRule" || string.IsNullOrWhiteSpace((string)rule.Attribute("Name")))
            {
                return "not an <ActionRule> with a Name";
            }

            var actions = rule.Elements("Action").Concat(rule.Elements("FailoverAction")).ToList();
            if (rule.Element("Action") == null || actions.Any(action => !Templates.Contains((string)action.Attribute("Template"))))
            {
                return "the rule's action has no template of the camera";
            }

            var topics = Topics(device).ToList();
            var unknown = rule.Elements("StartEvent").Concat(rule.Elements("Condition"))
                .Select(e => (string)e.Attribute("Topic")).FirstOrDefault(topic => !topics.Contains(topic));
            if (unknown != null)
            {
                return "the camera has no event " + unknown;
            }

            var schedules = engine.Schedules.Select(schedule => (string)schedule.Attribute("Id")).ToList();
            var missing = rule.Elements("Schedule").Select(s => (string)s.Attribute("Id")).FirstOrDefault(id => !schedules.Contains(id));
            return missing != null ? "the camera has no schedule " + missing : null;
        }

        private static HttpResponse Add(HttpRequest request, RuleEngine engine, IList<XElement> list, Func<XElement, string> check)
        {
            XElement element;
            try
            {
                element = XElement.Parse(Encoding.UTF8.GetString(request.Body ?? new byte[0]));
            }
            catch (XmlException e)
            {
                return HttpResponse.BadRequest("# Error: " + e.Message);
            }

            var error = check(element);
            if (error != null)
            {
                return HttpResponse.BadRequest("# Error: " + error);
            }

            var id = (engine.NextId++).ToString(CultureInfo.InvariantCulture);
            element.SetAttributeValue("Id", id);
            list.Add(element);
            return Xml(new XElement("Added", new XAttribute("Id", id)));
        }

        private static HttpResponse Remove(HttpRequest request, IList<XElement> list, string what)
        {
            var id = request.QueryValue("id");
            var element = list.FirstOrDefault(e => (string)e.Attribute("Id") == id);
            if (element == null)
            {
                return HttpResponse.BadRequest("# Error: no " + what + " " + id);
            }

            list.Remove(element);
            return Xml(new XElement("Removed", new XAttribute("Id", id)));
        }

        private static HttpResponse Xml(XElement element)
        {
            return HttpResponse.Text(element.ToString(), contentType: "text/xml; charset=utf-8");
        }

        private sealed class RuleEngine
        {
            public List<XElement> Rules { get; } = new List<XElement>();

            public List<XElement> Schedules { get; } = new List<XElement>();

            public int NextId { get; set; } = 1;
        }
    }
}
