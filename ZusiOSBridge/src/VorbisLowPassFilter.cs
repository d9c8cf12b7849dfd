/*
 * Ogg Vorbis reader that, once initialized, runs every decoded sample through a band-pass biquad
 * with constant peak gain, one filter per channel.
 */
using NAudio.Vorbis;
using NAudio.Dsp;
using NAudio.Wave;

namespace ZusiOSBridge
{
    class VorbisLowPassFilter : VorbisWaveReader
    {
        private int _channels;
        private BiQuadFilter[] _filters;

        public VorbisLowPassFilter(string fileName)
            : base (fileName)
        {
        }

        /// <summary>
        /// Until this is called, _filters is null and Read passes the audio through unchanged.
        /// </summary>
        public void Initialize(float cutOffFreq, float q = 2.5f)
        {
            _channels = this.WaveFormat.Channels;
            _filters = new BiQuadFilter[_channels];

            for (int c = 0; c < _channels; c++)
            {
                _filters[c] = BiQuadFilter.BandPassFilterConstantPeakGain(this.WaveFormat.SampleRate, cutOffFreq, q);
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            var read = base.Read(buffer, offset, count);

            if (_filters != null)
            {
                WaveBuffer waveBuffer = new WaveBuffer(buffer);
                waveBuffer.ByteBufferCount = read;
                int c = this.WaveFormat.Channels;
                // The buffer is read as 32-bit floats starting at offset / 4. Samples are
                // interleaved, so sample n goes to channel n % channels, counted from the start of
                // each read.
                for (int n = 0, i = offset / 4; n < waveBuffer.FloatBufferCount; n++, i++)
                {
                    var sample = waveBuffer.FloatBuffer[i];
                    var filtered = _filters[n % c].Transform(sample);

                    waveBuffer.FloatBuffer[i] = filtered;
                }
            }
            return read;
        }
    }
}
