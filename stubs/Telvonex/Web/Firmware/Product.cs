// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Firmware): a camera model and the firmware offered for it.
using System.Collections.Generic;

namespace Telvonex.Web.Firmware
{
    public class Product
    {
        public Product(string name, IList<FirmwareInfo> firmwareList)
        {
            Name = name;
            FirmwareList = firmwareList;
        }

        /// <summary>The model name (as a camera reports it, P5655-E).</summary>
        public string Name { get; private set; }

        public IList<FirmwareInfo> FirmwareList { get; private set; }
    }
}
