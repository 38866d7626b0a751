// Stand-in for the native DirectShow renderer half of DirectShowThread: opens no graph and renders nothing.
namespace LantaRia
{
  using System;

  internal partial class DirectShowThread
  {
    private unsafe void DirectShowOpen(
      Int32 x,
      Int32 y,
      string source,
      AsyncDispatcher dispatcher,
      bool mpeg4Deblocking,
      H264QualityMode h264QualityMode,
      bool forceSoftwareRendering,
      bool renderAudio,
      bool useHardwareDecoding,
      UInt32 adapterId,
      bool useDewarpingTransform,
      int dewarpOutputHeight)
    {
      DShowConnector* p;
      Exception error;

      log.InfoFormat("DirectShowOpen - source={0}", source);

      // A graph that is still open is closed first.
      this.Cleanup(dispatcher);

      lock (this.syncConnector)
      {
        p = NativeBinary.DShowConnector.Create();

        this.pConnector = p;
        this.currentSource = source;
        this.isUsingSoftwareRendering = true;
        this.hasAudio = false;
        this.videoDuration = TimeSpan.Zero;
        this.videoPosition = TimeSpan.Zero;
        this.videoState = (VideoPlayerState)NativeBinary.DShowConnector.State(p);

        dispatcher.SetDShowConnector((IntPtr)p);
      }

      // The stand-in decodes no stream, so it knows no frame size.
      error = this.openSucceededCallback(0, 0, this.isUsingSoftwareRendering);
      if (error != null)
      {
        this.Cleanup(dispatcher);
        throw error;
      }
    }
  }
}
