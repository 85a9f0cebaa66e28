/*
 * Generates an endless vertical level under a rising camera: two background tiles leapfrog each
 * other, and a fixed ring of traps is filled once, then recycled by moving the lowest trap above
 * the topmost. trapExtras positions each trap and chooses which TrapController set-up calls it
 * gets, from the counters in counterData. Backgrounds move every frame, but traps move only while
 * the game state is Active. CountTraps and the continue pair GetContinueCounterData and
 * SetCounterData feed the same counters.
 */
using UnityEngine;
using System.Collections;

public class LevelController : MonoBehaviour {

	public Transform background;
	public Transform backgroundSquare;

	public Transform trap;
	
	/// <summary>
	/// Stages are scanned from the last entry down, so offsets must ascend; each offset is compared
	/// with counterData.tps.
	/// </summary>
	public HoleData[] holeData = new HoleData[1];
	
	[System.Serializable]
	public struct HoleData{
		public int offset;
		public int minSize;
		public int maxSize;
	}

	public float firstHoleOffset = 50f;
	public float defaultHoleDistance = 50;
	
	public float doubleHolesDistance = 50;
	public int doubleHolesMinDistance = 1;
	public int doubleHolesMaxDistance = 10;
	public float doubleHolesOffset = 10;
	
	public int applesMinDistance = 1;
	public int applesMaxDistance = 5;
	public float applesOffset = 5;
	
	public int palmsMinDistance = 1;
	public int palmsMaxDistance = 5;
	public float palmsOffset = 5;
	
	public int doubleHoleInterval;
	
	/// <summary>
	/// These are parallel arrays indexed by counterData.po and must be non-empty and equal in
	/// length. Offsets count non-garden placements, and the last offset grows by palmOffsetLoop
	/// each time its garden is passed.
	/// </summary>
	public int[] palmsOffsets;
	public int[] palmsIntervals;
	public int[] palmsNums;
	
	public int palmOffsetLoop = 100;
	
	public int applesInterval;
	public int palmsInterval;
	
	private float yPosStep = 51.2f;

	private Transform[] bgs = new Transform[2];

	private Transform CamObj;

	public int trapsNumber = 5;
	private Transform[] tps;
	public bool placeTraps = true;

	public struct CounterData {
		public int bgs;
		public int tps;
		public int po;
		public int poAll;
		public int palms;
		public bool isContinue;
		public int realTrapsCounter;
		/// <summary>
		/// Holds the palms of passed gardens. Subtracting it from realTrapsCounter gives the count
		/// that palmsOffsets uses, since garden palms never advance tps.
		/// </summary>
		public int palmsDiff;
	}

	CounterData counterData;

	private GlobalHelper globalHelper;

	private int minHoleSize = 2;
	private int maxHoleSize = 5;

	bool minmax = true;

	/// <summary>
	/// globalHelper must be set before CreateObjs, which reads isSquareScreen, and tps must be
	/// allocated before CreateTraps fills it.
	/// </summary>
	void Start () {

		initData ();

		tps = new Transform[trapsNumber];

		globalHelper = GlobalHelper.SharedInstance();

		CreateObjs();
		doubleHoleInterval = Random.Range(doubleHolesMinDistance, doubleHolesMaxDistance);
		applesInterval = Random.Range(applesMinDistance, applesMaxDistance);
		palmsInterval = Random.Range(palmsMinDistance, palmsMaxDistance);

		CamObj = globalHelper.MainCamera().transform;
	}

	public void Reset() {
		initData ();

		foreach(Transform t in transform) {
			Destroy(t.gameObject);
		}
		CreateObjs();
	}

	public void Restart() {
		initData ();

		ResetBackground();
		ResetTraps();
	}

	void initData() {
		counterData = new CounterData ();
		counterData.poAll = 1;

		minmax = true;
	}

	void CreateObjs() {
		CreateBackground();
		if (placeTraps) {
			CreateTraps ();
		}
	}

