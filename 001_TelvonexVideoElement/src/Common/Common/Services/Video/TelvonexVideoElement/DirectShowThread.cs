/*
 * Drives a native DShowConnector through an AsyncDispatcher. Each public member packs its
 * arguments into an object array and queues one of the private DirectShow* methods as a work item,
 * and those methods call NativeBinary only after checking that pConnector is not null. Most
 * members queue their work and return at once; the SpeedRatio getter instead returns the value it
 * gets back from DoWorkItem. Cached fields (state, source, duration, position, volume, mute,
 * audio) let callers read values without touching the connector, and pendingPosition covers a seek
 * that is still queued. Closing runs Cleanup inside syncConnector, which frees the connector and
 * resets the cache before onClosedCallback fires.
 */
namespace LantaRia
{
  using System;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  using System.Threading;
  using System.Windows;

  using log4net;

  internal partial class DirectShowThread
  {
    private static ILog log = LogManager.GetLogger("LantaRia.DirectShowThread");

    private static object syncManager = new object();

    private delegate void DirectShowCloseDelegate(AsyncDispatcher dispatcher);
    private delegate TimeSpan DirectShowGetPositionDelegate();
    private delegate double DirectShowGetRateDelegate();
    private delegate void DirectShowOpenDelegate(
      Int32 x,
      Int32 y,
      string source,
      AsyncDispatcher dispatcher,
      [MarshalAs(UnmanagedType.U1)] bool mpeg4Deblocking,
      H264QualityMode h264QualityMode,
      [MarshalAs(UnmanagedType.U1)] bool forceSoftwareRendering,
      [MarshalAs(UnmanagedType.U1)] bool renderAudio,
      [MarshalAs(UnmanagedType.U1)] bool useHardwareDecoding,
      UInt32 adapterId,
      [MarshalAs(UnmanagedType.U1)] bool useDewarpingTransform,
      int dewarpOutputHeight);
    private delegate void DirectShowSetMonitorFromPointDelegate(Int32 x, Int32 y);
    private delegate void DirectShowSetPositionDelegate(TimeSpan position);
    private delegate void DirectShowSetRateDelegate(double rate);
    private delegate void DirectShowSetVolumeDelegate(Int32 volume);
    private delegate void DirectShowStepDelegate(UInt32 frames);
    public delegate void GraphEventDelegate(Int32 evCode, Int32 param1, Int32 param2);
    public delegate void OnClosedDelegate();
    public delegate Exception OpenSucceededDelegate(
      Int32 width,
      Int32 height,
      [MarshalAs(UnmanagedType.U1)] bool isUsingSoftware);
    public delegate void PresentImageDelegate(IntPtr frame);
    public delegate void SetAdapterTimerStateDelegate([MarshalAs(UnmanagedType.U1)] bool isEnabled);

    /// <summary>
    /// Receives every graph event after GraphEvent has logged it and, for code 50, replaced param1
    /// with the connector state.
    /// </summary>
    private GraphEventDelegate graphEventCallback;
    /// <summary>
    /// Points at GraphEvent and is set in the constructor; as a field it keeps that delegate
    /// reachable for as long as this instance is.
    /// </summary>
    private GraphEventDelegate internalGraphEventCallback;
    private PresentImageDelegate presentCallback;
    private SetAdapterTimerStateDelegate setAdapterTimerCallback;
    private OpenSucceededDelegate openSucceededCallback;
    private OnClosedDelegate onClosedCallback;

    /// <summary>
    /// Source of the open graph, exposed as ConnectedSource; Cleanup sets it back to null.
    /// </summary>
    private string currentSource;

    /// <summary>
    /// Last requested volume on the 0-100 scale, starting at 50; it is kept while muted so that
    /// unmuting can reapply it.
    /// </summary>
    private Int32 currentVolume;

    private bool isMuted;
    private bool hasAudio;

    private bool useTelvonexDecoders;

    /// <summary>
    /// Written by GraphEvent and Cleanup and read by State; volatile so that a read from another
    /// thread sees the latest write.
    /// </summary>
    private volatile VideoPlayerState videoState;

