// Stand-in for the maker's library LantaRia (DirectShow video element): the native DirectShow renderer calls; renders nothing; the connector keeps the state, position, rate and volume it is given.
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
                var connector = (global::LantaRia.DShowConnector*)NativeMemory.AllocZeroed((nuint)sizeof(global::LantaRia.DShowConnector));
                connector->state = (int)VideoPlayerState.Stopped;
                connector->rate = 1.0;
                return connector;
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
                return connector->state;
            }

            public static void Play(global::LantaRia.DShowConnector* connector)
            {
                connector->state = (int)VideoPlayerState.Playing;
            }

            public static void Pause(global::LantaRia.DShowConnector* connector)
            {
                connector->state = (int)VideoPlayerState.Paused;
            }

            public static void PosterFramePause(global::LantaRia.DShowConnector* connector)
            {
                connector->state = (int)VideoPlayerState.Paused;
            }

            public static void Stop(global::LantaRia.DShowConnector* connector)
            {
                connector->state = (int)VideoPlayerState.Stopped;
                connector->position = 0;
            }

            public static void Step(global::LantaRia.DShowConnector* connector, uint frames)
            {
                // Stepping leaves the graph paused on the frame stepped to.
                connector->state = (int)VideoPlayerState.Paused;
            }

            public static void BuildInFrameStep(global::LantaRia.DShowConnector* connector, uint frames)
            {
                // Stepping leaves the graph paused on the frame stepped to.
                connector->state = (int)VideoPlayerState.Paused;
            }

            public static long Position(global::LantaRia.DShowConnector* connector)
            {
                return connector->position;
            }

            public static void SetPosition(global::LantaRia.DShowConnector* connector, long ticks)
            {
                connector->position = ticks;
            }

            public static double Rate(global::LantaRia.DShowConnector* connector)
            {
                return connector->rate;
            }

            public static void SetRate(global::LantaRia.DShowConnector* connector, double rate)
            {
                connector->rate = rate;
            }

            public static void SetVolume(global::LantaRia.DShowConnector* connector, int volume)
            {
                connector->volume = volume;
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