	/// <summary>
	/// Uses the stage with the highest offset not above tps: with offsets 0, 10 and 30 and tps 15,
	/// entry 1 is chosen. With no match, the sizes stay as they were.
	/// </summary>
	void GetMinMaxHoleSize() {
		if (!minmax) {
			return;
		}
		for (int i = holeData.Length-1; i >= 0; i--) {
			if (counterData.tps >= holeData[i].offset) {
				minHoleSize = holeData [i].minSize;
				maxHoleSize = holeData [i].maxSize;
				if (i >= holeData.Length-1) {
					minmax = false;
				}
				return;
			}
		}
	}

	void LateUpdate () {

		if(CamObj == null){
			CamObj = globalHelper.MainCamera().transform;
		}

		BackgroundManager ();
		if(globalHelper.gameState == GlobalHelper.GameStates.Active){
			LevelManager();
		}

	}

	/// <summary>
	/// With offsets 10 and 20 and counts 3 and 4, the first garden ends at realTrapsCounter 13 and
	/// palmsDiff becomes 3. The second garden then ends at 27.
	/// </summary>
	void GardensManager() {
		if(counterData.realTrapsCounter - counterData.palmsDiff >= palmsOffsets[counterData.po] + palmsNums[counterData.po]) {
			if (counterData.po == palmsOffsets.Length - 1) {
				palmsOffsets [counterData.po] += palmOffsetLoop;
			}
			counterData.palmsDiff += palmsNums [counterData.po];
			counterData.palms = 0;
			counterData.po = Mathf.Clamp (counterData.po + 1, 0, palmsOffsets.Length - 1);
			counterData.poAll++;
		}
	}

	void LevelManager() {
		GardensManager ();
		if (placeTraps) {
			TrapsManager ();
		}
	}

	/// <summary>
	/// Once the camera is more than a tile above the lower tile, that tile jumps above the upper
	/// one and the two swap, keeping bgs[0] lowest. Tiles at 0 and 51.2 with the camera at 51.3
	/// move the lower tile to 102.4.
	/// </summary>
	void BackgroundManager() {
		if (CamObj != null) {
			if(CamObj.position.y - bgs[0].position.y > yPosStep){
				counterData.bgs++;
				bgs[0].position = new Vector3(bgs[0].position.x,  (counterData.bgs+1)*yPosStep, bgs[0].position.z);
				Transform tmpBg = bgs[0];
				bgs[0] = bgs[1];
				bgs[1] = tmpBg;
			}
		}
	}

	void TrapsManager() {
		if (globalHelper.gameState != GlobalHelper.GameStates.Active) {
			return;
		}

		placeTrap ();
	}

	/// <summary>
	/// While the ring is filling, this places one trap per call in array order. Afterwards it
	/// recycles tps[0] once the camera is two thirds of a tile (about 34.13) above it, then rotates
	/// that trap to the last, topmost slot. At most one trap moves per frame.
	/// </summary>
	void placeTrap () {

		GetMinMaxHoleSize ();

		if (counterData.tps < trapsNumber) {
			tps [counterData.tps] = trapExtras (tps [counterData.tps]);
		} else if (CamObj.position.y - tps [0].position.y > yPosStep-yPosStep/3f) {
			
			// Here we don't need the @cameraY, because thetrap object will be place between @defaultHoleDistance
			// and @defaultHoleDistance*1.5f, which is less distance than the @cameraY
			tps [0] = trapExtras (tps [0]);

			Transform temp = tps[0];
			for (int i = 0; i < trapsNumber; i++) {
				if(i != trapsNumber-1){
					tps [i] = tps [i+1];
				}else{
					tps[i] = temp;
				}
			}

		}

	}