    /// <summary>
    /// Duration of the current video.
    /// </summary>
    private TimeSpan videoDuration;

    /// <summary>
    /// Used to cache the position of the video without accessing it from a different thread than the
    /// one it was created on.
    /// </summary>
    private TimeSpan videoPosition;

    /// <summary>
    /// Pending position that is not yet set. During the DirectShow operation this is the new position.
    /// </summary>
    private TimeSpan? pendingPosition;

    /// <summary>
    /// Queue through which every connector operation runs; created in the constructor with
    /// DirectShowUpdateShadowPosition.
    /// </summary>
    private AsyncDispatcher dshowDispatcher;

    /// <summary>
    /// True if the current mode is software rendering, if it is false
    /// it is Direct3D mode.
    /// </summary>
    private bool isUsingSoftwareRendering;

    /// <summary>
    /// Direct3D9 device adapter manager.
    /// </summary>
    private static ManagedD3DManager d3dManager;

    /// <summary>
    /// Handle to synchronize access to the connector object.
    /// </summary>
    private object syncConnector;

    /// <summary>
    /// Native connector, null when nothing is open. Each DirectShow* method reads it and returns
    /// early on null, and Cleanup frees it and sets it back to null.
    /// </summary>
    private unsafe DShowConnector* pConnector;

    /// <summary>
    /// Logs the event. For evCode 50 it asks the connector for its state, caches that in videoState
    /// and forwards the state as param1 in place of the value the event carried. Every other event
    /// passes through unchanged to graphEventCallback.
    /// </summary>
    private unsafe void GraphEvent(Int32 evCode, Int32 param1, Int32 param2)
    {
      log.InfoFormat(
        "GraphEvent - evCode={0}, param1=0x{1}",
        ((GraphEventCode)evCode),
        param1.ToString("X"));

      // cache the status that will be translated when this call hits the main thread
      if (evCode == 50)
      {
        param1 = (int)NativeBinary.DShowConnector.State(this.pConnector);
        this.videoState = (VideoPlayerState)param1;
      }

      // propagate the event
      this.graphEventCallback(evCode, param1, param2);
    }

    private unsafe void DirectShowSetMonitorFromPoint(Int32 x, Int32 y)
    {
      DShowConnector* p;

      p = this.pConnector;
      if (p != null)
      {
        NativeBinary.DShowConnector.SetMonitorFromPoint(p, x, y);
      }
    }

    /// <summary>
    /// Unlike the other DirectShow* methods, Play and Stop take syncConnector, so they cannot run
    /// while Cleanup is inside the same lock.
    /// </summary>
    private unsafe void DirectShowPlay()
    {
      lock (this.syncConnector)
      {
        DShowConnector* p;

        p = this.pConnector;
        if (p != null)
        {
          NativeBinary.DShowConnector.Play(p);
        }
      }
    }

    /// <summary>
    /// Does nothing when no connector is open. Inside syncConnector it first marks the state
    /// Closed, passes 0 to the dispatcher's SetDShowConnector and stops the adapter timer. It then
    /// runs the MPEG-4 cleanup call and clears the presented frame while the connector is still
    /// alive. Finally it frees the connector and resets source, duration, position and audio, so
    /// the cached properties read as empty.
    /// </summary>
    private unsafe void Cleanup(AsyncDispatcher dispatcher)
    {
      DShowConnector* p;
      void* result;
      
      log.DebugFormat("DirectShowClose");

      if (this.pConnector != null)
      {
        lock (this.syncConnector)
        {
          this.videoState = VideoPlayerState.Closed;

          // Cleanup the DShow graph.
          dispatcher.SetDShowConnector(0);
          this.setAdapterTimerCallback(false);

          NativeBinary.MiscellaneousCodes.ApplyWorkaroundForMpeg4GraphCleanup(this.pConnector);

          // Reset the frame buffer.
          this.presentCallback(IntPtr.Zero);

          p = this.pConnector;
          if (p != null)
          {
            result = NativeBinary.DShowConnector.Free(p, 1);
          }

          // Cleared only after Free, so the earlier calls in this block still get a live pointer.
          this.pConnector = null;
          this.currentSource = null;
          this.videoDuration = TimeSpan.Zero;
          this.videoPosition = TimeSpan.Zero;
          this.hasAudio = false;

          log.Info("DirectShowClose() - Done");
        }
      }
    }

