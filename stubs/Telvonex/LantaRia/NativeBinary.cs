// Stand-in for the maker's library LantaRia (DirectShow video element): the native DirectShow renderer calls; renders nothing and reports neutral values.
using System.Runtime.InteropServices;

namespace LantaRia
{
    public static unsafe class NativeBinary
    {
        public static class DShowConnector
        {
            // A zeroed connector in native memory, released by Free.
            public static global::LantaRia.DShowConnector* Create()
            {
                return (global::LantaRia.DShowConnector*)NativeMemory.AllocZeroed((nuint)sizeof(global::LantaRia.DShowConnector));
            }

            public static void* Free(global::LantaRia.DShowConnector* connector, int release)
            {
                if (connector != null && release != 0)
                {
                    NativeMemory.Free(connector);
                }

                return null;
            }

            public static int State(global::LantaRia.DShowConnector* connector)
            {
                return (int)VideoPlayerState.Stopped;
            }

            public static void Play(global::LantaRia.DShowConnector* connector)
            {
            }

            public static void Pause(global::LantaRia.DShowConnector* connector)
            {
            }

            public static void PosterFramePause(global::LantaRia.DShowConnector* connector)
            {
            }

            public static void Stop(global::LantaRia.DShowConnector* connector)
            {
            }

            public static void Step(global::LantaRia.DShowConnector* connector, uint frames)
            {
            }

            public static void BuildInFrameStep(global::LantaRia.DShowConnector* connector, uint frames)
            {
            }

            public static long Position(global::LantaRia.DShowConnector* connector)
            {
                return 0;
            }

            public static void SetPosition(global::LantaRia.DShowConnector* connector, long ticks)
            {
            }

            public static double Rate(global::LantaRia.DShowConnector* connector)
            {
                return 1.0;
            }

            public static void SetRate(global::LantaRia.DShowConnector* connector, double rate)
            {
            }

            public static void SetVolume(global::LantaRia.DShowConnector* connector, int volume)
            {
            }

            public static void SetMonitorFromPoint(global::LantaRia.DShowConnector* connector, int x, int y)
            {
            }
        }

        public static class BackBuffer
        {
            public static int HasNewSoftwareFrame(global::LantaRia.BackBuffer* backBuffer)
            {
                return 0;
            }

            public static void RetreiveBackBuffer(global::LantaRia.BackBuffer* backBuffer, void* destination)
            {
            }
        }

        public static class MiscellaneousCodes
        {
            public static void ApplyWorkaroundForMpeg4GraphCleanup(global::LantaRia.DShowConnector* connector)
            {
            }
        }
    }
}
