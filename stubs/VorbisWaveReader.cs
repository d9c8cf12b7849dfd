// Replacement for NAudio.Vorbis's VorbisWaveReader, which the package registry doesn't serve:
// decodes an Ogg Vorbis file with NVorbis into 32-bit IEEE float samples.
using System;
using NAudio.Wave;
using NVorbis;

namespace NAudio.Vorbis
{
    public class VorbisWaveReader : WaveStream
    {
        private VorbisReader _reader;
        private WaveFormat _waveFormat;

        public VorbisWaveReader(string fileName)
        {
            _reader = new VorbisReader(fileName);
            _waveFormat = WaveFormat.CreateIeeeFloatWaveFormat(_reader.SampleRate, _reader.Channels);
        }

        public override WaveFormat WaveFormat
        {
            get { return _waveFormat; }
        }

        public override long Length
        {
            get { return _reader.TotalSamples * _waveFormat.BlockAlign; }
        }

        public override long Position
        {
            get { return _reader.SamplePosition * _waveFormat.BlockAlign; }
            set { _reader.SamplePosition = value / _waveFormat.BlockAlign; }
        }

        /// <summary>
        /// Reads whole sample frames only, so count is rounded down to the block size.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            float[] samples = new float[count / _waveFormat.BlockAlign * _waveFormat.Channels];
            int read = _reader.ReadSamples(samples, 0, samples.Length);
            Buffer.BlockCopy(samples, 0, buffer, offset, read * sizeof(float));
            return read * sizeof(float);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _reader != null)
            {
                _reader.Dispose();
                _reader = null;
            }
            base.Dispose(disposing);
        }
    }
}
