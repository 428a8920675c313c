/*
 * Runs one level's session. Start resets shared GameManager and Preferences state, finds the
 * dialog objects and starts a countdown. Update then checks the score against the level threshold,
 * the remaining time and the death flag on each frame. Winning, losing and pausing each set
 * gameStatus and call showDialog, which hides the texts that don't apply, slides the dialog box in
 * and freezes time and audio once the slide ends. The button handlers resume, replay, return to
 * the menu or load the next level. Unlocked progress is kept in PlayerPrefs under "trackcounter".
 */
using UnityEngine;
using System.Collections;

public class Controller : MonoBehaviour
{
	/// <summary>
	/// Set once the remaining time drops under 30, so the fuel warning sound starts only once per
	/// level.
	/// </summary>
	private bool isFuelReserve;
	public GameObject[] cameraArray;
	private GameObject dialogBox;
	private GameObject gameOverText;
	private GameObject winText;
	private GameObject pauseText;
	private GameObject nextLevelBtn;
	private GameObject resumeBtnObj;
	private GameObject helpDialog1;
	private GameObject helpScreen;
	public GameObject loadingBar;
	public GameObject loadingBG;
	public GameObject pauseBtn;
	public GameObject attackBtn;
	/// <summary>
	/// Level time at which the countdown began; Update subtracts it from the current level time.
	/// </summary>
	private float initialTime;
	private float timerTime;
	private float lapTime;
	private float seconds;
	private float fraction;
	private string gameStatus;
	/// <summary>
	/// Keeps Update from calling gameWin again after the score first reaches the threshold.
	/// </summary>
	private bool isFirstTime;
	/// <summary>
	/// Cleared after the death-triggered game over so that branch runs once.
	/// </summary>
	public bool isonetime = true;
    public GameObject circle;
    public GameObject Attackbtn;
    public GameObject player;
    public GameObject choor;

	void Start()
	{

		Preferences.Instance.Score = 0;
		Time.timeScale = 1;
		AudioListener.pause = false;
		GameManager.Instance.currentCamera = 1;
		GameManager.Instance.countingStatus = false;
		GameManager.Instance.pauseStatus = false;
		GameManager.Instance.gameoverStatus = false;
		GameManager.Instance.startTimer = false;
		GameManager.Instance.numBoxes = 0;
		dialogBox = GameObject.Find("DialogBox");
		gameOverText = GameObject.Find("GameOverText");
		resumeBtnObj = GameObject.Find("ResumeBtn");
		winText = GameObject.Find("WinText");
		pauseText = GameObject.Find("PauseText");
		helpDialog1 = GameObject.Find("HelpDialog1");
		nextLevelBtn = GameObject.Find("NextButton");
		helpScreen = GameObject.Find("HelpScreen");
		lapTime = 120;
		timerTime = 30;
		isFuelReserve = false;
		// Parks the dialog box off to the left; showDialog tweens it to (0,0,1) and resumeBtn back
		// to x = -8.
		dialogBox.transform.localPosition = new Vector3(-8, 0, 6);
		
	
			GameManager.Instance.startTimer = true;
			initialTime = Time.timeSinceLevelLoad;
			GameManager.Instance.countingStatus = true;
		
        GameManager.Instance.Death = false;
        GameManager.Instance.attackState = false;
		Time.timeScale = 1;
        circle.SetActive(true);
        Attackbtn.SetActive(true);
        player.SetActive(true);
        choor.SetActive(true);
	}
	
	void Update()
	{
        if (Preferences.Instance.Score >= GameManager.Instance.levelscoreThreshold && !isFirstTime) {
            Debug.Log ("**************************" + GameManager.Instance.currentLevel);
            isFirstTime = true;
            gameWin ();
        }
	    // gameOver clears countingStatus, so this and the death branch stop firing after the first
	    // game over.
	    if (timerTime < 1 && GameManager.Instance.countingStatus) {
            gameOver();
            GameObject.Find("FuelSound").audio.Stop();
        }
		// Because this is an if/else-if chain, a frame that handles death skips that frame's timer
		// update.
		if(GameManager.Instance.Death && isonetime && GameManager.Instance.countingStatus)
		{
		 	gameOver();
            GameObject.Find("FuelSound").audio.Stop();
			GameManager.Instance.Death = false;
           
			isonetime = false;
			Debug.Log("inside the game**************************************************");
        }
		else if (GameManager.Instance.startTimer && !GameManager.Instance.pauseStatus) {

			// Remaining time is computed from elapsed time and lapTime: with lapTime 120 and 45
			// seconds since initialTime, timerTime is |45 - 120| = 75.
			timerTime = Mathf.Abs (Time.timeSinceLevelLoad - initialTime - lapTime);

		
			fraction = (timerTime*1000)%100;
			seconds = timerTime%600;	
			string Clock = string.Format("{0:00}:{1:00}",seconds,fraction);
			// The time bar's width equals the remaining time in sprite units, at a fixed height of
			// 14.
			GameObject.Find("TimeBar").GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(timerTime,14);
			
			if(timerTime < 30 && !isFuelReserve) {
				isFuelReserve = true;
				GameObject.Find("FuelSound").audio.Play();
			} 
		}
	}
	
