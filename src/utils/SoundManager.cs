/*
 * Holds the game's audio behind a static instance: music loops on one source, and effects play as
 * one-shots on another so they overlap freely. Whether music sounds depends on two flags, whether
 * the game asked for it and whether it is muted, and UpdateMusic combines them whenever either
 * changes. Because of that, PlayMusic and the mute setting can be applied in any order. Effects
 * check mutedSound only at the moment each one plays.
 */
using UnityEngine;
using data;

namespace utils {
    /// <summary>
    /// Plays the music and the effects on Main's object. Main keeps it disabled until the data has
    /// loaded; OnEnable then takes the saved mute settings.
    /// </summary>
    internal class SoundManager : MonoBehaviour {
        /// <summary>
        /// Seconds between successive pops; with count 3 they sound at 0, 0.1 and 0.2 seconds.
        /// </summary>
        private const float POP_INTERVAL = 0.1f;

        internal static SoundManager me { get; private set; }

        [SerializeField] private AudioSource _musicSource;
        [SerializeField] private AudioSource _fxSource;
        [SerializeField] private AudioClip _music;
        [SerializeField] private AudioClip _pop;
        [SerializeField] private AudioClip _popCross;
        [SerializeField] private AudioClip _dialogShow;
        [SerializeField] private AudioClip _dialogHide;
        [SerializeField] private AudioClip _overlayShow;
        [SerializeField] private AudioClip _overlayHide;
        [SerializeField] private AudioClip _coin;
        [SerializeField] private AudioClip _claim;

        /// <summary>
        /// _playMusic starts false, so the music stays silent even when unmuted until PlayMusic is
        /// called.
        /// </summary>
        private bool _mutedMusic, _playMusic;

        internal bool mutedSound { get; set; }

        internal bool mutedMusic {
            get { return _mutedMusic; }
            set {
                _mutedMusic = value;
                UpdateMusic();
            }
        }

        private void Awake() {
            me = this;
            _musicSource.clip = _music;
            _musicSource.loop = true;
        }

        private void OnEnable() {
            // Without loaded data the current mute flags are kept as they are.
            if(DataManager.data == null) {
                return;
            }
            mutedSound = DataManager.data.settings_mutedSound;
            // Going through the property applies the music mute at once.
            mutedMusic = DataManager.data.settings_mutedMusic;
        }

        /// <summary>
        /// Music plays while it is on and not muted; unmuting resumes it.
        /// </summary>
        internal void PlayMusic(bool play = true) {
            _playMusic = play;
            UpdateMusic();
        }

        private void UpdateMusic() {
            if(_playMusic && !_mutedMusic) {
                // Without this check, a repeated call would restart the track from its beginning.
                if(!_musicSource.isPlaying) {
                    _musicSource.Play();
                }
            } else {
                _musicSource.Stop();
            }
        }

        /// <summary>
        /// One pop per popped cage, one after another.
        /// </summary>
        internal void PlayPopSound(int count, bool cross) {
            AudioClip clip = cross ? _popCross : _pop;
            PlayFX(clip);
            for(int i = 1; i < count; i++) {
                // The delayed pops run on this component, so deactivating or destroying its object
                // drops any still waiting; each one checks the mute when it fires.
                Utils.WaitAndRun(i * POP_INTERVAL, () => PlayFX(clip), this);
            }
        }

        internal void PlayDialogSound(bool hide) {
            PlayFX(hide ? _dialogHide : _dialogShow);
        }

        internal void PlayOverlaySlide(bool hide) {
            PlayFX(hide ? _overlayHide : _overlayShow);
        }

        internal void PlayCoin() {
            PlayFX(_coin);
        }

        internal void PlayClaim() {
            PlayFX(_claim);
        }

        internal void PlayFX(AudioClip clip) {
            // A clip left unassigned in the inspector is skipped instead of being played.
            if(mutedSound || clip == null) {
                return;
            }
            _fxSource.PlayOneShot(clip);
        }
    }
}
