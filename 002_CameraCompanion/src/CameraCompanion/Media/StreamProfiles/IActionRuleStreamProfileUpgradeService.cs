using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Vapix;
using Telvonex.Vapix.ActionRules;

namespace CameraCompanion.Media.StreamProfiles
{
    /// <summary>
    /// Moves a camera's recording rules from the older motion and continuous stream profiles to the program's high and low
    /// ones.
    /// </summary>
    public interface IActionRuleStreamProfileUpgradeService
    {
        /// <summary>Upgrades the rules when the camera still has the older profiles; whether it did.</summary>
        Task<bool> UpgradeAsync(VapixCamera camera, IEnumerable<ActionRule> actionRules, IEnumerable<StreamProfile> streamProfiles, CancellationToken ct);

        bool IsUpgradeNeeded(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles);
    }
}
