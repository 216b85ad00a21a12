/*
 * Plays the current task's cinematic through a swappable playback strategy, then moves to the next
 * scene. Start takes the outro video name as a special case, showing a splash screen and skip
 * indicator without starting playback. Any other video runs Initialize, which selects the mobile
 * strategy; that strategy downloads the file, reports download progress to the progress bar, and
 * plays the video with captions and music. Skipping is allowed only once the skip animation has
 * ended. Ending playback logs analytics and loads the next queued scene, or the case scene if none
 * is queued.
 */
using System.IO;
using OBDAVIA;
using UnityEngine;
using UnityEngine.UI;
using FenteRa.Analytics;
using CoreEngine.BundleManager;
using DarkTonic.MasterAudio;

public class CinematicController : MonoBehaviour
{
    private IMovieStrategy mCurrentStrategy;
    
    [SerializeField] protected MobileMovieStrategy mMobileMovieStrat;
    [SerializeField] protected WebGLMovieStrategy mWebGLMovieStrat;

    [SerializeField] private GameObject mSplashscreen;
    [SerializeField] private ActionAnimEnd mAnimEnd;

    [SerializeField] private Animation mCaptions;
    [SerializeField] private SimpleProgressBar mProgressBar;
    [SerializeField] private SkipIndicator mSkipIndicator;
    [SerializeField] protected GameObject mMoviePlayerGO;
    [SerializeField] protected GameObject mMoviePlane;
    [SerializeField] protected GameObject mMovieImage;

    private bool mCanSkip;

    protected Animation Captions => mCaptions;
    protected bool CanSkip => mCanSkip;

    public GameObject MobileMoviePlayerGO => mMoviePlayerGO;
    public GameObject MobileMoviePlane => mMoviePlane;
    public GameObject WebGLMoviePlane => mMovieImage;

    private void Initialize()
    {
        mWebGLMovieStrat.Parent = this;
        mMobileMovieStrat.Parent = this;

        // Both strategies get their parent and are hidden before the chosen one is initialized, so
        // only the selected movie surface becomes visible.
        mCurrentStrategy = mMobileMovieStrat;

        mMobileMovieStrat.DisableMovie();
        mWebGLMovieStrat.DisableMovie();

        mCurrentStrategy.Initialize();
    }

    private void Start()
    {
        if (((CinematicData)NavigationController.CurrentTaskData).Cinematic.VideoName == "Outro_Cinematic_Video")
        {
            mAnimEnd.gameObject.SetActive(false);
            mSplashscreen.SetActive(true);
            mSkipIndicator.Initialize();
        }
        else
            Initialize();
    }

    private void Update()
    {
        // Null for the outro case, because Start does not call Initialize there.
        if (mCurrentStrategy != null)
            mCurrentStrategy.Update();
    }

    private void StartVideo(string fullpath)
    {
        mSkipIndicator.Initialize();
        mCurrentStrategy.PlayMovie(fullpath);
        // Skipping stays off until the skip animation finishes; AllowSkip then turns it on.
        mAnimEnd.OnAnimEnd += AllowSkip;
    }

    protected void StartSequence()
    {
        FenteRaAnalytics.LogEvent("FTUE;Cinematic_Start");
        SplashscreenController.FadeOut();
    }

    protected void SetCaptionTime(float time)
    {
        mCaptions.clip.SampleAnimation(mCaptions.gameObject, time);
    }

    protected void OnCinematicEnd()
    {
        FenteRaAnalytics.LogEvent("FTUE;Cinematic_End");
        LoadNextScene();
    }

    public void OnDownloadBegin(FileDownload fileDownload)
    {
        StartCoroutine(UpdateProgressBar(fileDownload));
    }

    System.Collections.IEnumerator UpdateProgressBar(FileDownload fileDownload)
    {
        // Polls the download once per frame; the bar shows received versus total bytes and is
        // hidden once progress reaches 1.
        long totalSize = fileDownload.TotalBytes;
        while (true)
        {
            float progress = fileDownload.Progress;
            if (progress >= 1f)
            {
                mProgressBar.gameObject.SetActive(false);
                yield break;
            }
            mProgressBar.gameObject.SetActive(true);
            mProgressBar.UpdateFillValue(fileDownload.ReceivedBytes, totalSize);
            yield return null;
        }
    }

    private void LoadNextScene()
    {
        // Falls back to the case scene only when there was no queued scene to load.
        if (!NavigationController.LoadNextQueuedScene())
            NavigationController.LoadScene(Scenes.CaseScene);
    }
    
    public void SkipCinematic()
    {
        // Clearing mCanSkip first means repeated skip presses trigger the end sequence only once.
        if (mCanSkip)
        {
            mCanSkip = false;
            MasterAudio.StopAllPlaylists();
            mCurrentStrategy.OnMovieEnd();
        }
    }

    public void AllowSkip()
    {
        // Unsubscribes on the first call, so the handler runs once per StartVideo.
        mAnimEnd.OnAnimEnd -= AllowSkip;
        mCanSkip = true;
    }
    