	/// <summary>
	/// arrIndex is the previously placed trap: the prior slot while filling, otherwise the last
	/// slot, which is still the topmost because placeTrap rotates afterwards.
	/// </summary>
	Transform trapExtras (Transform trap,float cameraY = 0f) {

		TrapController tc = trap.GetComponent<TrapController>();
		
		int arrIndex = trapsNumber-1;
		if (counterData.tps < trapsNumber && counterData.tps > 0) {
			arrIndex = counterData.tps-1;
		}

		if (((counterData.tps == 0) || (counterData.isContinue && counterData.tps != palmsOffsets [counterData.po]))) {
			trap.position = new Vector3 (trap.position.x, firstHoleOffset + CamObj.position.y, trap.position.z);
			// A continue returns at once with a plain rock. The first trap of a run goes on to the
			// checks below, which all skip tps 0.
			if (counterData.isContinue) {
				tc.InitRandomRock(minHoleSize, maxHoleSize);
				counterData.isContinue = false;
				counterData.tps++;
				return trap;
			}
		} else {
			// During a garden, tps stays at its start while palms counts up. With 3 palms, the
			// first is placed normally at the default distance, and the second and third get apple
			// calls, the third also receiving poAll; these two are spaced palmsIntervals[po].
			// Normal rocks then resume.
			if ((counterData.tps == palmsOffsets [counterData.po]) && counterData.palms < palmsNums [counterData.po]) {
				counterData.palms++;
				if (counterData.palms == 1) {

					tc.InitRandomPalms (false,0);

					if (counterData.isContinue) {
						counterData.isContinue = false;
						trap.position = new Vector3 (trap.position.x, firstHoleOffset + CamObj.position.y, trap.position.z);
					} else {
						trap.position = new Vector3 (trap.position.x, tps [arrIndex].position.y + defaultHoleDistance, trap.position.z);
					}

				} else if (counterData.palms == palmsNums[counterData.po]) {
					tc.InitRandomPalms(false, counterData.poAll);
					// Integer halving truncates, so an interval of 7 gives -3.
					tc.SetApplePosition (new Vector3(0,-(palmsIntervals [counterData.po]/2),0));
					tc.InitRandomAppleAtRange(new Vector2(5,0));
					trap.position = new Vector3 (trap.position.x, tps [arrIndex].position.y + palmsIntervals [counterData.po], trap.position.z);
				} else {
					tc.InitRandomPalms (true, 0);
					tc.SetApplePosition (new Vector3(0,-(palmsIntervals [counterData.po]/2),0));
					tc.InitRandomAppleAtRange(new Vector2(5,0));
					trap.position = new Vector3 (trap.position.x, tps [arrIndex].position.y + palmsIntervals [counterData.po], trap.position.z);
				}
				return trap;
			} else {
				trap.position = new Vector3 (trap.position.x, tps [arrIndex].position.y + defaultHoleDistance, trap.position.z);

			}
		}
		
		

		// A new interval is rolled every doubleHolesMaxDistance placements, and the placing check
		// uses >. With offset 10 and a roll of 4, the double comes at tps 14, and 1000 then blocks
		// further doubles until the next roll.
		if(counterData.tps >= doubleHolesOffset && (counterData.tps - doubleHolesOffset) % doubleHolesMaxDistance == 0f && counterData.tps != 0){
			doubleHoleInterval = Random.Range(doubleHolesMinDistance, doubleHolesMaxDistance);	
		}

		float offsetWithHole;
		if(counterData.tps > doubleHolesOffset && (counterData.tps - doubleHolesOffset) % doubleHoleInterval == 0f && counterData.tps != 0){
			tc.InitRandomRock2x(minHoleSize, maxHoleSize);
			offsetWithHole = doubleHolesDistance;
			doubleHoleInterval = 1000;
		}else{
			tc.InitRandomRock(minHoleSize, maxHoleSize);
			offsetWithHole = defaultHoleDistance;
		}

		if(counterData.tps > applesOffset && (counterData.tps - applesOffset) % applesMaxDistance == 0f && counterData.tps != 0){
			applesInterval = Random.Range(applesMinDistance, applesMaxDistance);
		}
		if(counterData.tps > applesOffset && (counterData.tps - applesOffset) % applesInterval == 0f && counterData.tps != 0){
			// Re-placing with offsetWithHole widens the gap for a double. The apple offset passed
			// is minus half the gap, for example -25 for a gap of 50.
			trap.position = new Vector3(trap.position.x, tps[arrIndex].position.y+offsetWithHole, trap.position.z);
			tc.SetApplePosition(new Vector3(0,-(offsetWithHole/2f),0));
			tc.InitRandomApple();
			applesInterval = 1000;
		}

		if(counterData.tps > palmsOffset && (counterData.tps - palmsOffset) % palmsMaxDistance == 0f && counterData.tps != 0){
			palmsInterval = Random.Range(palmsMinDistance, palmsMaxDistance);
		}
		if(counterData.tps > palmsOffset && (counterData.tps - palmsOffset) % palmsInterval == 0f && counterData.tps != 0){
			trap.position = new Vector3(trap.position.x, tps[arrIndex].position.y+offsetWithHole, trap.position.z);
			tc.SetPalmPosition(new Vector3(0,-(offsetWithHole/2f),0));
			tc.InitRandomPalm();
			palmsInterval = 1000;
		}

		counterData.tps++;

		return trap;
	}