    /// <summary>
    /// Runs as the close work item; onClosedCallback fires even when Cleanup found nothing open.
    /// </summary>
    private void DirectShowClose(AsyncDispatcher dispatcher)
    {
      /*
       * The closed callback is invoked after everything is closed and shut down.
       */
      Cleanup(dispatcher);

      this.onClosedCallback();
    }

    private unsafe void DirectShowPause()
    {
      DShowConnector* p;

      p = this.pConnector;
      if (p != null)
      {
        NativeBinary.DShowConnector.Pause(p);
      }
    }

    private unsafe void DirectShowPosterFramePause()
    {
      DShowConnector* p;

      p = this.pConnector;
      if (p != null)
      {
        NativeBinary.DShowConnector.PosterFramePause(p);
      }
    }

    private unsafe void DirectShowStop()
    {
      lock (this.syncConnector)
      {
        DShowConnector* p;

        p = this.pConnector;
        if (p != null)
        {
          NativeBinary.DShowConnector.Stop(p);
        }
      }
    }

    /// <summary>
    /// frames is passed unchanged to whichever native step call matches the rendering mode.
    /// </summary>
    private unsafe void DirectShowStep(UInt32 frames)
    {
      DShowConnector* p;

      p = this.pConnector;
      if (p != null)
      {
        // The built-in frame step is only used in software rendering mode.
        if (this.isUsingSoftwareRendering)
        {
          NativeBinary.DShowConnector.BuildInFrameStep(p, frames);
        }
        else
        {
          NativeBinary.DShowConnector.Step(p, frames);
        }
      }
    }

    /// <summary>
    /// The native position is read as TimeSpan ticks of 100 ns; the result is Zero when nothing is
    /// open.
    /// </summary>
    private unsafe TimeSpan DirectShowGetPosition()
    {
      DShowConnector* p;

      p = this.pConnector;
      if (p != null)
      {
        return new TimeSpan(NativeBinary.DShowConnector.Position(p));
      }

      return TimeSpan.Zero;
    }

    /// <summary>
    /// position.Ticks is in the same 100 ns unit that DirectShowGetPosition reads back.
    /// </summary>
    private unsafe void DirectShowSetPosition(TimeSpan position)
    {
      if (this.pConnector != null)
      {
        NativeBinary.DShowConnector.SetPosition(this.pConnector, position.Ticks);
      }
    }

    /// <summary>
    /// Returns 0.0, not 1.0, when no connector is open; SpeedRatio passes that value through.
    /// </summary>
    private unsafe double DirectShowGetRate()
    {
      DShowConnector* p;
      
      p = this.pConnector;
      if (p != null)
      {
        return NativeBinary.DShowConnector.Rate(p);
      }

      return 0.0;
    }

    private unsafe void DirectShowSetRate(double rate)
    {
      DShowConnector* p;
      
      p = this.pConnector;
      if (p != null)
      {
        NativeBinary.DShowConnector.SetRate(p, rate);
      }
    }

    private unsafe void DirectShowSetVolume(Int32 volume)
    {
      DShowConnector* p;
      
      p = this.pConnector;
      if (p != null)
      {
        NativeBinary.DShowConnector.SetVolume(p, volume);
      }
    }

    /// <summary>
    /// Passed to the AsyncDispatcher constructor. It copies the native position into videoPosition
    /// and leaves the cached value as it was when nothing is open.
    /// </summary>
    private unsafe void DirectShowUpdateShadowPosition()
    {
      TimeSpan cachedProperty;

      DShowConnector* p;
      p = this.pConnector;
      
      if (p != null)
      {
        // the VideoPosition property is bound to the UI thread so that it can be used in binding scenarios.
        cachedProperty = new TimeSpan(NativeBinary.DShowConnector.Position(p));
        this.videoPosition = cachedProperty;
      }
    }