    private interface IMovieStrategy
    {
        CinematicController Parent { get; set; }
        void Initialize();
        void PlayMovie(string videoAbsolutePath);
        void OnMovieEnd();
        void ActivateMovie();
        void DisableMovie();
        void Update();
    }

    /// <summary>
    /// Downloads the cinematic under the "cinematic" category. Once the download reports progress
    /// it updates the bar, and when it hands back a path the video starts from that absolute path.
    /// </summary>
    [System.Serializable]
    public class MobileMovieStrategy : IMovieStrategy
    {
        protected MobileMovieTexture mMoviePlayer;

        public CinematicController Parent { get; set; }

        public void Initialize()
        {
            mMoviePlayer = Parent.MobileMoviePlayerGO.GetComponent<MobileMovieTexture>();
            ActivateMovie();
            DownloadManager.DownloadFile(((CinematicData)NavigationController.CurrentTaskData).Cinematic.VideoName, "cinematic", Parent.OnDownloadBegin, Parent.StartVideo);
        }

        public void ActivateMovie()
        {
            mMoviePlayer.gameObject.SetActive(true);
            Parent.MobileMoviePlane.gameObject.SetActive(true);
            mMoviePlayer.Init();
        }

        public void PlayMovie(string videoAbsolutePath)
        {

            Debug.Log("MobileMovieStrategy : Will play video at path: " + videoAbsolutePath);
            mMoviePlayer.AbsolutePath = true;
            mMoviePlayer.Path = videoAbsolutePath;
            mMoviePlayer.onFinished += OnFinished;
            mMoviePlayer.gameObject.SetActive(true);
            mMoviePlayer.Play();
            Parent.Captions.Play();
            MasterAudio.StartPlaylist("Cinematic");
            Parent.StartSequence();

        }

        public void OnMovieEnd()
        {
            mMoviePlayer.Stop();
            mMoviePlayer.gameObject.SetActive(false);
            // The downloaded video file is deleted after playback or a skip.
            if(!string.IsNullOrEmpty(mMoviePlayer.Path))
                File.Delete(mMoviePlayer.Path);

            Parent.OnCinematicEnd();
        }

        private void OnFinished(MobileMovieTexture sender)
        {
            OnMovieEnd();
        }

        public void DisableMovie()
        {
            Parent.MobileMoviePlayerGO.gameObject.SetActive(false);
            Parent.MobileMoviePlane.gameObject.SetActive(false);
        }

        public void Update()
        {

        }
    }

    /// <summary>
    /// Streams a fixed video URL and does its work in Update: it waits until the texture is ready,
    /// then keeps the captions in step with the video time.
    /// </summary>
    [System.Serializable]
    public class WebGLMovieStrategy : IMovieStrategy
    {
        private WebGLMovieTexture mTexture;
        private bool mMovieEnded;
        private bool mReadyToPlay;
        /// <summary>
        /// Seconds of playback before skipping is enabled.
        /// </summary>
        private float mDelayUntilSkipAllowed = 5f;

        public CinematicController Parent { get; set; }

        public void Initialize()
        {
            ActivateMovie();
            Parent.StartVideo("https://media.example/Intro_Kill_VideoWithSound.mp4");
        }

        public void ActivateMovie()
        {
            Parent.WebGLMoviePlane.gameObject.SetActive(true);
        }

        public void PlayMovie(string videoAbsolutePath)
        {
            mTexture = new WebGLMovieTexture(videoAbsolutePath);
            Parent.WebGLMoviePlane.GetComponent<RawImage>().texture = (Texture2D)mTexture;
            mTexture.loop = false;
            mTexture.Play();
        }

        public void Update()
        {
            if (mTexture != null && !mMovieEnded)
            {
                if (mTexture.hasError)
                {
                    Debug.LogError("Video had an error, calling end event");
                    OnMovieEnd();
                    return;
                }

                if (!mTexture.isReady)
                    return;

                // StartSequence runs on the first ready frame only.
                if (!mReadyToPlay)
                {
                    mReadyToPlay = true;
                    Parent.StartSequence();
                }

                // Captions are sampled at the video's current time rather than played on their
                // own, so they stay in step after stalls.
                Parent.SetCaptionTime(mTexture.time);
                mTexture.Update();

                if (mTexture.time >= mDelayUntilSkipAllowed && !Parent.CanSkip)
                    Parent.AllowSkip();

                // Ends playback within 0.05 seconds of the reported duration; mMovieEnded then
                // stops later frames from ending it again.
                if(mTexture.time + 0.05f >= mTexture.duration)
                    OnMovieEnd();
            }
        }

        public void OnMovieEnd()
        {
            mMovieEnded = true;
            mTexture.Pause();
            Parent.OnCinematicEnd();
        }

        public void DisableMovie()
        {
            Parent.WebGLMoviePlane.gameObject.SetActive(false);
        }
    }
}