	/// <summary>
	/// Slides the help screen off and unpauses. In mode 1 it starts the timer and hides Boxes.
	/// Otherwise it shows HelpDialog1 after one second and moves it up again two seconds later.
	/// </summary>
	private IEnumerator hideHelpScreen()
	{
		animateDialog(helpScreen, new Vector3(-8.7f, 0, 2));
		GameManager.Instance.pauseStatus = false;
				if(GameManager.Instance.selectedMode == 1)
				{ 
					GameManager.Instance.startTimer = true;
					GameObject.Find ("Boxes").SetActive(false);
				}
				else
				{
		yield return new WaitForSeconds(1);
		animateDialog(helpDialog1, new Vector3(0, 0.93f, 6));
		yield return new WaitForSeconds(2);
		animateDialog(helpDialog1, new Vector3(0, 2.6f, 6));
				}
	}
	
	/// <summary>
	/// Acts only while neither paused nor over. pauseStatus is then false, so toggling makes it
	/// true before pauseGame shows the dialog. An ad is shown unless the remove-ads flag is stored
	/// true.
	/// </summary>
	private void pauseButton()
	{
		if(!isGamePaused())
		{
			GameManager.Instance.pauseStatus = !GameManager.Instance.pauseStatus;
			pauseGame();
			
			if(!PlayerPrefsX.GetBool ("cts_unlock_remove_ads"))
			{	ConsoliAds.Instance.ShowAd(2);	}
			
		}
	}
	
	private void gameOver()
	{
			GameManager.Instance.startTimer = false;
			GameManager.Instance.gameoverStatus = true;
			GameManager.Instance.countingStatus = false;
			gameStatus = "gameover";	
			GameObject.Find("gameoversound").audio.Play();
			showDialog();
		
		if(!PlayerPrefsX.GetBool ("cts_unlock_remove_ads"))
		{	ConsoliAds.Instance.ShowAd(3);	}
		
	}
	
	public void gameWin()
	{
		Debug.Log("GameWin");
        StartCoroutine(wait());
		GameManager.Instance.startTimer = false;
		GameManager.Instance.countingStatus = false;
		gameStatus = "win";
		GameManager.Instance.gameoverStatus = true;
		GameObject.Find("wingamesound").audio.Play();
		
		// The level advances before the dialog opens, so showDialog checks the new number and
		// replayBtn must step back by one after a win.
		GameManager.Instance.currentLevel++;
		int counter = PlayerPrefs.GetInt("trackcounter",0);
		
		// Raises the stored unlock count by one, to at most 7, only when the new level passes it.
		// For example, counter 2 with the level becoming 3 stores 3.
		if(counter<7 && GameManager.Instance.currentLevel>counter)
		{
			counter++;
			PlayerPrefs.SetInt("trackcounter",counter);
		}
		
		showDialog();
		
		if(!PlayerPrefsX.GetBool ("cts_unlock_remove_ads"))
		{	ConsoliAds.Instance.ShowAd(4);	}
	}
	
	public void pauseGame()
	{
			GameManager.Instance.pauseStatus = true;
			gameStatus = "pause";
			showDialog();
	}
	/// <summary>
	/// The resume button stays visible only for pause, and the next-level button is hidden on a win
	/// only once the level is past 6.
	/// </summary>
	private void showDialog()
	{

        if (gameStatus == "gameover") {
            winText.SetActive (false);
            pauseText.SetActive (false);
            resumeBtnObj.SetActive (false);
            nextLevelBtn.SetActive (false);
        } else if (gameStatus == "win") {
            gameOverText.SetActive (false);
            pauseText.SetActive (false);
            resumeBtnObj.SetActive (false);
            if (GameManager.Instance.currentLevel > 6) {
                nextLevelBtn.SetActive (false);
            }
        } else if (gameStatus == "pause") {
            winText.SetActive (false);
            gameOverText.SetActive (false);
            nextLevelBtn.SetActive (false);
        }
	
		// stopEnvironment sets timeScale to 0 in the tween's completion callback, so the
		// half-second slide finishes before time freezes.
		iTween.MoveTo(dialogBox, iTween.Hash("position", new Vector3(0,0,1), "islocal", true, "easeType", iTween.EaseType.easeOutSine, "time", 0.5f, "onComplete", "stopEnvironment", "oncompletetarget", gameObject)); 
        circle.SetActive(false);
        Attackbtn.SetActive(false);
        player.SetActive(false);
        choor.SetActive(false);
	}
	
