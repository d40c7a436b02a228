using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the average frames per second over each updateInterval, coloured red below 10, yellow
/// below 30 and green otherwise.
/// </summary>
public class HUDFPS : MonoBehaviour
{
   public Text textToDsipalyFrames;
   public float updateInterval = 0.5f;

   private float accum = 0; // FPS accumulated over the interval
   private int frames = 0; // Frames drawn over the interval
   private float timeleft; // // Left time for current interval

   void Start()
   {
      if (textToDsipalyFrames == null)
      {
         Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
         enabled = false;
         return;
      }

      timeleft = updateInterval;
   }

   void Update()
   {
      // On unscaled time, so the interval still ends while the game is paused.
      timeleft -= Time.unscaledDeltaTime;
      // Adds the instantaneous rate scaled by timeScale, so the reading drops to 0 while the game
      // is paused.
      accum += Time.timeScale / Time.unscaledDeltaTime;
      ++frames;

      // Interval ended - update GUI text and start new interval
      if (timeleft <= 0.0)
      {
         // display two fractional digits (f2 format)
         float fps = accum / frames;
         string format = String.Format("{0:F2} FPS", fps);
         textToDsipalyFrames.text = format;

         if (fps < 10)
            textToDsipalyFrames.color = Color.red;
         else if (fps < 30)
            textToDsipalyFrames.color = Color.yellow;
         else
            textToDsipalyFrames.color = Color.green;

         timeleft = updateInterval;
         accum = 0.0F;
         frames = 0;
      }
   }
}
