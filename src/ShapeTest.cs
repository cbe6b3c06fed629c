/*
 * Runs an offline check of the shape recognizer against stored labels, and lets the results be
 * browsed. startShapeTest queries ShapeData records. A coroutine then waits for the query's flag,
 * downloads each record's file and parses its points. After that it builds every shape, tallies
 * the detected type against the record's NCO label, fills the counter labels and draws one shape.
 * The browsing methods move currentIndex through DrawImage, which redraws the raw and simplified
 * outlines and colors the status label; the Show methods read that color back to decide where to
 * stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Parse;
using UnityEngine.UI;

public class ShapeTest : MonoBehaviour
{
    /// <summary>
    /// The fields from here to AreaRelativity mirror the metrics of the shape being drawn.
    /// CollectShapeData rewrites them each time DrawImage shows a shape.
    /// </summary>
    [SerializeField] public bool IsClosed;
    [SerializeField] public float Area;
    [SerializeField] public float DouglasPeuckerEpsilon;
    [SerializeField] public int XPeaks;
    [SerializeField] public int YPeaks;
    [SerializeField] public int SimplifiedCount;
    [SerializeField] public Shape.Direction YWeight;
    [SerializeField] public int PeakLocalPosition;
    [SerializeField] public float AreaRelativity;

    /// <summary>
    /// Row limit for the ShapeData query in LoadShapes. GetShapeCount can overwrite it with the
    /// server's record count.
    /// </summary>
    [SerializeField] private int shapesToLoad;
    private List<ShapeData> shapes;
    private bool loadingComplete;
    private SymbolDetection symbolDetect;
    private DetectResult detectedResult;
	/// <summary>
	/// The child label "Detected Shape". It shows progress text during loading and the comparison
	/// text afterwards. Its color is the state that the Show loops test.
	/// </summary>
	private GameObject detectedText;

    /// <summary>
    /// Index into shapes of the shape on screen. It is serialized, so the first shape drawn after
    /// loading is whatever value it holds.
    /// </summary>
    [SerializeField] public int currentIndex;

    /// <summary>
    /// Tally array with one slot per Shape.Type name, reached by casting a type to int, followed by
    /// three NCO slots. With N type names the length is N+3, so empty is N, rejected is N+1 and
    /// pass is N+2. For N = 6 these are 6, 7 and 8. The indices are static, and every construction
    /// assigns them again from the array length.
    /// </summary>
    private class DetectResult
    {
        public int[] count;

        public static int ncoPassIndex;
        public static int ncoRejectedIndex;
        public static int ncoEmptyIndex;
        
        public DetectResult()
        {
            count = new int[Enum.GetNames(typeof(Shape.Type)).Length + 3];       //3 extra categories: NCO pass, rejected and empty
            for (int i = 0; i < count.Length - 1; i++)
            {
                count[i] = 0;
            }
            ncoPassIndex = count.Length - 1;
            ncoRejectedIndex = count.Length - 2;
            ncoEmptyIndex = count.Length - 3;
        }
    }

    /// <summary>
    /// One record: its label, id, file, parsed points, and the Shape that TestShape builds later.
    /// Height and width start at 800 and 600 and are replaced when the file has a resolution line.
    /// </summary>
    private class ShapeData
    {
        public Shape shape;
        public ParseFile fileLocation;
        public string NCO;
        public string objectId;
        public int height = 800;
        public int width = 600;
        public List<Soldevia.Image.Point> imagePoints = new List<Soldevia.Image.Point>();
    }

    private void CollectShapeData(Shape shape)
    {
        IsClosed = shape.IsClosed;
        Area = shape.Area;
        DouglasPeuckerEpsilon = shape.douglasPeuckerEpsilon;
        XPeaks = shape.image.HistogramX.PeaksCount;
        YPeaks = shape.image.HistogramY.PeaksCount;
        SimplifiedCount = shape.Simplifyed.Count;
        YWeight = shape.image.YWeight;
        // Position of the highest Y peak relative to where the histogram data begins. For example,
        // a peak at 42 with data starting at 30 gives 12.
        PeakLocalPosition = shape.image.HistogramY.highestPeakIndex - shape.image.HistogramY.dataStartIndex;
        AreaRelativity = shape.AreaRelativity;
    }

    // Use this for initialization
    void Start()
    {
        detectedResult = new DetectResult();

		detectedText = transform.FindChild("Detected Shape").gameObject;
    }
    
    /// <summary>
    /// Disables the Compare button and then starts the query. The coroutine is started right after
    /// LoadShapes because it waits on the flag that the query's continuation sets.
    /// </summary>
    public void startShapeTest()
    {
        Button compare = GameObject.Find("Compare").GetComponent<Button>();
        compare.interactable = false;
		detectedText.GetComponent<Text>().text = "LOADING!";

		LoadShapes();

        StartCoroutine(GetShapeDataFromFiles());
    }

    public void DrawNext()
    {
        DrawImage(1);
    }

    public void DrawLast()
    {
        DrawImage(-1);
    }

    /// <summary>
    /// Each pass calls DrawImage(1) first, so the shape already shown is skipped even if it
    /// matches. The loop ends on a cyan label, meaning a NONE detection or an EMPTY label, or at
    /// the last shape, where DrawImage returns false.
    /// </summary>
    public void ShowNextNone()
    {
        while (DrawImage(1) && detectedText.GetComponent<Text>().color != Color.cyan);
    }

    /// <summary>
    /// Same forward walk, stopping on a red label, which means the detected type differs from a
    /// non-EMPTY label.
    /// </summary>
    public void ShowNextNCOrejected()
    {
        while (DrawImage(1) && detectedText.GetComponent<Text>().color != Color.red);
    }

    /// <summary>
    /// Steps backward until a red (NCO rejected) shape is shown, or stops when the start is reached.
    /// </summary>
    public void ShowLastNCOrejected()
    {
        while (DrawImage(-1) && detectedText.GetComponent<Text>().color != Color.red);
    }
    
    protected void LoadShapes()
    {
        // A non-empty text in this field selects that single record by objectId. Otherwise the
        // query takes records whose UnityEditor field is false.
        string objectId = GameObject.Find("ParseInitializeBehaviour").transform.FindChild("objectId").FindChild("Text").GetComponent<Text>().text;
        // The list is recreated here, before the asynchronous query, so the continuation and the
        // coroutine both work on this instance.
        shapes = new List<ShapeData>();
        ParseQuery<ParseObject> shapeData;
        if (objectId.Length > 0)
        {
            shapeData = ParseObject.GetQuery("ShapeData").Limit(shapesToLoad).WhereEqualTo("objectId", objectId);
        }
        else
        {
            shapeData = ParseObject.GetQuery("ShapeData").Limit(shapesToLoad).WhereEqualTo("UnityEditor", false);
        }

		detectedText.GetComponent<Text>().text = "QUERY!";
        // The continuation fills shapes and then sets loadingComplete. The coroutine reads the
        // list only after seeing that flag.
        shapeData.FindAsync().ContinueWith(task => {
            if (task.IsFaulted || task.IsCanceled)
            {
                // On failure loadingComplete is still set, so GetShapeDataFromFiles stops waiting
                // and continues with an empty list.
                if (task.Exception != null)
                {
                    foreach (var e in task.Exception.InnerExceptions)
                    {
                        Debug.Log(e.Message);
                    }
                }
                loadingComplete = true;
            }
            else if (task.IsCompleted)
            {
                IEnumerable<ParseObject> results = task.Result;
                foreach (ParseObject obj in results)
                {
                    ShapeData newShape = new ShapeData();
                    newShape.objectId = obj.ObjectId;
                    newShape.NCO = obj.Get<string>("NCO");
                    newShape.fileLocation = obj.Get<ParseFile>("File");
                    shapes.Add(newShape);
                }

                loadingComplete = true;
            }
        });
    }

    protected IEnumerator GetShapeDataFromFiles()
    {
        while (!loadingComplete)
        {
            // Yields once per frame until the query has either succeeded or failed.
            yield return Wait.EndOfFrame;
        }

        // A manual index is used because failed downloads are removed inside the loop.
        int shapeIndx = 0;
        while (shapeIndx < shapes.Count)
        {
            WWW resumeTextRequest = new WWW(shapes[shapeIndx].fileLocation.Url.AbsoluteUri);
			detectedText.GetComponent<Text>().text = "DOWNLOAD FILE: " + shapeIndx;
            // Wait until the file download from the parse server
            yield return resumeTextRequest;
            if (!string.IsNullOrEmpty(resumeTextRequest.error))
            {
                Debug.Log(resumeTextRequest.error);
                // The index is not advanced, so the next record, now shifted into this slot, is
                // downloaded next.
                shapes.RemoveAt(shapeIndx);
                continue;
            }
            string fileContent = resumeTextRequest.text;
            // Splits on CRLF, CR or LF, so files with any of these line endings parse the same.
            string[] lines = System.Text.RegularExpressions.Regex.Split(fileContent, "\r\n|\r|\n");

            int startIndex = -1;
            bool resolutionFounded = false;
            int lineIndx = 0;
            while (lineIndx < lines.Length)
            {
                // A single pass over the lines. "#originalData" starts point capture,
                // "#simplifyedData" ends the pass, and "#resolution" reads the size from the
                // following line.
                if (lines[lineIndx].Contains("#originalData"))    // Start
                {
                    startIndex = lineIndx;
                }
                else if (lines[lineIndx].Contains("#simplifyedData"))
                {
                    break;
                }
                else if (lines[lineIndx].Contains("#resolution"))
                {
                    // The line after the marker holds "width,height". For example, "600,800" sets
                    // width 600 and height 800. Int32.Parse throws if that line is missing or its
                    // fields are not integers.
                    shapes[shapeIndx].width = Int32.Parse(lines[lineIndx + 1].Split(',')[0]);
                    shapes[shapeIndx].height = Int32.Parse(lines[lineIndx + 1].Split(',')[1]);
                    resolutionFounded = true;
                }

                // After the start marker, every line containing a match is read as a point. The
                // pattern is not anchored, so a match anywhere in the line counts. The first two
                // comma fields are parsed, and one that fails to parse becomes 0.
                if (startIndex != -1)
                {
                    Regex coordPattern = new Regex(@"\d{1,4},\d{1,4}");
                    if (coordPattern.Match(lines[lineIndx]).Success)
                    {
                        string[] coordString = lines[lineIndx].Split(',');
                        int x, y;
                        Int32.TryParse(coordString[0], out x);
                        Int32.TryParse(coordString[1], out y);
                        
                        // A point met before any resolution line stops parsing this file. The
                        // record stays in the list with the points gathered so far.
                        if (!resolutionFounded)
                        {
                            Debug.Log("Resolution has not been founded: Read resolution from the resource file before data!");
                            break;
                        }
                        
                        Soldevia.Image.Point point = new Soldevia.Image.Point(x, y);
                        shapes[shapeIndx].imagePoints.Add(point);
                    }
                }
                lineIndx++;
            }

            shapeIndx++;
        }

        // Tests and counters run only after every file has been downloaded and parsed or removed.
        TestAllShapes();
        UpdateCounters();
    }

    protected void TestAllShapes()
    {
        for (int i = 0; i < shapes.Count; i++)
        {
            TestShape(shapes[i]);
        }
    }

    protected void UpdateCounters()
    {
        GameObject counter = this.transform.FindChild("NoneCounter").gameObject;
        Text cnt = counter.GetComponent<Text>();
        // The number is appended to the label's existing text, so each call adds another number
        // after it.
        cnt.text += " " + detectedResult.count[(int)Shape.Type.NONE];

        counter = this.transform.FindChild("TriangleCounter").gameObject;
        cnt = counter.GetComponent<Text>();
        cnt.text += " " + detectedResult.count[(int)Shape.Type.TRIANGLE];

        counter = this.transform.FindChild("SpiralCounter").gameObject;
        cnt = counter.GetComponent<Text>();
        cnt.text += " " + detectedResult.count[(int)Shape.Type.SPIRAL];

        counter = this.transform.FindChild("NCO pass").gameObject;
        cnt = counter.GetComponent<Text>();
        cnt.text += " " + detectedResult.count[DetectResult.ncoPassIndex];

        counter = this.transform.FindChild("NCO rejected").gameObject;
        cnt = counter.GetComponent<Text>();
        cnt.text += " " + detectedResult.count[DetectResult.ncoRejectedIndex];
        
        counter = this.transform.FindChild("NCO empty").gameObject;
        cnt = counter.GetComponent<Text>();
        cnt.text += " " + detectedResult.count[DetectResult.ncoEmptyIndex];

        // A delta of 0 draws the shape at currentIndex without moving.
        DrawImage(0);
    }

    /// <summary>
    /// The image dimensions are set on Soldevia.Image before the Shape is built, presumably so it
    /// takes this file's resolution.
    /// </summary>
    private void TestShape(ShapeData shapePath)
    {
		// Size is set before the Shape is built, and each record sets it again, so one file's
		// resolution does not carry over to the next.
		Soldevia.Image.ScreenHeight = shapePath.height;
		Soldevia.Image.ScreenWidth = shapePath.width;
        shapePath.shape = new Shape(shapePath.imagePoints, null);
        Shape.Type detectedType = shapePath.shape.ShapeType;
        // NCO slots change only when the detector found a type: a label equal to that type adds to
        // pass, a different label to rejected, and "EMPTY" to empty. The type slot below is
        // incremented for every shape. For example, TRIANGLE detected with label SPIRAL adds one
        // to TRIANGLE and one to rejected, while a NONE shape adds only to NONE.
        if (detectedType != Shape.Type.NONE)
        {
            if (!shapePath.NCO.Equals("EMPTY"))
            {
                if (!shapePath.NCO.Equals(detectedType.ToString()))
                {
                    detectedResult.count[DetectResult.ncoRejectedIndex]++;
                }
                else
                {
                    detectedResult.count[DetectResult.ncoPassIndex]++;
                }
            }
            else
            {
                detectedResult.count[DetectResult.ncoEmptyIndex]++;
            }
        }

        detectedResult.count[(int)shapePath.shape.ShapeType]++;
    }

    /// <summary>
    /// Returns false and leaves the index unchanged when the list is null or empty, or when the
    /// target index lies outside 0 to Count−1. Otherwise it draws the target shape and returns
    /// true.
    /// </summary>
    private bool DrawImage(int deltaIndex)
    {
        if (shapes == null) return false;

        if (shapes.Count > 0)
        {
            if (currentIndex + deltaIndex < 0 || currentIndex + deltaIndex >= shapes.Count)
            {
                return false;
            }

			// Removes the previous pair of line objects under the camera before creating new ones,
			// so only the current shape's outlines remain.
			foreach (Transform child in Camera.main.transform)
			{
				if (child.name.Equals("Shape") || child.name.Equals("Simplified"))
				{
					Destroy(child.gameObject);
				}
			}

			currentIndex += deltaIndex;

			// Draws the raw points in red at width 2 and the simplified points in blue at width 1.
			// Both use the shape's own coordinates at z = 0.
			LineRenderer initial = new GameObject("Shape").AddComponent<LineRenderer>();
			initial.transform.parent = Camera.main.transform;
			initial.SetWidth(2f, 2f);
			initial.material.color = Color.red;
			initial.SetVertexCount(shapes[currentIndex].shape.data.Length);
			for (int i = 0; i < shapes[currentIndex].shape.data.Length; i++)
			{
				initial.SetPosition(i, new Vector3(shapes[currentIndex].shape.data[i].x, shapes[currentIndex].shape.data[i].y, 0));
			}
			LineRenderer simplified = new GameObject("Simplified").AddComponent<LineRenderer>();
			simplified.transform.parent = Camera.main.transform;
			simplified.SetWidth(1f, 1f);
			simplified.material.color = Color.blue;
			simplified.SetVertexCount(shapes[currentIndex].shape.Simplifyed.Count);
			for (int i = 0; i < shapes[currentIndex].shape.Simplifyed.Count; i++)
			{
				simplified.SetPosition(i, new Vector3(shapes[currentIndex].shape.Simplifyed[i].x, shapes[currentIndex].shape.Simplifyed[i].y, 0));
			}

            string objectID = "Algorithm " + shapes[currentIndex].shape.ShapeType.ToString() + " VS NCO " + shapes[currentIndex].NCO + " (" + shapes[currentIndex].objectId + ")";
            // Sets the color the Show loops rely on: cyan for NONE or an EMPTY label, red when the
            // type name differs from the label, and green when they match.
            if (shapes[currentIndex].shape.ShapeType == Shape.Type.NONE || shapes[currentIndex].NCO == "EMPTY")
            {
				detectedText.GetComponent<Text>().color = Color.cyan;
            }
            else if (!shapes[currentIndex].shape.ShapeType.ToString().Equals(shapes[currentIndex].NCO))
            {
				detectedText.GetComponent<Text>().color = Color.red;
            }
			else
			{
				detectedText.GetComponent<Text>().color = Color.green;
			}
            CollectShapeData(shapes[currentIndex].shape);
			detectedText.GetComponent<Text>().text = objectID;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts the coroutine on this component, but the count is written to tester, which may be
    /// another instance.
    /// </summary>
    public void CallCoroutine(ShapeTest tester)
    {
        StartCoroutine(GetShapeCount(tester));
    }

    /// <summary>
    /// Waits for CountAsync by polling a sentinel of -1. A failed count is taken as 0, so the loop
    /// ends.
    /// </summary>
    IEnumerator GetShapeCount(ShapeTest tester)
    {
        int result = -1;
        ParseQuery<ParseObject> query = ParseObject.GetQuery("ShapeData").WhereEqualTo("UnityEditor", false);
        query.CountAsync().ContinueWith(t =>
        {
            result = (t.IsFaulted || t.IsCanceled) ? 0 : t.Result;
        });
        while (result == -1)
        {
            yield return Wait.EndOfFrame;
        }
        // The count becomes the limit used by the next LoadShapes call; a query already running
        // keeps its own limit.
        tester.shapesToLoad = result;
    }
}
