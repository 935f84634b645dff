// Stand-in for Microsoft.Xna.Framework.Media.Video, VideoPlayer and the content reader of videos: MonoGame DesktopGL throws
// NotImplementedException from them. These types sit in the game's namespace, so MainMenuScreen and CutScenesManager
// (which import Microsoft.Xna.Framework.Media) pick them up unchanged. The player keeps its state and position in time
// (wall clock, as a real player) and hands out a blank (black) frame. Game1 calls VideoReader.Register before any video loads.
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Cast_Of_The_Seven_Godsends
{
    public class Video
    {
        public TimeSpan Duration;
        public int Width, Height;
        public float FramesPerSecond;
        // The blank frame GetTexture hands out.
        public Texture2D frame;
    }

    /// <summary>
    /// Reads the .xnb the content builder writes for an .mp4 (file name, duration, size, rate, soundtrack type).
    /// The builder stores duration 0 here, so the duration comes from the .mp4's own header (mvhd box) beside the .xnb.
    /// </summary>
    public class VideoReader : ContentTypeReader<Video>
    {
        public static void Register()
        {
            ContentTypeReaderManager.AddTypeCreator("Microsoft.Xna.Framework.Content.VideoReader", () => new VideoReader());
        }

        protected override Video Read(ContentReader input, Video existingInstance)
        {
            Video video = new Video();
            string fileName = input.ReadObject<string>();
            video.Duration = TimeSpan.FromMilliseconds(input.ReadObject<int>());
            video.Width = input.ReadObject<int>();
            video.Height = input.ReadObject<int>();
            video.FramesPerSecond = input.ReadObject<float>();
            input.ReadObject<int>();

            if (video.Duration <= TimeSpan.Zero)
            {
                string path = Path.Combine(input.ContentManager.RootDirectory, Path.GetDirectoryName(input.AssetName), fileName);
                using (Stream stream = TitleContainer.OpenStream(path))
                using (MemoryStream memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    video.Duration = Mp4Duration(memory.ToArray());
                }
            }

            GraphicsDevice device = ((IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
            video.frame = new Texture2D(device, 1, 1);
            video.frame.SetData(new[] { Color.Black });
            return video;
        }

        // mvhd: version(1) flags(3), then v0: created(4) modified(4) timescale(4) duration(4); v1: 8, 8, 4, 8.
        static TimeSpan Mp4Duration(byte[] data)
        {
            for (int i = 4; i + 32 < data.Length; i++)
            {
                if (data[i] != 'm' || data[i + 1] != 'v' || data[i + 2] != 'h' || data[i + 3] != 'd')
                    continue;
                int p = i + 4;
                bool v1 = data[p] == 1;
                p += v1 ? 20 : 12;
                ulong timescale = BigEndian(data, p, 4);
                ulong duration = BigEndian(data, p + 4, v1 ? 8 : 4);
                return timescale == 0 ? TimeSpan.Zero : TimeSpan.FromSeconds((double)duration / timescale);
            }
            return TimeSpan.Zero;
        }

        static ulong BigEndian(byte[] data, int offset, int count)
        {
            ulong value = 0;
            for (int i = 0; i < count; i++)
                value = (value << 8) | data[offset + i];
            return value;
        }
    }

    public class VideoPlayer : IDisposable
    {
        Video video;
        Stopwatch clock = new Stopwatch();
        MediaState state = MediaState.Stopped;

        public bool IsLooped;
        public bool IsMuted;

        public MediaState State
        {
            get
            {
                // A video that is not looped stops at its end.
                if (state == MediaState.Playing && !IsLooped && clock.Elapsed >= video.Duration)
                    Stop();
                return state;
            }
        }

        public TimeSpan PlayPosition
        {
            get
            {
                if (video == null || state == MediaState.Stopped)
                    return TimeSpan.Zero;
                if (IsLooped && video.Duration > TimeSpan.Zero)
                    return TimeSpan.FromTicks(clock.Elapsed.Ticks % video.Duration.Ticks);
                return clock.Elapsed < video.Duration ? clock.Elapsed : video.Duration;
            }
        }

        public void Play(Video video)
        {
            this.video = video;
            clock.Restart();
            state = MediaState.Playing;
        }

        public void Stop()
        {
            clock.Reset();
            state = MediaState.Stopped;
        }

        public Texture2D GetTexture()
        {
            return video == null ? null : video.frame;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
