/*
 * Plays audio clips picked from comma-separated index lists, first the intro entries and then the
 * main ones. Entries play either in order or at random, and each new entry starts once the
 * previous one's duration has elapsed. An entry containing a dot is read as a pause in seconds
 * instead of a clip index.
 */
using UnityEngine;

public class MusicChain : MonoBehaviour {
	public AudioClip[]	audioClips;
	public string		introSequence;
	public string		mainSequence;
	private string[]	introStringArray;
	private string[]	mainStringArray;
	private string[]	totalStringArray;
	private float		audioTimer		= 0.0f;
	private float		timerOffset		= 0.0f;
	private int			currentClip		= 0;
	public bool			playInSequence	= true;
	public bool			doesSequenceLoop= true;

	void Start(){
		if(introSequence.Length > 0){
			introStringArray	= introSequence.Split(',');
		} else {
			introStringArray = new string[0];
		}
		
		mainStringArray		= mainSequence.Split(',');
		totalStringArray	= new string[introStringArray.Length + mainStringArray.Length];
		
		introStringArray.CopyTo(totalStringArray, 0);
		mainStringArray.CopyTo(totalStringArray, introStringArray.Length);
	}

	// Update is called once per frame
	void Update () {
		// Fires once the previous entry's duration, counted from the moment it started, has
		// passed.
		if(audioTimer + timerOffset < Time.time){
			// With no intro in random mode, every step picks any entry at random.
			if(!playInSequence && introStringArray.Length == 0)
				currentClip			= Random.Range(0, totalStringArray.Length);
			if(totalStringArray[currentClip].Contains(".")){
				timerOffset = System.Convert.ToSingle(totalStringArray[currentClip], System.Globalization.CultureInfo.InvariantCulture);
			}else{
				audio.clip = audioClips[System.Convert.ToInt32(totalStringArray[currentClip])];
				timerOffset =  audio.clip.length;
				audio.Play();
			}

			if(playInSequence){
				if(totalStringArray.Length > currentClip + 1){
					currentClip++;
				}else if(doesSequenceLoop){
					// Looping restarts at the first main entry, so the intro plays only once.
					currentClip = introStringArray.Length;
				}else{
					enabled = false;
				}
			}else{
				if(currentClip < introStringArray.Length - 1)
					currentClip++;
				else{
					// In random mode, after the intro has played in order, each next entry is
					// drawn from the main part only; the integer Random.Range excludes its upper
					// bound.
					currentClip	= Random.Range(introStringArray.Length, totalStringArray.Length);
				}
			}
			audioTimer	= Time.time;
		}
	}
}