	private void resumeBtn()
	{
        GameManager.Instance.pauseStatus = false;
        circle.SetActive(true);
        Attackbtn.SetActive(true);
        player.SetActive(true);
        choor.SetActive(true);
		Time.timeScale = 1;
		AudioListener.pause = false;
        // After sliding out, resetFinalDialog reactivates the texts hidden by showDialog so the
        // next status starts from a full set.
        iTween.MoveTo(dialogBox, iTween.Hash("position", new Vector3(-8, dialogBox.transform.localPosition.y, dialogBox.transform.localPosition.z), "islocal", true, "easeType", iTween.EaseType.easeOutSine, "time", 0.5f, "onComplete", "resetFinalDialog", "oncompletetarget", gameObject));
	}
	
	private void mainMenuBtn()
	{
		Time.timeScale = 1;
		Application.LoadLevel (0);
	}
	
	private void replayBtn()
	{
		// Undoes gameWin's level increment so the reload replays the same level.
		if(gameStatus == "win") { GameManager.Instance.currentLevel--;	}
		Application.LoadLevel (Application.loadedLevel);
	}
	
	private void NextBtn()
	{
		dialogBox.SetActive(false);
		loadingBG.SetActive(true);
		// Shows the preview object named "LevelPre" plus the already advanced level number while
		// the loading bar fills.
		GameObject.Find("LevelPre" + GameManager.Instance.currentLevel).transform.localPosition = new Vector3(0, 0,1);
		StartCoroutine(LoadingWait(1));	
		StartCoroutine(NextScene());
	}
	
	private void resetFinalDialog()
	{
		winText.SetActive(true);
		gameOverText.SetActive(true);
		pauseText.SetActive(true);
		nextLevelBtn.SetActive(true);
	}
	
	private void rateGame()
	{
		Application.OpenURL(ConsoliAds.Instance.RateUsURL());
	}
	
	public bool isGamePaused()
	{
		if(GameManager.Instance.pauseStatus || GameManager.Instance.gameoverStatus) { return true;	}
		return false;
	}
	
	/// <summary>
	/// Hides box "Box"+num and counts it. On the third box the count resets, HelpDialog2 shows for
	/// two seconds, and the countdown restarts from now.
	/// </summary>
	private IEnumerator loadBoxes(int num)
	{
		Debug.Log("Box number " + num);
			GameObject.Find("Box"+ num).SetActive (false);
			GameManager.Instance.numBoxes++;
		GameObject.Find("BoxSound").audio.Play();
			
		if(GameManager.Instance.numBoxes == 3)
		{
			 GameManager.Instance.numBoxes = 0;
			animateDialog (GameObject.Find ("HelpDialog2"), new Vector3(0,0.93f,6));
			yield return new WaitForSeconds(2);
			animateDialog (GameObject.Find ("HelpDialog2"), new Vector3(0,2.6f,6));
			GameManager.Instance.startTimer = true;
			initialTime = Time.timeSinceLevelLoad;
			GameManager.Instance.countingStatus = true;
		}
	}
	
	private void showNotification(GameObject gameObj)
	{
		animateDialog (gameObj, new Vector3(0,0, 6));
	}
	
	private void animateDialog(GameObject gameObj, Vector3 points)
	{
		
		iTween.MoveTo(gameObj, iTween.Hash("position", points, "islocal", true, "easeType", iTween.EaseType.easeOutSine, "time", 0.5f));
	}
	 
	private void stopEnvironment()
	{
		Debug.Log("Stop Environment called!");
		Time.timeScale = 0;
		AudioListener.pause = true;
	}
	
	private void resumeEnvironment()
	{
		Time.timeScale = 1;
		AudioListener.pause = false;
		GameManager.Instance.attackState = false;
	}
	
	private void levelMapIndicator()
	{
		GameManager.Instance.ZoomInOutModifier(GameObject.Find("Pin"),0.5f,40,1f,40);
	}
	
	/// <summary>
	/// Each step waits 0.05 s, sets the bar width to i and chains a new coroutine with i + 3 while
	/// i stays under 222. Starting at 1, the widths run 1, 4, … 220 over 74 steps, about 3.7 s,
	/// which ends inside NextScene's 5 s wait.
	/// </summary>
	public IEnumerator LoadingWait(int i)
	{
		yield return new WaitForSeconds(0.05f);
		loadingBar.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(i,20);
		i +=3;
		if(i < 222)	{	StartCoroutine(LoadingWait(i));	}	
	}
	
	public IEnumerator NextScene()
	{
		// WaitForSeconds uses scaled time, and showDialog's callback froze it at 0, so the scale
		// is restored before waiting. The scene reloaded is the current one, with currentLevel
		// already advanced.
		Time.timeScale = 1;
		yield return new WaitForSeconds(5);
		Debug.Log("Next Scene Called !");
		Application.LoadLevel(Application.loadedLevel);
	}
    private IEnumerator wait()
    {
        yield return new WaitForSeconds(1);
    }
	
}
