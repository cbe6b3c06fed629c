/*
 * Runs the timed drawing mode: Activate stalls the environment and shows the draw HUD, Update
 * counts frame time and calls End once the duration runs out, and End restores the HUD, resumes
 * the game and disposes of the strokes. While active, CreateTrail (touch) and CreateMouseTrail
 * (mouse) record each stroke as a trail object, world-space vertices and a path of detection
 * points. On release they hand a Shape to SymbolDetection and filter the recognized power against
 * the wanted symbol, the unlocked symbols and the encounter state. Clear turns finished strokes
 * into particle-emitting meshes, and DestroyTrailObjects frees them later.
 */
using UnityEngine;
using System.Collections.Generic;
using static Soldevia.Image;
using Soldevia;

public class BulletTime {

    /// <summary>
    /// True between Activate and End; Update only advances the timer while this is set and the game
    /// is not paused.
    /// </summary>
    private bool isActive;
    private float bulletTimeCounter;	//How long Bulletime has been active
    private float maxBulletTime;	//How long Bulletime can be active before ended
    /// <summary>
    /// Set when a stroke begins and cleared by Clear; move events are ignored while it is false, so
    /// a press that was still down when Clear ran adds no vertices.
    /// </summary>
    private bool drawingShape = false;

    /// <summary>
    /// Power the player is required to draw, or NONE when any unlocked symbol is allowed; when set,
    /// the unlock check is skipped and, outside encounters, strokes not belonging to it are
    /// rejected.
    /// </summary>
    private SymbolDetection.Power wantedSymbol;
    private SymbolDetection symbolDetect;	//Reference to the SymbolDetection class used to detect shapes

    /// <summary>
    /// Trail object of the stroke being drawn; move and release events use it as the key into
    /// vertices and as the source of the TrailRenderer for the Shape.
    /// </summary>
    private GameObject trailObject;
    /// <summary>
    /// Trails of the current symbol attempt, converted to meshes and emptied by Clear.
    /// </summary>
    private List<GameObject> trailObjects;
    /// <summary>
    /// Trails already converted by CreateMesh, kept alive until DestroyTrailObjects destroys them.
    /// </summary>
    private List<GameObject> trailObjectsToDestroy;

    /// <summary>
    /// Points of the current stroke in the detection image's integer space, with consecutive
    /// duplicates dropped; emptied after each release.
    /// </summary>
    private List<Point> shapeDetectPath;
    /// <summary>
    /// Cached list of unlocked powers; it changes only through UpdateUnlockedSymbols.
    /// </summary>
    private List<SymbolDetection.Power> unlockedSymbols;

    private GameObject trailObjectPrefab;

    private Mesh mesh;
    /// <summary>
    /// World positions recorded per trail while it moves; a press registers an empty list, so a
    /// stroke with no movement has no vertices.
    /// </summary>
    private Dictionary<GameObject, List<Vector3>> vertices;
    /// <summary>
    /// Shared index buffer, rebuilt for each trail in CreateMesh.
    /// </summary>
    private List<int> triangles;

    static UnityEngine.Events.UnityAction js;

    public BulletTime(SymbolDetection symbolDetect)
    {
        isActive = false;
        drawingShape = false;
        bulletTimeCounter = 0.0f;
        maxBulletTime = GameSettings.BULLETTIME_DURATION;
        this.symbolDetect = symbolDetect;
        wantedSymbol = SymbolDetection.Power.NONE;
        trailObjects = new List<GameObject>();
        shapeDetectPath = new List<Point>();
        trailObjectPrefab = ResourceManager.Instance.GetResource<GameObject>("Prefabs/TrailObject");
		unlockedSymbols = Soldevia.PlayerPrefs.GetAllUnlockedSymbols ();
        trailObjectsToDestroy = new List<GameObject>();
        mesh = new Mesh();
        vertices = new Dictionary<GameObject, List<Vector3>>();
        triangles = new List<int>();
		var drawHud = InGameGUISwitcher.Instance.GetHUD(InGameGUISwitcher.HUD.Draw);
		var bg = drawHud.transform.Find("DrawMode/DrawModeDisable/DisableDrawState/DisableDrawState 2");
        UnityEngine.UI.Button b = bg.GetComponent<UnityEngine.UI.Button>();
        // Listeners are removed first so that building another instance does not attach the
        // end-drawing handler twice to the same button.
        b.onClick.RemoveAllListeners();
        b.onClick.AddListener(() => { PlayerController.Instance.EndBullettime(); });
    }

