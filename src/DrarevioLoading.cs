/*
 * Shows a splash logo that fades in, then loads the next scene additively in the background, then
 * fades the logo and background out and destroys itself. A launch counter in PlayerPrefs picks the
 * scene. Awake reads the count before Start increments it, so with displayIntroSceneAfterXLaunch =
 * 3 launches one to three see 0, 1, 2 and load the main game, and the fourth sees 3 and loads the
 * intro.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DrarevioLoading : MonoBehaviour
{

[SerializeField] [Header("Settings")]
public int displayIntroSceneAfterXLaunch;

[SerializeField] [Header("Touch and I break your legs")]
public RawImage back;
public Image mainLogo;

private AsyncOperation asyncOp;
private bool startedFadeOut = false;


[Space(10f)]
int SceneToLoadIndex = 1;
int MainGameSceneIndex = 2;
int IntroSceneIndex = 1;


float duration = 1.5f;


void Awake() {
	if (getlaunchCount() >= displayIntroSceneAfterXLaunch) {
		SceneToLoadIndex = IntroSceneIndex;
	} else {
		SceneToLoadIndex = MainGameSceneIndex;
	}
	checkScreenRotation();
}

private void Start() {
	launchCountIncrement();
	StartCoroutine(startFade(true));
	checkScreenRotation();
}

/* Le nom de cette clé n'est pas bon */
void launchCountIncrement() {
	PlayerPrefs.SetInt("MMUSIA_PreHomeCount", getlaunchCount() + 1);
	PlayerPrefs.Save();

}

int getlaunchCount() {
	return PlayerPrefs.GetInt("MMUSIA_PreHomeCount" , 0);
}

private void Update() {
	// startedFadeOut makes the fade-out start only once after loading finishes.
	if (asyncOp != null && asyncOp.isDone && !startedFadeOut) {
		startedFadeOut = true;
		StartCoroutine(startFade(false));
	}
}

/// <summary>
/// Alpha goes from 0 to 1 on fade-in and from 1 to 0 on fade-out over duration (1.5 s). The
/// background changes only on fade-out. When a fade-in ends, the async load starts; when a fade-out
/// ends, this object is destroyed.
/// </summary>
public IEnumerator startFade(bool fadeIn) {
	float timeStart = Time.time ;
	while (Time.time < timeStart + duration) {
		float percent = (Time.time - timeStart) / duration;
		float fade = fadeIn ? percent : 1f - percent; // détermine l'alpha
		if (!fadeIn) {
			back.color = new Color(1f, 1f, 1f, fade);
		}
		mainLogo.color = new Color(1f, 1f, 1f, fade);
		yield return null;
	}
	if (fadeIn) {
		asyncOp = Application.LoadLevelAdditiveAsync(SceneToLoadIndex);
	} else {
		Destroy(gameObject);
	}
}

public void checkScreenRotation() {

}
}
