/*
 * Plays the intro movie and its audio, then loads the main menu. A file named "no_movie" in the
 * working directory, a missing movie texture, or a click, Escape or Space press skips straight to
 * the main menu. Otherwise playback starts after one second and the menu loads after a fixed
 * 52-second wait.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using GarroTix.Achievements;
using Game.Model.DLC;

public class IntroMoviePlayer : MonoBehaviour 
{
	MovieTexture movie;
	
	void Start ()
	{
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.showCursor = false;


        // File.Exists resolves a relative path against the process working directory, so the file
        // must sit there to skip the movie.
        if (File.Exists("no_movie"))
        {
            Debug.LW("Skipping the movie as there exist no_movie file !");
            LoadNextLevel();		
            return;
        }
	    StartCoroutine(Splash());
    }
	
	void Update ()
	{
		if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Space))
        {
			// Stopping the coroutines first keeps Splash from calling LoadNextLevel a second time
			// after the skip.
			StopAllCoroutines();
			if (movie != null)
			{
				movie.Stop();
			}
			audio.Stop();
			LoadNextLevel();
		}
	}
	
	public IEnumerator Splash()
	{
		// The movie comes from the renderer's main texture; if it is not a MovieTexture, the
		// as-cast yields null and the branch below loads the menu.
		movie = renderer.material.mainTexture as MovieTexture;
		
		if (movie == null)
		{
			Debug.LogError("Movie is null !");
			LoadNextLevel();	
			yield break;
		}
		
		yield return new WaitForSeconds(1f);

		movie.Play();
		audio.Play();

		// The wait is fixed and does not depend on the movie's actual length.
		yield return new WaitForSeconds(52);
		
		movie.Stop();
		audio.Stop();
		
		LoadNextLevel();
    }
	
	private void LoadNextLevel()
	{
        Scenes.LoadLevelWithEmpty(Scenes.MainMenu);
	}
}