    public bool IsActive{
        get{
            return isActive;
        }
    }

    /// <summary>
    /// Update compares against this value every frame, so changing it also affects an activation
    /// already running.
    /// </summary>
    public void SetDuration(float duration)
    {
        maxBulletTime = duration;
    }

    public float GetDuration()
    {
        return maxBulletTime;
    }

    /// <summary>
    /// Example: with a duration of 5 and 2 seconds elapsed, the draw timer shows 1 - 2/5 = 0.6.
    /// During the DrawSpiral tutorial step the mode never times out, and because the else branch is
    /// skipped the timer display stays at its last value.
    /// </summary>
    public void Update()
    {
        if (isActive && !InGameGUI.Instance.paused)
        {
            bulletTimeCounter += Time.deltaTime;
            if (bulletTimeCounter >= maxBulletTime)
            {
                if (Tutorial.Instance.CurrentStep != Tutorial.Step.DrawSpiral)
                {
                    End();
                    EnvironmentState.UpdateEnvironment = true;
                    AnalyticsManager.Instance.SendAnalytic("SymboldDrawModeTimeUp");
                }
            }
            else
            {
                InGameGUI.UpdateDrawTimer(Mathf.Clamp(1 - bulletTimeCounter / maxBulletTime, 0f, 1f));
            }

            // Runs on every active, unpaused frame, including the frame on which the mode ends.
            symbolDetect.ClearUnrecognizedDraws();
        }
    }

    /// <summary>
    /// The loop must run before vertices is cleared, because CreateMesh reads each trail's vertex
    /// list; correct is passed through to select the green particle effect.
    /// </summary>
    public void Clear(bool correct = false)
    {
        foreach (GameObject trailObject in trailObjects)
        {
            CreateMesh(trailObject, correct);
        }
        drawingShape = false;
        trailObjects.Clear();
        symbolDetect.Clear();
        shapeDetectPath.Clear();
        vertices.Clear();
        triangles.Clear();
    }

