/*
 * Startup loader: Start plays the logo animation and waits on LoadGameState. That coroutine picks
 * a random splash line, creates the game progress, authenticates, initializes or activates the
 * Facebook SDK, keeps the screen awake, then after both delays opens the levels scene for
 * returning players or the story scene otherwise.
 */
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SplashScreenLoader : MonoBehaviour
{
    readonly int playOnceDancing = Animator.StringToHash("PlayOnce");

    public Text FunnyText;
    public Animator gameLogoAnimator;
    public float delayTime = 3f;
    public float delayTimeShort = 1f;

    private IEnumerator Start()
    {
        Time.timeScale = 1;
        gameLogoAnimator.SetTrigger(playOnceDancing);

        yield return StartCoroutine(LoadGameState(1.0f));
    }

    private IEnumerator LoadGameState(float someParameter)
    {
        // The upper bound is exclusive, so this picks one of Splash_FunnyText1 to
        // Splash_FunnyText5.
        int textNumber = UnityEngine.Random.Range(1, 6);
        FunnyText.text = LocalizationProvider.GetString("Splash_FunnyText" + textNumber, FunnyText);
        // Reading Instance here creates the progress object before the completed-level check
        // further down.
        var dummy = GameProgress.Instance;

        GameCenterIntegration.Authenticate();

        yield return new WaitForSeconds(delayTimeShort);

        try
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                // FB.Init is asynchronous; ActivateApp runs in its callback once initialization
                // finishes.
                FB.Init(() => FB.ActivateApp());
            }
        }

        catch (System.Exception e)
        {
            var exceptionDictionary = new Dictionary<string, object>
                {
                     { "stackTrace", e.StackTrace },
                     { "Message", e.Message },
                     { "Source", e.Source }
                };

            CustomEventsLogger.LogCustomEvent(CustomEventsLogger.CustomEventType.Exception, exceptionDictionary);
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // With the default field values the splash lasts at least 4 seconds before navigating.
        yield return new WaitForSeconds(delayTime);
        if (GameProgress.Instance.CompletedLevels.Count > 0)
        {
            LoadingSceneController.NavigateTo("LevelsScene");
        }
        else
        {
            Application.LoadLevel("StoryScene");
        }
    }
}
