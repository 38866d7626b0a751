/*
 * Turns on AAC audio on a camera when the camera reports that it can encode it. One read fetches
 * the encoder list and the number of audio sources. If "aac" is in the list, a single write sets
 * the encoding of every source to "aac". A VapixException from either request is only logged, so a
 * failed audio step does not stop the install.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Parameters;
using Telvonex.Vapix.Parameters.Properties;
using Audio = Telvonex.Vapix.Parameters.Properties.Audio;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal class AudioInstallation : IAudioInstallation
    {
        private const string Aac = "aac";
        private const char EncoderSeparator = ',';
        private readonly IDeviceParamClient paramClient;
        
        public AudioInstallation(IDeviceParamClient paramClient)
        {          
            this.paramClient = paramClient;
        }

        /// <summary>
        /// The code reads first and writes only when needed. Both requests use
        /// CancellationToken.None, so this step cannot be cancelled once it has started.
        /// </summary>
        public async Task InstallAudioAsync(InstallCamera camera)
        {
           
            try
            {              
                var getParameters = BuildGetParameters();
                var device = camera.ToVapixDevice();
                var response = await paramClient.GetParametersAsync(device, getParameters, CancellationToken.None);
                    
                if (HasAacEncoder(response))
                {
                    var setParameters = BuildSetAacAudioParameters(response);
                    await paramClient.SetParametersAsync(device, setParameters, CancellationToken.None);
                }
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to enable AAC audio - continuing installation anyway, {0}", e);
            }
        }

        private static bool HasAacEncoder(NameValueCollection response)
        {
           var encoders = response[Audio.Format];
            if (!string.IsNullOrWhiteSpace(encoders))
            {
                // Each comma-separated entry must match exactly and case-sensitively: "g711,aac"
                // passes, but "g711, aac" or "AAC" do not.
                return encoders.Split(EncoderSeparator).Any(e => e.Equals(Aac));
            }

            // A missing or blank format value counts as no AAC, so nothing is written.
            Log.Info("Could not get encoders");
            return false;
        }
      
        private static NameValueCollection BuildSetAacAudioParameters(NameValueCollection response)
        {

            int nbrOfAudioSources;
            // A missing or non-numeric count fails the parse, and zero sources leaves nothing to
            // set; both cases stop the write with an exception.
            if (!int.TryParse(response[AudioSource.NbrOfSources], out nbrOfAudioSources))
            {
                throw new VapixProtocolException("Error when parsing number of audio sources.", null);
            }
          
            if (nbrOfAudioSources == 0)
            {
                throw new VapixProtocolException("No audio sources found!", null);
            }

            NameValueCollection setParameters = new NameValueCollection();

            // There is one entry per source index. For example, a count of 2 adds keys for A(0)
            // and A(1), both set to "aac".
            for (var i = 0; i < nbrOfAudioSources; i++)
            {
                setParameters.Add(AudioSource.A(i).AudioEncoding, Aac);
            }

            return setParameters;
        }

        /// <summary>
        /// Both keys are fetched in the single read request made by InstallAudioAsync.
        /// </summary>
        private static string[] BuildGetParameters()
        {         
            return new[]
            {
                Audio.Format,
                AudioSource.NbrOfSources
            };
        }
    }
}