    /// <summary>
    /// Completion callback of the Position setter: it commits the requested value into
    /// videoPosition and clears pendingPosition, after which the getter falls back to
    /// videoPosition. Example: setting Position to 00:01:00 while videoPosition is 00:00:10 makes
    /// the getter return 00:01:00 at once, and it still does after this callback runs, now read
    /// from videoPosition.
    /// </summary>
    private void PositionChangedCallback(IAsyncResult ar)
    {
      if (this.pendingPosition.HasValue)
      {
        this.videoPosition = this.pendingPosition.Value;
      }

      this.pendingPosition = null;
    }

    /// <summary>
    /// Stores the five callbacks and starts in the Closed state, at volume 50, unmuted and with
    /// UseTelvonexDecoders false. The dispatcher is created last, and most public members do
    /// nothing or throw without it.
    /// </summary>
    public DirectShowThread(
      PresentImageDelegate presentImageCallback,
      GraphEventDelegate graphEventCallback,
      SetAdapterTimerStateDelegate setAdapterTimerCallback,
      OpenSucceededDelegate openSucceededCallback,
      OnClosedDelegate onClosedCallback)
    {
      this.internalGraphEventCallback = this.GraphEvent;

      
      this.presentCallback = presentImageCallback;
      this.graphEventCallback = graphEventCallback;
      this.setAdapterTimerCallback = setAdapterTimerCallback;
      this.openSucceededCallback = openSucceededCallback;
      this.onClosedCallback = onClosedCallback;
      this.currentVolume = 50;
      this.useTelvonexDecoders = false;

      this.videoState = VideoPlayerState.Closed;
      this.videoDuration = TimeSpan.Zero;

      this.syncConnector = new object();

      this.dshowDispatcher = new AsyncDispatcher(this.DirectShowUpdateShadowPosition);
    }

    /// <summary>
    /// Queues a work item built beforehand by CreateWorkItem; throws InvalidOperationException when
    /// there is no dispatcher.
    /// </summary>
    public IAsyncResult BeginOpen(WorkItem workItem)
    {
      var dispatcher = this.dshowDispatcher;
      if (dispatcher != null)
      {
        return dispatcher.BeginWorkItem(workItem);
      }
      else
      {
        throw new InvalidOperationException("AsyncDispatcher not instantiated, make sure control is loaded.");
      }
    }

    /// <summary>
    /// Packs the open parameters into twelve arguments, in the order of DirectShowOpenDelegate's
    /// parameters, and queues DirectShowOpen. The dispatcher itself goes in as the fourth argument.
    /// Throws when there is no dispatcher.
    /// </summary>
    public IAsyncResult BeginOpen(
      string source,
      AsyncCallback callback,
      object userState,
      Point p,
      [MarshalAs(UnmanagedType.U1)] bool mpeg4Deblocking,
      H264QualityMode h264QualityMode,
      [MarshalAs(UnmanagedType.U1)] bool forceSoftwareRendering,
      [MarshalAs(UnmanagedType.U1)] bool renderAudio,
      [MarshalAs(UnmanagedType.U1)] bool useHardwareDecoding,
      UInt32 adapterId,
      [MarshalAs(UnmanagedType.U1)] bool useDewarpingTransform,
      int dewarpOutputHeight)
    {
      if (this.dshowDispatcher != null)
      {
        object[] arguments;
        // call 'DirectShowOpen' asynchronously to take advantage of
        // the main thread when going from invisible to visible
        DirectShowOpenDelegate delegateInstance =
          new DirectShowOpenDelegate(this.DirectShowOpen);
        arguments = new object[12];
        // The casts truncate toward zero, so a point at (10.7, -3.9) becomes (10, -3).
        arguments[0] = (int)p.X;
        arguments[1] = (int)p.Y;
        arguments[2] = source;
        arguments[3] = this.dshowDispatcher;
        arguments[4] = mpeg4Deblocking;
        arguments[5] = h264QualityMode;
        arguments[6] = forceSoftwareRendering;
        arguments[7] = renderAudio;
        arguments[8] = useHardwareDecoding;
        arguments[9] = adapterId;
        arguments[10] = useDewarpingTransform;
        arguments[11] = dewarpOutputHeight;
      
        return dshowDispatcher.BeginWorkItem(
          delegateInstance, callback, WorkItemGroup.Undefined, userState, arguments);
      }
      else
      {
        throw new InvalidOperationException("AsyncDispatcher not instantiated, make sure control is loaded.");
      }
    }

