/*
 * Shows the level score, a fill bar and star markers, plus small lights that run along the bar.
 * Init places two star markers along the bar from the star thresholds. SetCounter updates the
 * text, the bar fill and the stars reached. Update starts and moves the lights once the fill drops
 * below 0.85, that is, above 15% of maxScore. lightsSpeeds holds one speed per light, and zero
 * means the light is idle.
 */
using UnityEngine;

public class PointsCounterManager : MonoBehaviour {
	public UILabel counter;
	public UISprite line;
	public UISprite[] lights;
	public GameObject[] stars;
	
	[HideInInspector]
	public int maxScore = 0;
	
	[HideInInspector]
	public int star1 = 0;
	[HideInInspector]
	public int star2 = 0;
	[HideInInspector]
	public int star3 = 0;
	
	[HideInInspector]
	public int currentStars = 0;
	
	float lastLightStart = 0.0f;
	
	public float[] lightsSpeeds;	
	float minSpeed = 40;
	float maxSpeed = 90;
	float minSize = 0.6f;
	float maxSize = 1.8f;
	
	float lightStartMinDelta = 0.7f;
	
	void Start () {
		GameLevelController.Instance.pointsCounter = this;	
		
		lastLightStart = Time.realtimeSinceStartup;
		lightsSpeeds = new float[lights.Length];
	}
	
	public void Init() {
		counter.text = GameLevelController.Instance.levelScores.ToString();
		
		NGUITools.SetActive(stars[1], false);
		NGUITools.SetActive(stars[2], false);
		
		// Maps a score onto the bar, with star3 at the full width and the bar centred on zero.
		// Width 400, star3 3000 and star1 1000 give 133.3 - 200, rounded to -67. Star2 2000 below
		// gives 266.7 - 200 - 60, rounded to 7.
		int star1positionX = Mathf.RoundToInt(((float)line.width/(float)star3)*star1 - line.width/2f);
		Vector3 star1pos = stars[0].transform.localPosition;
		UDebug.Log("star1positionX = "+star1positionX+" | star1pos = "+star1pos);
		star1pos.x = star1positionX;
		stars[0].transform.localPosition = star1pos;		
		
		int star2positionX = Mathf.RoundToInt(((float)line.width/(float)star3)*star2 - line.width/2f - line.width*0.15f);
		Vector3 star2pos = stars[1].transform.localPosition;
		UDebug.Log("star2positionX = "+star2positionX+" | star2pos = "+star2pos);
		star2pos.x = star2positionX;
		stars[1].transform.localPosition = star2pos;		
	}
	
	public void SetCounter(int points) {
		counter.text = points.ToString();
		// The fill runs opposite to the score: 1000 points of a 5000 maxScore gives 0.8.
		line.fillAmount = 1.0f - (float)points/(float)maxScore;
		
		// Each threshold must be strictly exceeded, and currentStars keeps each step from running
		// twice.
		if (points > star1 && currentStars < 1) {
			if (stars[0].activeInHierarchy) {
				NGUITools.SetActive(stars[0], false);
			}
			if (!stars[1].activeInHierarchy) {
				NGUITools.SetActive(stars[1], true);
			}
			currentStars = 1;
		}
		if (points > star2 && currentStars < 2) {
			if (stars[1].activeInHierarchy) {
				NGUITools.SetActive(stars[0], false);
				NGUITools.SetActive(stars[1], false);
				NGUITools.SetActive(stars[2], true);
			}
			currentStars = 2;
		}
		if (points > star3 && currentStars < 3) {
			currentStars = 3;
		}
	}
	
	void Update() {
		if (line.fillAmount < 0.85f) {
			for(int s=0;s<lights.Length;s++) {
				if (lightsSpeeds[s] > 0.0f) {
					MoveLight(s);
				} else if (Time.realtimeSinceStartup - lastLightStart >= lightStartMinDelta && Random.Range(1,60) > 50) {
					StartLight(s);
				}
			}
		}
	}
	
	void MoveLight(int id) {
		Vector3 lightPos = lights[id].transform.localPosition + new Vector3(lightsSpeeds[id]*GameController.Instance.dialogsMulty, 0.0f, 0.0f)*Time.deltaTime;
		lights[id].transform.localPosition = lightPos;
		
		if (lightPos.x > line.width*0.5f - 10.0f*GameController.Instance.dialogsMulty) {
			lights[id].enabled = false;
			lightsSpeeds[id] = 0.0f;
		}
	}
	
	void StartLight(int id) {	
		lastLightStart = Time.realtimeSinceStartup;
		
		Vector3 startPoint = new Vector3(line.width*-0.5f + 10.0f*GameController.Instance.dialogsMulty, Random.Range(-5,5)*GameController.Instance.dialogsMulty, 0.0f);
		lightsSpeeds[id] = Random.Range(minSpeed, maxSpeed);
		
		// Faster lights come out smaller. Speed 90 gives 2.7 × 0.1 = 0.27 and speed 45 gives 2.7 ×
		// 0.6 = 1.62, before the random factor of 1 to 1.5. The width assigned below then grows
		// with speed relative to the height.
		float rSize = maxSize*1.5f*(1.1f-lightsSpeeds[id]/maxSpeed)*Random.Range(1.0f, 1.5f);
		float wBase = 20.0f*GameController.Instance.dialogsMulty*rSize;
		
		float hBase = lightsSpeeds[id]/(minSpeed+2.0f)*wBase;
		
		startPoint.y = startPoint.y / (rSize / minSize);
		
		lights[id].width = Mathf.RoundToInt(hBase);
		lights[id].height = Mathf.RoundToInt(wBase);
		lights[id].alpha = Random.Range(0.1f, 0.5f);
		if (Random.Range(1,50) > 40) {
			lights[id].alpha = 0.6f;
		}
		lights[id].transform.localPosition = startPoint;
		
		lights[id].enabled = true;
	}
}
