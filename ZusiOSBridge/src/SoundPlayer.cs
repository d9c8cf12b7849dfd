/*
 * Plays Ogg Vorbis sound files one after another on a background worker, optionally through a
 * low-pass filter. The static PlaySound methods queue a SoundItem under _lock and wake the worker
 * through _haveJobsEvent. The worker dequeues an item, builds an OggSound, notifies bridge clients
 * before and after playing, and blocks on _stopSoundEvent until NAudio reports that playback
 * stopped. Stopping a sound early, for break_current or at exit, ends that same wait. Exit cancels
 * the worker, wakes it, waits for it to finish and then disposes the single instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using NAudio.Vorbis;
using log4net;
using NAudio.Wave;

namespace ZusiOSBridge
{
    /// <summary>
    /// Immutable description of one queued sound; Volume is narrowed to float for WaveOut.
    /// </summary>
    internal class SoundItem
    {
        public int CutOffFreq { get; private set; }
        public string SoundFile { get; private set; }
        public float Volume { get; private set; }
        public SoundItem(String soundFile, Double volume, int cutOffFreq)
        {
            this.SoundFile = soundFile;
            this.Volume = (float)volume;
            this.CutOffFreq = cutOffFreq;
        }
    }
    /// <summary>
    /// One playable sound: a Vorbis reader feeding a WaveOut device, with the device's volume and
    /// stop notification passed through.
    /// </summary>
    internal class OggSound : IDisposable
    {
        public float Volume
        {
            get
            {
                return _wave.Volume;
            }
            set
            {
                _wave.Volume = value;
            }
        }
        public OggSound(SoundItem item)
        {
            // A positive cut-off frequency selects the filtering reader; zero or a negative value,
            // such as the -1 of the short PlaySound overload, reads the file unfiltered.
            if (item.CutOffFreq > 0)
            {
                _vorbis = new VorbisLowPassFilter(item.SoundFile);
                ((VorbisLowPassFilter)_vorbis).Initialize(item.CutOffFreq, 2.5f);
            }
            else
            {
                _vorbis = new VorbisWaveReader(item.SoundFile);
            }
            _wave = new WaveOut();
            _wave.Init(_vorbis);
            _wave.Volume = item.Volume;
        }
        ~OggSound()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The finalizer passes false and releases nothing, so the device and file are freed only
        /// by an explicit Dispose. The output device goes first because it pulls samples from the
        /// reader.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_wave != null)
                {
                    _wave.Dispose();
                    _wave = null;
                }
                if (_vorbis != null)
                {
                    _vorbis.Dispose();
                    _vorbis = null;
                }
            }
        }
        private VorbisWaveReader _vorbis;
        private WaveOut _wave;
        public bool Play()
        {
            if (_wave != null)
            {
                _wave.Play();
                return true;
            }
            return false;
        }
        public bool Stop()
        {
            if (_wave != null)
            {
                _wave.Stop();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Handlers are attached straight to the WaveOut, so they can only be added or removed
        /// while it exists, that is, before Dispose.
        /// </summary>
        public event EventHandler<StoppedEventArgs> PlaybackStopped
        {
            add
            {
                AddPlaybackStoppedHandler(value);
            }
            remove
            {
                RemovePlaybackStoppedHandler(value);
            }
        }
        private void AddPlaybackStoppedHandler(EventHandler<StoppedEventArgs> handler)
        {
            _wave.PlaybackStopped += handler;
        }
        private void RemovePlaybackStoppedHandler(EventHandler<StoppedEventArgs> handler)
        {
            _wave.PlaybackStopped -= handler;
        }
    }
    public class SoundPlayer : IDisposable
    {
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public const double MAX_VOLUME = 1.0;
        private static SoundPlayer _instance = null;
        /// <summary>
        /// Set by PlaySound_impl and cleared by the worker once any sound it still holds has
        /// stopped.
        /// </summary>
        private bool _breakCurrentSound;
        /// <summary>
        /// Guards the queue and the disposal of _ogg, because PlaySound_impl may stop _ogg from the
        /// caller's thread.
        /// </summary>
        private Object _lock = new Object();
        private OggSound _ogg;
        private Queue<SoundItem> _sounds = new Queue<SoundItem>();
        /// <summary>
        /// Set by the PlaybackStopped handler; the worker waits on it after each Play or Stop.
        /// </summary>
        private AutoResetEvent _stopSoundEvent = new AutoResetEvent(false);
        private BackgroundWorker _player;
        private AutoResetEvent _completedEvent = new AutoResetEvent(false);
        /// <summary>
        /// Because it resets itself, a Set made while the worker is busy stays pending, so the next
        /// wait returns at once and no queued sound is missed.
        /// </summary>
        private AutoResetEvent _haveJobsEvent = new AutoResetEvent(false);
        /// <summary>
        /// Created on first use, which also starts the worker thread.
        /// </summary>
        private static SoundPlayer GetInstance()
        {
            if (_instance == null)
            {
                _instance = new SoundPlayer();
            }
            return _instance;
        }
        private SoundPlayer()
        {
            _player = new BackgroundWorker();
            _player.WorkerSupportsCancellation = true;
            _player.DoWork += PlayLoop;
            _player.RunWorkerCompleted += PlayLoopCompleted;
            _player.RunWorkerAsync();
        }
        ~SoundPlayer()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_ogg != null)
                {
                    _ogg.Dispose();
                    _ogg = null;
                }
                if (_player != null)
                {
                    _player.Dispose();
                    _player = null;
                }
                if (_stopSoundEvent != null)
                {
                    _stopSoundEvent.Dispose();
                    _stopSoundEvent = null;
                }
                if (_completedEvent != null)
                {
                    _completedEvent.Dispose();
                    _completedEvent = null;
                }
                if (_haveJobsEvent != null)
                {
                    _haveJobsEvent.Dispose();
                    _haveJobsEvent = null;
                }
            }
        }
        private void PlayLoopCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            _completedEvent.Set();
        }
        private void PlayLoop(Object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            AutoResetEvent breath = new AutoResetEvent(false);
            while (true)
            {
                if (worker.CancellationPending)
                {
                    break;
                }
                // When break_current was requested, any sound still held is stopped, and its stop
                // notice is awaited before the flag is cleared.
                if (_breakCurrentSound)
                {
                    if (_ogg != null)
                    {
                        if (_ogg.Stop()) _stopSoundEvent.WaitOne();
                    }
                    _breakCurrentSound = false;
                }
                SoundItem item = null;
                lock (_lock)
                {
                    if (_sounds.Count > 0) item = _sounds.Dequeue();
                }
                // An empty queue parks the worker on _haveJobsEvent; Exit also sets that event so
                // that the cancel check is reached.
                if (item != null && !String.IsNullOrEmpty(item.SoundFile))
                {
                    Log.DebugFormat("play sound: {0}", item.SoundFile);
                    try
                    {
                        _ogg = new OggSound(item);
                        _ogg.PlaybackStopped += _ogg_PlaybackStopped;
                        // Reset after subscribing clears a signal left by an earlier sound, so the
                        // wait below lasts for this sound only.
                        _stopSoundEvent.Reset();

                        BridgeServer.GetInstance().NotifyClients(BridgeCommands.CMD_WILL_PLAY_SOUND);

                        // If Play returns false nothing was started, so the wait is skipped and
                        // clients still get the did-play notice.
                        if (_ogg.Play())
                        {
                            // Returns when the file ends or when PlaySound_impl stops the sound
                            // for break_current.
                            _stopSoundEvent.WaitOne();
                            Log.Debug("play sound done");
                        }

                        BridgeServer.GetInstance().NotifyClients(BridgeCommands.CMD_DID_PLAY_SOUND);

                        // Under the lock, so that a cancel never stops a sound being disposed.
                        lock (_lock)
                        {
                            _ogg.Dispose();
                            _ogg = null;
                        }

                        // Nothing else ever sets breath, so this is a fixed 80 ms pause between
                        // consecutive sounds.
                        breath.Reset();
                        breath.WaitOne(80);
                    }
                    catch (Exception ex)
                    {
                        // A file that fails to open or play is logged and skipped, and the worker
                        // goes on with the next item.
                        Log.ErrorFormat("{0}: {1}", item.SoundFile, ex.ToString());
                        lock (_lock)
                        {
                            if (_ogg != null)
                            {
                                _ogg.Dispose();
                                _ogg = null;
                            }
                        }
                    }
                }
                else
                {
                    _haveJobsEvent.WaitOne();
                }
            }
            // After cancellation, a sound still held is stopped with at most 10 s allowed for its
            // stop notice.
            if (_ogg != null)
            {
                if (_ogg.Stop())
                {
                    _stopSoundEvent.WaitOne(10000);
                }
                _ogg.Dispose();
                _ogg = null;
            }
        }
        private void _ogg_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            _stopSoundEvent.Set();
        }
        /// <summary>
        /// Empty file names are ignored. With break_current, pending sounds are dropped, only this
        /// one stays queued and the sound playing now is stopped.
        /// </summary>
        private void PlaySound_impl(string soundFile, Double volume, int cutOffFreq, bool break_current)
        {
            if (!String.IsNullOrEmpty(soundFile))
            {
                lock (_lock)
                {
                    Log.DebugFormat("add sound: {0}, {1}, {2} [{3}]", soundFile, volume, cutOffFreq, break_current);
                    _breakCurrentSound = break_current;
                    // Dropping the pending queue and stopping the current sound makes the new item
                    // the next one played; the stop wakes the worker through PlaybackStopped.
                    if (break_current)
                    {
                        _sounds.Clear();
                        if (_ogg != null) _ogg.Stop();
                    }
                    _sounds.Enqueue(new SoundItem(soundFile, volume, cutOffFreq));
                }
                _haveJobsEvent.Set();
            }
        }
        private void Exit_impl()
        {
            // CancelAsync only sets a flag the loop checks, so the worker must be woken if it is
            // parked on an empty queue. The 11 s wait covers the loop's own 10 s stop wait.
            _player.CancelAsync();
            _haveJobsEvent.Set();
            _completedEvent.WaitOne(11000);
        }
        /// <summary>
        /// Does nothing when no sound was ever queued, so it never starts a worker only to stop it.
        /// </summary>
        public static void Exit()
        {
            if (_instance != null)
            {
                GetInstance().Exit_impl();
                GetInstance().Dispose();
            }
        }
        /// <summary>
        /// Full volume, and -1 as the cut-off so no filter is used.
        /// </summary>
        public static void PlaySound(String soundFile, bool break_current = false)
        {
            GetInstance().PlaySound_impl(soundFile, MAX_VOLUME, -1, break_current);
        }
        public static void PlaySound(String soundFile, Double volume, int cutOffFreq, bool break_current)
        {
            GetInstance().PlaySound_impl(soundFile, volume, cutOffFreq, break_current);
        }
    }
}