    /// <summary>
    /// HUD and pause button return only when the intro sequence is not running. Clear has to come
    /// before DestroyTrailObjects, since Clear queues the current trails for destruction through
    /// CreateMesh.
    /// </summary>
    public void End()
    {
        AudioManager.Instance.Play(AudioClipSettingsBank.Instance.BulletTimeEnd, null, false);
        AudioManager.Instance.ChangeAllPitchs(1.0f);
        isActive = false;
        wantedSymbol = SymbolDetection.Power.NONE;
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.HUD, !PlayerRunStats.introSequenceRunning);
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.PauseButton, !PlayerRunStats.introSequenceRunning);
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Draw, false);
        ResumeGame();
        Clear();
        DestroyTrailObjects();
    }

	/// <summary>
	/// Restarts the timer from zero; the environment stays stalled until End calls ResumeGame.
	/// </summary>
	public void Activate(SymbolDetection.Power wantedSymbol = SymbolDetection.Power.NONE)
    {
        AudioManager.Instance.Play(AudioClipSettingsBank.Instance.BulletTimeBegin);
        isActive = true;
        bulletTimeCounter = 0.0f;
        this.wantedSymbol = wantedSymbol;

		//Hide the button for leaving draw mode while the intro sequence is running
        Transform drawState = InGameGUISwitcher.Instance.GetHUD(InGameGUISwitcher.HUD.Draw).transform;
		drawState.Find("DrawMode/DrawModeDisable").gameObject.SetActive(!PlayerRunStats.introSequenceRunning);

        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.HUD, false);
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.PauseButton, false);
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Draw, true);
        StopGame();
    }

    public void SetWantedSymbol(SymbolDetection.Power wantedSymbol){
        this.wantedSymbol = wantedSymbol;
    }

    /// <summary>
    /// Newly unlocked powers pass the stroke filter only after this runs, since the filter reads
    /// the cached list.
    /// </summary>
    public void UpdateUnlockedSymbols()
    {
		unlockedSymbols = Soldevia.PlayerPrefs.GetAllUnlockedSymbols ();
    }

    private void StopGame()
    {
        EnvironmentState.Stall(true);
    }

    private void ResumeGame()
    {
        EnvironmentState.Stall(false);
    }

    /// <summary>
    /// Reads the first touch only and returns the power recognized on release, or NONE for any
    /// other phase and for rejected strokes.
    /// </summary>
    public SymbolDetection.Power CreateTrail()
    {
        SymbolDetection.Power symbol = SymbolDetection.Power.NONE;

        if (Input.touchCount > 0)
        {
            float x_temp = Input.GetTouch(0).position.x;
            float y_temp = Input.GetTouch(0).position.y;

            // Detection coordinates map the screen onto 0..Image.Scale and are rounded to
            // integers.
            int detectX = Mathf.RoundToInt(MathFunc.ScaleFromTo(x_temp, 0, Screen.width, 0, Image.Scale.x));
            int detectY = Mathf.RoundToInt(MathFunc.ScaleFromTo(y_temp, 0, Screen.height, 0, Image.Scale.y));
            // World coordinates are centered and divided by a sixth of the width and a tenth of
            // the height, so the screen spans x -3..3 and y -5..5. Example: width 1200 and touch x
            // 900 give (900 - 600) / 200 = 1.5. Screen.width / 6 is integer division.
            x_temp -= (Screen.width / 2);
            y_temp -= (Screen.height / 2);
            x_temp /= (Screen.width / 6);
            y_temp /= (Screen.height / 10);

            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                Vector3 pos = new Vector3(x_temp, y_temp, 10);
                // Each press spawns a new trail at z 10 and starts its vertex list and detection
                // path.
                trailObject = Object.Instantiate(trailObjectPrefab, pos, Quaternion.identity);

                shapeDetectPath.Add(new Point(detectX, detectY));
                trailObjects.Add(trailObject);
                drawingShape = true;
                vertices.Add(trailObject, new List<Vector3>());
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if (drawingShape)
                {
                    vertices[trailObject].Add(new Vector3(x_temp, y_temp, 10));

                    trailObjects[trailObjects.Count - 1].transform.position = new Vector3(x_temp, y_temp, 10);

                    int tmpCount = Mathf.Max(0, shapeDetectPath.Count - 1);
                    // A point is added only when the rounded position changes, so movement within
                    // one detection cell adds nothing.
                    if (shapeDetectPath[tmpCount].x != detectX || shapeDetectPath[tmpCount].y != detectY)
                    {
                        shapeDetectPath.Add(new Point(detectX, detectY));
                    }
                }
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                if (trailObjects.Count > 0)
                {
                    trailObjects[trailObjects.Count - 1].GetComponentInChildren<ParticleSystem>().Stop();

                    Shape shape = new Shape(shapeDetectPath, trailObject.GetComponent<TrailRenderer>());
                    // With a wanted symbol set, the unlock check is skipped, so that symbol can be
                    // drawn even if it is not in unlockedSymbols.
                    bool isUnlocked = (wantedSymbol != SymbolDetection.Power.NONE) ? true : IsShapePartOfUnlockedSymbol(shape);
                    // The shape is added to the detector before filtering. A rejection then calls
                    // Clear, which also clears the detector.
                    symbol = symbolDetect.AddShape(shape);
                    // Rejects a locked stroke. Outside an encounter it also rejects a spiral shape
                    // when the spiral is not wanted, a shape outside the wanted symbol, and a
                    // completed symbol other than the wanted one. Inside an encounter only the
                    // unlock check applies. A rejection discards the result and all strokes of the
                    // attempt.
                    if (!isUnlocked || (
                        !Encounter.inProgress && (                                                                          //Not in Encounter
                        (wantedSymbol != SymbolDetection.Power.SPIRAL && symbolDetect.shapesNeededForSymbol[SymbolDetection.Power.SPIRAL].Contains(shape.ShapeType)) || //Not drawing Curve HUNT Symbol when not fighting 
                        (wantedSymbol != SymbolDetection.Power.NONE && !symbolDetect.shapesNeededForSymbol[wantedSymbol].Contains(shape.ShapeType)) || //Wanted symbol set and shape is not part of it
                        (wantedSymbol != SymbolDetection.Power.NONE && symbol != SymbolDetection.Power.NONE && symbol != wantedSymbol) //In Tutorial and drawing another symbol than wantedSymbol
                        ) ||
                        (Encounter.inProgress && !IsShapePartOfUnlockedSymbol(shape))                                       //In Encouner and drawing symbol is not unlocked
                        ))
                    {
                        symbol = SymbolDetection.Power.NONE;
                        Clear();
                    }
                    shapeDetectPath.Clear();

                    PlayerController.Instance.dataHandler.AddShapeToSave(shape);

                    // Outside encounters an attempt ends after two strokes, which are converted to
                    // meshes while the detector starts over. A rejection has already emptied
                    // trailObjects, so this Clear is skipped in that case.
                    if (trailObjects.Count >= 2 && !Encounter.inProgress)
                    {
                        Clear();
                    }
                }
            }
        }
        return symbol;
    }


    /// <summary>
    /// Mouse counterpart of CreateTrail that acts only when there are no touches. The symbol
    /// argument is returned unchanged unless a mouse release produces a result, so an earlier
    /// result can be passed through.
    /// </summary>
    public SymbolDetection.Power CreateMouseTrail(SymbolDetection.Power symbol)
    {
        if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
        {
            float x_mouse = Input.mousePosition.x;
            float y_mouse = Input.mousePosition.y;

            int detectX = Mathf.RoundToInt(MathFunc.ScaleFromTo(x_mouse, 0, Screen.width, 0, Image.Scale.x));
            int detectY = Mathf.RoundToInt(MathFunc.ScaleFromTo(y_mouse, 0, Screen.height, 0, Image.Scale.y));
            x_mouse -= (Screen.width / 2);
            y_mouse -= (Screen.height / 2);
            x_mouse /= (Screen.width / 6);
            y_mouse /= (Screen.height / 10);

            if (Input.GetMouseButtonDown(0) && Input.touchCount == 0)
            {
                Vector3 pos = new Vector3(x_mouse, y_mouse, 10);
                trailObject = Object.Instantiate(trailObjectPrefab, pos, Quaternion.identity);

                shapeDetectPath.Add(new Point(detectX, detectY));
                trailObjects.Add(trailObject);
                drawingShape = true;
                vertices.Add(trailObject, new List<Vector3>());
            }
            else if (Input.GetMouseButton(0) && Input.touchCount == 0)
            {
                if (drawingShape)
                {
                    vertices[trailObject].Add(new Vector3(x_mouse, y_mouse, 10));

                    trailObjects[trailObjects.Count - 1].transform.position = new Vector3(x_mouse, y_mouse, 10);

                    int tmpCount = Mathf.Max(0, shapeDetectPath.Count - 1);
                    if (shapeDetectPath[tmpCount].x != detectX || shapeDetectPath[tmpCount].y != detectY)
                    {
                        shapeDetectPath.Add(new Point(detectX, detectY));
                    }
                }
            }
            else if (Input.GetMouseButtonUp(0) && Input.touchCount == 0)
            {
                if (trailObjects.Count > 0)
                {
                    trailObjects[trailObjects.Count - 1].GetComponentInChildren<ParticleSystem>().Stop();

                    Shape shape = new Shape(shapeDetectPath, trailObject.GetComponent<TrailRenderer>());
                    bool isUnlocked = (wantedSymbol != SymbolDetection.Power.NONE) ? true : IsShapePartOfUnlockedSymbol(shape);
                    symbol = symbolDetect.AddShape(shape);
                    if (!isUnlocked || (
                        !Encounter.inProgress && (                                                                          //Not in Encounter
                        (wantedSymbol != SymbolDetection.Power.SPIRAL && symbolDetect.shapesNeededForSymbol[SymbolDetection.Power.SPIRAL].Contains(shape.ShapeType)) || //Not drawing Curve HUNT Symbol when not fighting 
                        (wantedSymbol != SymbolDetection.Power.NONE && !symbolDetect.shapesNeededForSymbol[wantedSymbol].Contains(shape.ShapeType)) || //Wanted symbol set and shape is not part of it
                        (wantedSymbol != SymbolDetection.Power.NONE && symbol != SymbolDetection.Power.NONE && symbol != wantedSymbol) //In Tutorial and drawing another symbol than wantedSymbol
                        ) ||
                        (Encounter.inProgress && !IsShapePartOfUnlockedSymbol(shape))                                       //In Encouner and drawing symbol is not unlocked
                        ))
                    {
                        symbol = SymbolDetection.Power.NONE;
                        Clear();
                    }

                    PlayerController.Instance.dataHandler.AddShapeToSave(shape);

                    shapeDetectPath.Clear();

                    if (trailObjects.Count >= 2 && !Encounter.inProgress)
                    {
                        Clear();
                    }
                }
            }
        }

        // The analytics event is sent for the returned power, whether it came from the argument or
        // from a mouse stroke.
        if (symbol == SymbolDetection.Power.TRIANGLE_DEFENCE)
        {
            AnalyticsManager.Instance.SendAnalytic("SymbolPowerActivated", "SymbolPower" ,"TheShield");
        }
        else if (symbol == SymbolDetection.Power.SPIRAL)
        {
            AnalyticsManager.Instance.SendAnalytic("SymbolPowerActivated", "SymbolPower" ,"TheHunt");
        }
        else if (symbol == SymbolDetection.Power.LOLLIPOP)
        {
            AnalyticsManager.Instance.SendAnalytic("SymbolPowerActivated", "SymbolPower" , "TheLeafInTheWind");
        }
        return symbol;
    }

    /// <summary>
    /// True when any unlocked power lists the shape's type among its needed shapes; false when no
    /// symbols are unlocked.
    /// </summary>
    private bool IsShapePartOfUnlockedSymbol(Shape shape)
    {
        foreach (SymbolDetection.Power unlockedSymbol in unlockedSymbols)
        {
            if (symbolDetect.shapesNeededForSymbol[unlockedSymbol].Contains(shape.ShapeType))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Replaces a trail's renderer with a mesh built from its recorded vertices, emits particles
    /// from that mesh and queues the trail for destruction. The object is moved to 0,0 in x and y
    /// so that the recorded world positions are not offset by its last position.
    /// </summary>
    private void CreateMesh(GameObject trail, bool correct=false)
    {
        mesh = new Mesh();

        //Hide the trail renderer and stop the particles
        trail.GetComponent<TrailRenderer>().enabled = false;
        trail.GetComponentInChildren<ParticleSystem>().Stop();

        //Move the trail to its origin
        trail.transform.position = new Vector3(0, 0, 10);

        triangles.Clear();

        // Consecutive vertex pairs form a strip, and each step adds two triangles. Example: with 6
        // vertices only i = 2 runs, adding 0,2,1 and 2,3,1, so vertices 4 and 5 are left out.
        // Fewer than 5 vertices give no triangles.
        for (int i = 2; i < vertices[trail].Count-2; i += 2)
        {
            triangles.Add(i - 2);
            triangles.Add(i);
            triangles.Add(i - 1);
            triangles.Add(i);
            triangles.Add(i + 1);
            triangles.Add(i - 1);
        }

        // Queued before the early return so that trails too short for a mesh are still destroyed.
        trailObjectsToDestroy.Add(trail);

        if(triangles.Count == 0)
        {
            return;
        }

        mesh.Clear();
        mesh.vertices = vertices[trail].ToArray();
        mesh.triangles = triangles.ToArray();
        trail.GetComponent<MeshFilter>().sharedMesh = mesh;
        
        // For a correct drawing the particles rise with random spread, and the second color key is
        // set to green.
        if (correct)
        {
            trail.GetComponent<MeshParticleEmitter>().localVelocity = new Vector3(0, 5, 0);
            trail.GetComponent<MeshParticleEmitter>().rndVelocity = new Vector3(0.8f, 0.8f, 0.8f);
            Color[] lerpColor = trail.GetComponent<ParticleAnimator>().colorAnimation;
            lerpColor[1] = new Color(0.302f, 1.00f, 0.302f, 0.706f);
            trail.GetComponent<ParticleAnimator>().colorAnimation = lerpColor;
        }
        trail.GetComponent<MeshParticleEmitter>().Emit();            
    }

    /// <summary>
    /// Destroys every trail queued by CreateMesh; trails still in trailObjects are not touched.
    /// </summary>
    public void DestroyTrailObjects()
    {
        foreach (GameObject trailObject in trailObjectsToDestroy)
        {
            Object.Destroy(trailObject);
        }
        trailObjectsToDestroy.Clear();
    }
}
