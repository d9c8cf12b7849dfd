// Stand-in for NAudio's WaveOut, the Windows audio device: it reads the samples at the pace a
// device plays them and drops them, then raises PlaybackStopped.
using System;
using System.Diagnostics;
using System.Threading;

namespace NAudio.Wave
{
    public class WaveOut : IDisposable
    {
        private IWaveProvider _provider;
        private volatile bool _stop;

        public float Volume { get; set; }

        public event EventHandler<StoppedEventArgs> PlaybackStopped;

        public void Init(IWaveProvider provider)
        {
            _provider = provider;
            Volume = 1.0f;
        }

        public void Play()
        {
            _stop = false;
            new Thread(PlayThread) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _stop = true;
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Reads blocks of a tenth of a second and waits until the device would have played them.
        /// </summary>
        private void PlayThread()
        {
            Exception error = null;
            int bytesPerSecond = _provider.WaveFormat.AverageBytesPerSecond;
            byte[] buffer = new byte[Math.Max(bytesPerSecond / 10 / _provider.WaveFormat.BlockAlign, 1) * _provider.WaveFormat.BlockAlign];
            Stopwatch clock = Stopwatch.StartNew();
            long played = 0;
            try
            {
                int read;
                while (!_stop && (read = _provider.Read(buffer, 0, buffer.Length)) > 0)
                {
                    played += read;
                    long wait = played * 1000 / bytesPerSecond - clock.ElapsedMilliseconds;
                    if (wait > 0) Thread.Sleep((int)wait);
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
            EventHandler<StoppedEventArgs> handler = PlaybackStopped;
            if (handler != null) handler(this, new StoppedEventArgs(error));
        }
    }
}
