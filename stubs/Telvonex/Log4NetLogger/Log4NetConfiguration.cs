// Stand-in for the maker's library Telvonex.Log4NetLogger: a resolved log4net configuration that configures log4net when activated.
using System.Xml;
using log4net;
using log4net.Config;
using Telvonex.Core.Logging;

namespace Telvonex.Log4NetLogger
{
    public class Log4NetConfiguration
    {
        private readonly string path;
        private readonly XmlElement element;

        internal Log4NetConfiguration(string path, XmlElement element)
        {
            this.path = path;
            this.element = element;
        }

        public void Activate()
        {
            XmlConfigurator.Configure(LogManager.GetRepository(typeof(Log4NetConfiguration).Assembly), element);
            Log.Info("log4net configured from {0}", path);
        }
    }
}
