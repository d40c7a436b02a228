/*
 * Sends named analytics events to Unity Analytics and, once the Facebook SDK is initialized, to
 * Facebook app events under the same name with the same parameters. LogCustomEvent names the event
 * after its enum value and adds the local user's id to the parameters. LogLevelCompletedEvent
 * builds one event per level from the result figures.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.Analytics;
using Facebook.Unity;

public static class CustomEventsLogger
{
   public enum CustomEventType
   {
      Level,
      ResetTheGame,
      Authentication,
      StoryScene,
      PlayTheGameEasy,
      PlayTheGameNormal,
      ChangedFromNormalToEasy,
      WindowView,
      ShareVideo,
      Leaderboard,
      PiracyDectected,
      Exception
   }

   public static void LogCustomEvent(CustomEventType customEventType, Dictionary<string, object> parameters)
   {
      if (Social.localUser != null)
      {
         // This adds to the caller's dictionary. The dictionary must not already hold "userId", or
         // Add throws before anything is sent.
         parameters.Add("userId", Social.localUser != null ? Social.localUser.id : string.Empty);
      }
      // Failures from either service are swallowed. If Unity Analytics throws, Facebook is not
      // called.
      try
      {
         Analytics.CustomEvent(customEventType.ToString(), parameters);
         if (FB.IsInitialized)
         {
            FB.LogAppEvent(customEventType.ToString(), null, parameters);
         }
      }
      catch (Exception)
      {
      }
   }

   public static void LogLevelCompletedEvent(int numberOfStars, float playerLandCoverage, float playerScore, float playerBestLandCoverage,
      float playerBestScore, GameResult gameResult, int levelNumber, int numberOfTries)
   {
      var parameters = new Dictionary<string, object>()
      {
         {"levelNumber", levelNumber},
         {"numberOfStars", numberOfStars},
         {"landCoverage", playerLandCoverage},
         {"bestLandCoverage", playerBestLandCoverage},
         {"score", playerScore},
         {"bestScore", playerBestScore},
         {"gameResult", gameResult.ToString()},
         {"appVersion", Application.version},
         {"LevelDifficulty", GameSceneController.IsLevelDifficultySetToEasy ? "Easy": "Normal"},
         {"numberOfTries", numberOfTries}
      };
      // The event name joins the enum name and the level number, so level 7 gives "Level7". Here
      // no userId is added and no exception is caught.
      Analytics.CustomEvent(CustomEventType.Level + levelNumber.ToString(), parameters);
      if (FB.IsInitialized)
      {
         FB.LogAppEvent(CustomEventType.Level + levelNumber.ToString(), null, parameters);
      }
   }
}