    /// <summary>
    /// Hands the result returned by BeginOpen to EndWorkItem; throws when there is no dispatcher.
    /// </summary>
    public void EndOpen(IAsyncResult ar)
    {
      var dispatcher = this.dshowDispatcher;
      if (dispatcher != null)
      {
        dispatcher.EndWorkItem(ar);
      }
      else
      {
        throw new InvalidOperationException("AsyncDispatcher not instantiated, make sure control is loaded.");
      }
    }

    /// <summary>
    /// Queues DirectShowClose with BeginWorkItemWithClear and returns without waiting; completion
    /// is signalled through onClosedCallback. Does nothing when there is no dispatcher.
    /// </summary>
    public void Close()
    {
      object[] arguments;
      AsyncDispatcher thread;

      thread = this.dshowDispatcher;
      if (thread != null)
      {
        arguments = new object[1];
        arguments[0] = thread;

        dshowDispatcher.BeginWorkItemWithClear(
          new DirectShowCloseDelegate(this.DirectShowClose),
          null,
          null,
          arguments);
      }
    }

    public string ConnectedSource
    {
      get
      {
        return this.currentSource;
      }
    }

    // True if the vendor decoders are selected in the video element properties.
    public bool UseTelvonexDecoders
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        return this.useTelvonexDecoders;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        this.useTelvonexDecoders = value;
      }
    }

    public bool IsUsingSoftwareRendering
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        return this.isUsingSoftwareRendering;
      }
    }

    /// <summary>
    /// True only when a connector and its back buffer both exist and the native check returns
    /// nonzero.
    /// </summary>
    public unsafe bool HasNewSoftwareFrame
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        DShowConnector* p;
        BackBuffer* connectorBackBuffer;

        p = this.pConnector;
        if (p != null)
        {
          connectorBackBuffer = p->pBackBuffer;
          if (connectorBackBuffer != null &&
              0 != NativeBinary.BackBuffer.HasNewSoftwareFrame(connectorBackBuffer))
          {
            return true;
          }
        }

        return false;
      }
    }

    /// <summary>
    /// Copies the connector's back buffer into destination through the native call; does nothing
    /// when there is no connector or no back buffer.
    /// </summary>
    public unsafe void RetreiveBackBuffer(IntPtr destination)
    {
      DShowConnector* p;
      BackBuffer* pBuffs;
      
      p  = this.pConnector;
      if (p != null)
      {
        pBuffs = p->pBackBuffer;
        if (pBuffs != null)
        {
          NativeBinary.BackBuffer.RetreiveBackBuffer(
            pBuffs,
            destination.ToPointer());
        }
      }
    }

    public VideoPlayerState State
    {
      get
      {
        return this.videoState;
      }
    }

    public TimeSpan Duration
    {
      get
      {
        return this.videoDuration;
      }
    }

    /// <summary>
    /// The getter prefers a seek that is still queued over the cached position.
    /// </summary>
    public TimeSpan Position
    {
      get
      {
        return (this.pendingPosition.HasValue) ? this.pendingPosition.Value : this.videoPosition;
      }
      set
      {
        var dispatcher = this.dshowDispatcher;
        if (dispatcher != null)
        {
          // Set before queuing so the getter reports the new value at once;
          // PositionChangedCallback commits it when the work item completes. Without a dispatcher
          // the value is dropped.
          this.pendingPosition = value;

          object[] arguments;
          arguments = new object[1];
          arguments[0] = value;

          dispatcher.BeginWorkItem(
            new DirectShowSetPositionDelegate(this.DirectShowSetPosition),
            this.PositionChangedCallback,
            WorkItemGroup.Exclusive | WorkItemGroup.Position,
            null,
            arguments);
        }
      }
    }

    /// <summary>
    /// The getter returns what DoWorkItem gives back from DirectShowGetRate: 1.0 with no
    /// dispatcher, and 0.0 with a dispatcher but no connector. The setter queues the rate and
    /// returns.
    /// </summary>
    public double SpeedRatio
    {
      get
      {
        var dispatcher = this.dshowDispatcher;
        if (dispatcher != null)
        {
          object[] arguments;
          Delegate del;

          arguments = new object[0];
          del = new DirectShowGetRateDelegate(this.DirectShowGetRate);
          return (double)dispatcher.DoWorkItem(del, WorkItemGroup.Undefined, arguments);
        }

        return 1.0;
      }
      set
      {
        var dispatcher = this.dshowDispatcher;
        if (dispatcher != null)
        {
          object[] arguments;
          Delegate del;

          arguments = new object[1];
          arguments[0] = value;

          del = new DirectShowSetRateDelegate(this.DirectShowSetRate);

          dispatcher.BeginWorkItem(del, null, WorkItemGroup.Undefined, null, arguments);
        }
      }
    }

    /// <summary>
    /// The flag is stored before anything else so that the Volume setter, called on unmute, sees it
    /// cleared.
    /// </summary>
    public unsafe bool IsMuted
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        return this.isMuted;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        AsyncDispatcher dispatcher;

        this.isMuted = value;

        // With no connector open only the flag changes and nothing is queued.
        if (this.pConnector != null)
        {
          if (value)
          {
            dispatcher = this.dshowDispatcher;
            if (dispatcher != null)
            {
              object[] arguments;
              Delegate del;

              arguments = new object[1];
              // -10000 is the bottom of the [-10000, 0] range noted in the Volume setter, below
              // the -5000 that Volume 0 maps to.
              arguments[0] = (Int32)(-10000);

              del = new DirectShowSetVolumeDelegate(this.DirectShowSetVolume);

              dispatcher.BeginWorkItem(del, null, WorkItemGroup.Undefined, null, arguments);
            }
          }
          else
          {
            // Unmuting replays the stored volume through the Volume setter, which queues it now
            // that isMuted is false.
            this.Volume = this.currentVolume;
          }
        }
      }
    }

    // 'Volume' ranges [0-100].
    public Int32 Volume
    {
      get
      {
        return this.currentVolume;
      }
      // While muted the value is only stored, and it is applied on unmute.
      set
      {
        AsyncDispatcher dispatcher;

        this.currentVolume = value;

        if (!this.isMuted)
        {
          dispatcher = this.dshowDispatcher;
          if (dispatcher != null)
          {
            object[] arguments;
            Delegate del;

            // IBasicAudio::put_Volume expects volume in [-10000, 0]
            arguments = new object[1];
            // Maps 0-100 onto -5000..0 with integer division: 100 gives 0, 50 gives -2500, 33
            // gives (-67 * 5000) / 100 = -3350, and 0 gives -5000.
            arguments[0] = (value - 100) * 5000 / 100;

            del = new DirectShowSetVolumeDelegate(this.DirectShowSetVolume);

            dispatcher.BeginWorkItem(
              del,
              null,
              WorkItemGroup.Undefined,
              null,
              arguments);
          }
        }
      }
    }

    public bool HasAudio
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        return this.hasAudio;
      }
    }

    /// <summary>
    /// Play, Pause, PosterFramePause, Stop and Step each queue their DirectShow* method and return
    /// at once; each does nothing without a dispatcher.
    /// </summary>
    public void Play()
    {
      var dispatcher = this.dshowDispatcher;
      if (dispatcher != null)
      {
        object[] arguments;
        object[] userState;
        Delegate workItem;

        arguments = new object[0];
        userState = null;
        workItem = new ThreadStart(this.DirectShowPlay);

        // Note: Play is fire-and-forget
        dispatcher.BeginWorkItem(
          workItem, null, WorkItemGroup.Undefined, userState, arguments);
      }
    }

    public void Pause()
    {
      var dispatcher = this.dshowDispatcher;
      if (dispatcher != null)
      {
        object[] arguments;
        Delegate del;

        arguments = new object[0];
        del = new ThreadStart(this.DirectShowPause);

        dispatcher.BeginWorkItem(del, null, WorkItemGroup.Undefined, null, arguments);
      }
    }

    public void PosterFramePause()
    {
      var dispatcher = this.dshowDispatcher;
      if (dispatcher != null)
      {
        object[] arguments;
        Delegate del;

        arguments = new object[0];
        del = new ThreadStart(this.DirectShowPosterFramePause);

        dispatcher.BeginWorkItem(del, null, WorkItemGroup.Undefined, null, arguments);
      }
    }

    public void Stop()
    {
      var dispatcher = this.dshowDispatcher;
      if (dispatcher != null)
      {
        object[] arguments;
        Delegate del;

        arguments = new object[0];
        del = new ThreadStart(this.DirectShowStop);

        dispatcher.BeginWorkItem(del, null, WorkItemGroup.Undefined, null, arguments);
      }
    }

    public void Step(UInt32 frames)
    {
      var dispatcher = this.dshowDispatcher;
      if (dispatcher != null)
      {
        object[] arguments;
        Delegate del;

        arguments = new object[1];
        arguments[0] = frames;
        del = new DirectShowStepDelegate(this.DirectShowStep);

        dispatcher.BeginWorkItem(del, null, WorkItemGroup.Undefined, null, arguments);
      }
    }

    /// <summary>
    /// Queued in the Ignorable group, unlike the other commands; the coordinates truncate toward
    /// zero as in BeginOpen.
    /// </summary>
    public void SetMonitorFromPoint(Point p)
    {
      var dispatcher = this.dshowDispatcher;
      if (dispatcher != null)
      {
        object[] arguments;
        Delegate del;

        arguments = new object[2];
        arguments[0] = (Int32)p.X;
        arguments[1] = (Int32)p.Y;

        del = new DirectShowSetMonitorFromPointDelegate(this.DirectShowSetMonitorFromPoint);

        dispatcher.BeginWorkItem(del, null, WorkItemGroup.Ignorable, null, arguments);
      }
    }

    /// <summary>
    /// Forwards to the dispatcher's Shutdown; nothing happens without a dispatcher.
    /// </summary>
    public void Shutdown()
    {
      AsyncDispatcher dispatcher;

      dispatcher = this.dshowDispatcher;
      if (dispatcher != null)
      {
        dispatcher.Shutdown();
      }
    }

    /// <summary>
    /// Builds the same DirectShowOpen work item as BeginOpen without queuing it, for later use with
    /// BeginOpen(WorkItem). Returns null, rather than throwing, when there is no dispatcher.
    /// </summary>
    public WorkItem CreateWorkItem(
      string source,
      AsyncCallback callback,
      object userState,
      Point p,
      [MarshalAs(UnmanagedType.U1)] bool mpeg4Deblocking,
      H264QualityMode h264QualityMode,
      [MarshalAs(UnmanagedType.U1)] bool forceSoftwareRendering,
      [MarshalAs(UnmanagedType.U1)] bool renderAudio,
      [MarshalAs(UnmanagedType.U1)] bool useHardwareDecoding,
      UInt32 adapterId,
      [MarshalAs(UnmanagedType.U1)] bool useDewarpingTransform,
      int dewarpOutputHeight)
    {
      if (this.dshowDispatcher != null)
      {
        DirectShowOpenDelegate delegateInstance;
        object[] arguments;
        
        // call 'DirectShowOpen' asynchronously to take advantage of
        // the main thread when going from invisible to visible
        delegateInstance = new DirectShowOpenDelegate(this.DirectShowOpen);
        arguments = new object[12];
        arguments[0] = (Int32)p.X;
        arguments[1] = (Int32)p.Y;
        arguments[2] = source;
        arguments[3] = this.dshowDispatcher;
        arguments[4] = mpeg4Deblocking;
        arguments[5] = h264QualityMode;
        arguments[6] = forceSoftwareRendering;
        arguments[7] = renderAudio;
        arguments[8] = useHardwareDecoding;
        arguments[9] = adapterId;
        arguments[10] = useDewarpingTransform;
        arguments[11] = dewarpOutputHeight;

        return dshowDispatcher.CreateWorkItem(
          delegateInstance, callback, WorkItemGroup.Undefined, userState, arguments);
      }

      return null;
    }
  }
}
