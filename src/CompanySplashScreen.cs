/*
 * Plays the company splash animation, then moves on to the game splash scene; on Android it first
 * checks that the main expansion file is present. NavigateToNextScene runs at most once, whether
 * it is called from outside or by the 8-second fallback coroutine that Start launches. If the main
 * file is missing, it asks for a download, and loadLevel polls every half second until the file's
 * path appears. Any exception during the checks sends the player straight to the next scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CompanySplashScreen : MonoBehaviour
{
    readonly int playOnce = Animator.StringToHash("PlayOnce");

    private Animator companySplashScreenAnimator;

    public Text GooglePlayDownloaderText;

    private void Start()
    {
        // WaitForSeconds in the fallback coroutine runs on scaled time, so the time scale must be
        // 1 for the 8 seconds to pass.
        Time.timeScale = 1;

        companySplashScreenAnimator = GetComponent<Animator>();
        companySplashScreenAnimator.SetTrigger(playOnce);

        StartCoroutine(MakeSureWeCallNavigateToNextScene());
    }

    /// <summary>
    /// Set in NavigateToNextScene and read again by loadLevel while it polls for the download.
    /// </summary>
    private string expPath;

    /// <summary>
    /// Guards NavigateToNextScene: the fallback coroutine and any other caller can both reach it,
    /// and only the first call does anything.
    /// </summary>
    private bool downloadStarted = false;

    public void NavigateToNextScene()
    {
        if (downloadStarted)
        {
            return;
        }

        downloadStarted = true;

        bool runningOnAndroid = false;

        try
        {
            // If the check throws, runningOnAndroid stays false.
            runningOnAndroid = GooglePlayDownloader.RunningOnAndroid();
        }
        catch
        {
        }

        try
        {
            if (!runningOnAndroid)
            {
                Application.LoadLevel("GameSplashScreen");
            }

            expPath = GooglePlayDownloader.GetExpansionFilePath();

            if (expPath == null)
            {
                GooglePlayDownloaderText.text = "I can't download the other part of the game. External storage is not available for additional downloads!";
                Application.LoadLevel("GameSplashScreen");
            }
            else
            {
                string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);

                if (mainPath == null)
                {
                    GooglePlayDownloader.FetchOBB();
                    // Keeps polling every half second until the download has produced a main file
                    // path.
                    StartCoroutine(loadLevel());
                }
                else
                {
                    Application.LoadLevel("GameSplashScreen");
                }
            }
        }
        catch
        {
            // we can't load the second part, so oh well.
            Application.LoadLevel("GameSplashScreen");
        }
    }

    private IEnumerator MakeSureWeCallNavigateToNextScene()
    {
        yield return new WaitForSeconds(8f);

        NavigateToNextScene();
    }

    protected IEnumerator loadLevel()
    {
        string mainPath;
        do
        {
            yield return new WaitForSeconds(.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        } while (mainPath == null);

        Application.LoadLevel("GameSplashScreen");
    }
}