	void CreateBackground() {

		float currentY = 0;
		for(int i = 0; i < bgs.Length; i++){
			Transform bg = background;
			if(globalHelper.isSquareScreen){
				bg = backgroundSquare; 
			}
			
			bgs[i] = Instantiate(bg, new Vector3(bg.position.x, currentY, bg.position.z), bg.rotation);
			bgs[i].parent = transform;
			currentY += yPosStep;
		}
	}

	void ResetBackground() {

		float currentY = 0;
		foreach(Transform i in bgs){
			i.position = new Vector3(background.position.x, currentY, background.position.z);
			currentY += yPosStep;
		}
	}

	void CreateTraps() {
		for (int i = 0; i < trapsNumber; i++) {
			CreateTrapAtIndex(i);
		}
	}

	/// <summary>
	/// With tps back at 0, placeTrap then refills the ring one trap per frame.
	/// </summary>
	void ResetTraps() {
		foreach (Transform t in tps) {
			if (t != null) {
				t.position = new Vector3 (trap.position.x, trap.position.y-100, background.position.z);
				t.gameObject.SetActive(true);
			}
		}
	}

	void CreateTrapAtIndex(int i) {
		tps [i] = Instantiate(trap, trap.position, trap.rotation);
		tps [i].parent = transform;
		tps [i].gameObject.SetActive (true);
	}

	IEnumerator CreateTrapsDelayed() {
		for (int i = 0; i < trapsNumber; i++) {
			tps [i] = Instantiate(trap, trap.position, trap.rotation);
			tps [i].parent = transform;
			tps [i].gameObject.SetActive (true);
			yield return null;
		}
	}

	public void HideTraps() {
		for (int i = 0; i < trapsNumber; i++) {
			if (tps [i] != null) {
				tps [i].gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// ScoreCount sends this upward when the player leaves a trap's trigger.
	/// </summary>
	public void CountTraps() {
		counterData.realTrapsCounter ++;
	}

	/// <summary>
	/// If the player stopped inside a garden, tps and realTrapsCounter rewind to its start so the
	/// garden is placed again; otherwise tps resumes at the non-garden count. With offset 10, 3
	/// palms and palmsDiff 0, realTrapsCounter 11 rewinds to 10, while 8 gives tps 8.
	/// </summary>
	public CounterData GetContinueCounterData() {
		CounterData tmpCounterData = counterData;
		tmpCounterData.isContinue = true;
		tmpCounterData.bgs = 0;

		if (counterData.realTrapsCounter - counterData.palmsDiff >= palmsOffsets [counterData.po] && counterData.realTrapsCounter - counterData.palmsDiff < palmsOffsets [counterData.po] + palmsNums [counterData.po]) {
			tmpCounterData.tps = palmsOffsets [counterData.po];
			tmpCounterData.realTrapsCounter = palmsOffsets [counterData.po] + counterData.palmsDiff;
		} else {
			tmpCounterData.tps = counterData.realTrapsCounter - counterData.palmsDiff;
		}
		tmpCounterData.palms = 0;
		return tmpCounterData;
	}

	public void SetCounterData(CounterData newCounterData) {
		counterData = newCounterData;
	}
}
