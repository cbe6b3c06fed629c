/*
 * Turns a sequence of drawn shapes into a power. AddShape retries unrecognized shapes, then files
 * each shape into ShapeList by its position and type. It checks single-shape rules, then, with at
 * least two shapes, combination rules, which can overwrite the single-shape result. Shapes
 * accumulate until Clear, so a combination can span several separate strokes.
 */
using UnityEngine;
using System.Collections.Generic;

public class SymbolDetection : MonoBehaviour
{
    public static string id = "0.69x";

    public enum Power
    {
        NONE = 0,
        TRIANGLE_DEFENCE = 1,
        LOLLIPOP = 2,
        SPIRAL = 3,
        ARROW_ATTACK = 4,
        CLEAR_PATH = 5,
		UP_ARROW = 6
};

    /// <summary>
    /// Lists, for each power, the shape types it is built from; only three powers have entries.
    /// </summary>
    public Dictionary<Power, List<Shape.Type>> shapesNeededForSymbol = new Dictionary<Power, List<Shape.Type>>()
    {
        {Power.TRIANGLE_DEFENCE, new List<Shape.Type> (1) {Shape.Type.TRIANGLE} },
        {Power.SPIRAL, new List<Shape.Type> (1) {Shape.Type.SPIRAL} },
		 {Power.LOLLIPOP, new List<Shape.Type> (2) {Shape.Type.ELLIPSE, Shape.Type.LINE}}
    };

    private ShapeList shapes;

    // Use this for initialization
    void Start()
    {
        shapes = new ShapeList();
    }
    
    public void Clear()
    {
        shapes.Clear();
    }

    public void ClearUnrecognizedDraws()
    {
		// Each call lowers every unrecognized stroke's trail alpha by 0.1. For example, alpha 1
		// becomes 0.7 after three calls.
		foreach (int i in shapes.unRecognized)
		{
			UnityEngine.TrailRenderer draw = shapes[i].correspondingDraw;
			if (draw == null) continue;

			Color c = draw.GetComponent<TrailRenderer>().material.GetColor("_Color");
			c.a -= 0.1f;
			draw.GetComponent<TrailRenderer>().material.color = c;
		}
    }

	public Power AddShape(Shape shape)
	{
		Power power = Power.NONE;

		if (shape.ShapeType == Shape.Type.NONE || shape.ShapeType == Shape.Type.NULL)
		{
			// The retry runs before the shape is filed, so ShapeList sorts it by its retried type.
			shape.retry();
		}

		shapes.AddShape(shape);

		if (shapes.TotalRecognized >= 1)
		{
			OneShapePower(ref power);
		}

		// Power combo - at least two symbols
		if (shapes.TotalRecognized >= 2)
		{
			MultiShapePower(ref power);
		}

		return power;
	}
    
    /// <summary>
    /// Each index list holds positions into the base list. AllLines holds both straight and bending
    /// lines, so combination checks can treat them alike.
    /// </summary>
    class ShapeList : List<Shape>
    {
        public ShapeList()
        {
            Triangles = new List<int>();
            Lines = new List<int>();
            Ellipses = new List<int>();
            Sprials = new List<int>();
            BendingLine = new List<int>();
            AllLines = new List<int>();
            unRecognized = new List<int>();
            TotalRecognized = 0;
        }

		public List<int> unRecognized { get; set; }
		public List<int> Lines { get; set; }
		public List<int> BendingLine {get; set;}
		public List<int> AllLines { get; set; }
        public List<int> Ellipses { get; set; }
        public List<int> Sprials { get; set; }
        public List<int> Triangles { get; set; }
        public int TotalRecognized { get; set; }

        public void AddShape(Shape shape)
        {
            if (shape.ShapeType == Shape.Type.NONE || shape.ShapeType == Shape.Type.NULL)
            {
                // The index is taken as Count before base.Add, so it equals the new shape's
                // position. The third shape added, for example, gets 2.
                unRecognized.Add(this.Count);
            }
			else if (shape.ShapeType == Shape.Type.LINE)
			{
				Lines.Add(this.Count);
				AllLines.Add(this.Count);
			}
			else if (shape.ShapeType == Shape.Type.BENDING_LINE)
			{
				BendingLine.Add(this.Count);
				AllLines.Add(this.Count);
			}
			else if (shape.ShapeType == Shape.Type.TRIANGLE)
            {
                Triangles.Add(this.Count);
            }
            else if (shape.ShapeType == Shape.Type.ELLIPSE)
            {
                Ellipses.Add(this.Count);
            }
            else if (shape.ShapeType == Shape.Type.SPIRAL)
            {
                Sprials.Add(this.Count);
            }
            base.Add(shape);

            // Counts every added shape, including unrecognized ones, so it equals Count until
            // Clear resets both.
            TotalRecognized++;
        }

        public void Clear()
        {
            base.Clear();
            Triangles.Clear();
            Lines.Clear();
            Sprials.Clear();
            Ellipses.Clear();
            BendingLine.Clear();
			AllLines.Clear();
			unRecognized.Clear();
            TotalRecognized = 0;
        }
    }

    /// <summary>
    /// SPIRAL needs exactly one spiral. Otherwise, any triangle facing DOWN gives TRIANGLE_DEFENCE.
    /// </summary>
    private void OneShapePower(ref Power power)
    {
        if (shapes.Sprials.Count == 1)
        {
            power = Power.SPIRAL;
        }
        else if (shapes.Triangles.Count >= 1)
        {
            foreach (int i in shapes.Triangles)
			{
				if (shapes[i].Facing == Shape.Direction.DOWN)
				{
					power = Power.TRIANGLE_DEFENCE;
				}
            }
        }
    }

    private void MultiShapePower(ref Power power)
    {
		// LOLLIPOP needs a line of either kind whose Ymax point's x lies within an ellipse's x
		// extent, with both its Ymin.y and Ymax.y smaller than the ellipse's. The first such pair
		// returns at once, so the arrow check is not reached.
		if (shapes.Ellipses.Count >= 1)
		{
			foreach (int li in shapes.AllLines)
			{
				Shape lin = shapes[li];
				for (int ei = 0; ei < shapes.Ellipses.Count; ei++)
				{
					Shape elp = shapes[shapes.Ellipses[ei]];
					if (Soldevia.MathFunc.InRange(lin.Ymax.x, elp.Xmin.x, elp.Xmax.x, false) && lin.Ymin.y < elp.Ymin.y && lin.Ymax.y < elp.Ymax.y)
					{
						power = Power.LOLLIPOP;
						return;
					}
				}
			}
		}
		

		// Line up
		if (shapes.AllLines.Count >= 2)
		{
			foreach (int li in shapes.Lines)
			{
				Shape l1 = shapes[li];
				if (l1.Facing == Shape.Direction.DOWN)
				{
					foreach (int bi in shapes.BendingLine)
					{
						if (shapes[bi].Facing == Shape.Direction.UP && shapes[li].Ymax.y < shapes[bi].Ymax.y && shapes[li].Ymin.y < shapes[bi].Ymin.y)
						{
							power = Power.UP_ARROW;
							return;
						}
					}
				}
			}
		}
    }
}
