using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Parse;
using SimpleJSON;
using Soldevia;
using UnityEngine;

/// <summary>
/// Saves the data gathered while playing: the drawn shapes (Parse ShapeData, for tuning the shape
/// recognition) and each run's debug data (a local file and Parse DebugData). Records are built
/// on the main thread and queued; the save thread (SaveData) uploads the queue.
/// </summary>
public class DataHandler
{
    /// <summary>
    /// Parse class of the run records; its columns are the DebugData field names.
    /// </summary>
    private const string DebugDataClass = "DebugData";
    /// <summary>
    /// Pause of the save thread between passes, in milliseconds.
    /// </summary>
    private const int SavePause = 500;

    /// <summary>
    /// Shared by every DataHandler, so records from any of them reach the running save thread.
    /// </summary>
    private static readonly Queue<ParseObject> recordsToSave = new Queue<ParseObject>();

    /// <summary>
    /// The save thread: uploads the queued records while cloud.networkManager.runThreads is set.
    /// </summary>
    public void SaveData(Cloud cloud)
    {
        // The save thread never keeps the program running on its own.
        Thread.CurrentThread.IsBackground = true;

        while (cloud.networkManager.runThreads)
        {
            while (true)
            {
                ParseObject record;
                lock (recordsToSave)
                {
                    if (recordsToSave.Count == 0)
                    {
                        break;
                    }
                    record = recordsToSave.Dequeue();
                }
                record.SaveAsync();
            }

            Thread.Sleep(SavePause);
        }
    }

    /// <summary>
    /// Queues a drawn shape as a stroke file: the resolution, the drawn points and the simplified
    /// points, unlabelled (NCO "EMPTY").
    /// </summary>
    public void AddShapeToSave(Shape shape)
    {
        StringBuilder strokes = new StringBuilder();
        strokes.AppendLine("#resolution");
        strokes.AppendLine(Soldevia.Image.ScreenWidth + "," + Soldevia.Image.ScreenHeight);
        strokes.AppendLine("#originalData");
        foreach (Soldevia.Image.Point point in shape.data)
        {
            strokes.AppendLine(point.x + "," + point.y);
        }
        strokes.AppendLine("#simplifyedData");
        foreach (Soldevia.Image.Point point in shape.Simplifyed)
        {
            strokes.AppendLine(point.x + "," + point.y);
        }

        ParseObject shapeData = new ParseObject(ShapeData.name);
        shapeData[ShapeData.file] = new ParseFile("shape.txt", Encoding.UTF8.GetBytes(strokes.ToString()));
        shapeData["NCO"] = "EMPTY";
        shapeData["UnityEditor"] = Application.isEditor;
        AddRecord(shapeData);
    }

    /// <summary>
    /// Appends the run's debug data as a JSON line to DebugData.txt in the persistent data folder
    /// and queues it for the cloud.
    /// </summary>
    public void SaveDebugData(GameSettings.DebugData debugData)
    {
        ParseObject record = new ParseObject(DebugDataClass);
        JSONClass line = new JSONClass();

        foreach (FieldInfo field in typeof(GameSettings.DebugData).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            object value = field.GetValue(debugData);
            if (value is Enum)
            {
                value = value.ToString();
            }

            record[field.Name] = value;
            line[field.Name] = value is IList ? string.Join(",", ((IEnumerable)value).Cast<object>()) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        File.AppendAllText(Path.Combine(Application.persistentDataPath, "DebugData.txt"), line.ToString() + "\n");
        AddRecord(record);
    }

    private static void AddRecord(ParseObject record)
    {
        lock (recordsToSave)
        {
            recordsToSave.Enqueue(record);
        }
    }
}
