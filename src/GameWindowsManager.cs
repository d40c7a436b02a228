/*
 * Sets up the tutorial UI for the selected level when the scene loads. Awake checks the level
 * against each tutorial's level in turn. The matching window is shown with Time.timeScale set to
 * 0, which pauses scaled time. Every other window is removed, and in-game tutorial canvases not
 * kept for this level are destroyed. Each check is a separate if, so at most one window is shown
 * and all the others are cleaned up. Levels with no tutorial only get the cleanup and leave
 * timeScale untouched.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameWindowsManager : MonoBehaviour
{
   public WindowsWithResourceImages TutorialLevel1Window;
   public Canvas TutorialLevel1InGame;
   public Canvas TutorialLevel2InGame;
   public Canvas TutorialLevel3InGame;
   public WindowsWithResourceImages TutorialLevel3Window;
   public WindowsWithResourceImages TutorialLevel4Window;
   public Canvas TutorialLevel4InGame;
   public WindowsWithResourceImage TutorialLevel5Window;
   public WindowsWithResourceImages TutorialLevel8Window;
   public WindowsWithResourceImage TutorialLevel12Window;
   public WindowsWithResourceImages TutorialLevel14Window;
   public WindowsWithResourceImage TutorialLevel16Window;
   public WindowsWithResourceImage TutorialLevel21Window;
   public WindowsWithResourceImage TutorialLevel24Window;
   public WindowsWithResourceImage TutorialLevel26Window;
   public WindowsWithResourceImage TutorialLevel29Window;
   public WindowsWithResourceImage TutorialLevel32Window;
   public WindowsWithResourceImage TutorialLevel35Window;

   /// <summary>
   /// Awake runs before the scene's Start calls, so the pause is already in place before the first
   /// frame updates.
   /// </summary>
   private void Awake()
   {
      int levelNumber = GameSceneController.SelectedLevel;
      // Level 1 keeps its in-game canvas alongside the window.
      if (levelNumber == 1)
      {
         Time.timeScale = 0f;
         TutorialLevel1Window.Show();
      }
      else
      {
         TutorialLevel1Window.Remove();
         Destroy(TutorialLevel1InGame.gameObject);
      }

      // Level 2 keeps the TutorialLevel3InGame canvas and does not pause. Level 3 below likewise
      // keeps TutorialLevel2InGame, and every other level destroys both canvases.
      if (levelNumber == 2)
      {
         //nothing to do, only show just the window
      }
      else
      {
         Destroy(TutorialLevel3InGame.gameObject);
      }

      if (levelNumber == 3)
      {
         //nothing to do, only show just the window
      }
      else
      {
         Destroy(TutorialLevel2InGame.gameObject);
      }

      // Window fields run one level behind the level that shows them. TutorialLevel3Window shows
      // on level 4, TutorialLevel4Window (with its canvas) on level 5, TutorialLevel5Window on
      // level 6 and TutorialLevel8Window on level 9. From level 12 on, each field name matches its
      // level.
      if (levelNumber == 4)
      {
         Time.timeScale = 0f;
         TutorialLevel3Window.Show();
      }
      else
      {
         TutorialLevel3Window.Remove();
      }

      if (levelNumber == 5)
      {
         Time.timeScale = 0f;
         TutorialLevel4Window.Show();
      }
      else
      {
         TutorialLevel4Window.Remove();
         Destroy(TutorialLevel4InGame.gameObject);
      }

      if (levelNumber == 6)
      {
         Time.timeScale = 0f;
         TutorialLevel5Window.Show();
      }
      else
      {
         TutorialLevel5Window.Remove();
      }

      if (levelNumber == 9)
      {
         Time.timeScale = 0f;
         TutorialLevel8Window.Show();
      }
      else
      {
         TutorialLevel8Window.Remove();
      }

      if (levelNumber == 12)
      {
         Time.timeScale = 0f;
         TutorialLevel12Window.Show();
      }
      else
      {
         TutorialLevel12Window.Remove();
      }

      if (levelNumber == 14)
      {
         Time.timeScale = 0f;
         TutorialLevel14Window.Show();
      }
      else
      {
         TutorialLevel14Window.Remove();
      }

      if (levelNumber == 16)
      {
         Time.timeScale = 0f;
         TutorialLevel16Window.Show();
      }
      else
      {
         TutorialLevel16Window.Remove();
      }

      if (levelNumber == 21)
      {
         Time.timeScale = 0f;
         TutorialLevel21Window.Show();
      }
      else
      {
         TutorialLevel21Window.Remove();
      }

      if (levelNumber == 24)
      {
         Time.timeScale = 0f;
         TutorialLevel24Window.Show();
      }
      else
      {
         TutorialLevel24Window.Remove();
      }

      if (levelNumber == 26)
      {
         Time.timeScale = 0f;
         TutorialLevel26Window.Show();
      }
      else
      {
         TutorialLevel26Window.Remove();
      }

      if (levelNumber == 29)
      {
         Time.timeScale = 0f;
         TutorialLevel29Window.Show();
      }
      else
      {
         TutorialLevel29Window.Remove();
      }

      if (levelNumber == 32)
      {
         Time.timeScale = 0f;
         TutorialLevel32Window.Show();
      }
      else
      {
         TutorialLevel32Window.Remove();
      }

      if (levelNumber == 35)
      {
         Time.timeScale = 0f;
         TutorialLevel35Window.Show();
      }
      else
      {
         TutorialLevel35Window.Remove();
      }
   }
}
