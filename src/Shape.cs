/*
 * Classifies a drawn stroke, given as a list of image points, as a dot, line, bending line,
 * triangle, ellipse or spiral, and reports its start and facing directions. Each result is a lazy
 * property. Reading ShapeType runs IdentifyShape, which picks a Douglas–Peucker tolerance from the
 * bounding-box size and the raw angle factor when none is set. It then simplifies the points,
 * hands them to the Image histograms and tests closure, corner counts, quadrant triangles and
 * self-intersections. ClearCalculatedData resets the caches but keeps the extremes, the raw angles
 * and the Image object, and retry rescales both tolerances and clears, so the next read
 * reclassifies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Soldevia;

public class Shape {
    /// <summary>
    /// Base for the point-count thresholds: 2 simplified points or fewer give a line, 3 a bending
    /// line, 4 a triangle candidate, and 5 is the minimum for a spiral.
    /// </summary>
    private const int Triangle_Count = 5;

    private const float SharpAngle = 1.8325958f;       // 105°
    private const float ReallySharpAngle = 1.0471976f; // 60°

    /// <summary>
    /// DP_StartEpsilon_high and the caps below set the starting tolerance and its upper bound in
    /// GetDynamicDouglasPeucer, which applies the cap after the angle factor.
    /// </summary>
    private const float DP_StartEpsilon_high = 2.5f;
    private const float DP_StartEpsilon_low = 1f;
    private const float DP_Multiplier_add_rotation_up = 1.5f;
    private const float DP_Multiplier_add_rotation_down =  1.5f * 3;
    private const float DP_Angle_Factor_max = 10f;
    private const float DP_Epsilon_high_max = 200;
    private const float DP_Epsilon_low_max = 100;

    /// <summary>
    /// Radian limits for a LINE's facing: within ±0.75 is LEFT, and beyond ±2.25 (three times as
    /// wide) is RIGHT.
    /// </summary>
    private const float facingDirectionLeftRotation = 0.75f;
    private const float facingDirectionRightRotation = (3f * facingDirectionLeftRotation);

    /// <summary>
    /// Base distance for IsClosedAlgorithm, raised by closedBigAreaAddition for shapes whose area
    /// exceeds shapeSizeBound.
    /// </summary>
    private const float isClosedDeltaSimple = 15f;
    private const float closedBigAreaAddition = 5f;
    /// <summary>
    /// Instance field computed from the static Image.Scale when each Shape is created, then
    /// compared with the truncated Area and OuterArea.
    /// </summary>
    private float shapeSizeBound = Image.Scale.x * Image.Scale.y/3.5f;

    /// <summary>
    /// AreaRelativity above this makes retry grow the tolerances; otherwise they shrink.
    /// </summary>
    private const float relativeBig = 250f;

    /// <summary>
    /// Cache for AreaRelativity, where 0 means not yet computed.
    /// </summary>
    private float areaRelativity = 0;

    public enum Axis {
        X = 0,
        Y = 1
    }

    /// <summary>
    /// NULL means not yet identified and makes ShapeType run IdentifyShape; NONE means
    /// identification ran and nothing matched.
    /// </summary>
    public enum Type {
        NULL,
        NONE,
        DOT,
        LINE,
        BENDING_LINE,
        TRIANGLE,
        RECTANGLE,
        ELLIPSE,
        SPIRAL
    }

    /// <summary>
    /// NULL means not computed yet; SEVERAL is the fallback when no single direction holds.
    /// </summary>
    public enum Direction {
        NULL,
        RIGHT,
        LEFT,
        UP,
        DOWN,
        SEVERAL
    }

    public class Angles : Frequency {
        public float factor = 1f;

        /// <summary>
        /// factor restarts at 2 and gains 1 for each derivate entry whose magnitude lies strictly
        /// between 1 and 3. Each sample passed to Add is the atan2 from a point back to the point k
        /// steps earlier.
        /// </summary>
        public void Calculate(Image.Point[] point) {
            float _radian = 0.0f;
            factor = 2f;
            SetSize(point.Length);
            // Long strokes are sampled sparsely: 100 points give k = 4 and 24 samples, at indices
            // 4, 8, ..., 96.
            int k = point.Length < 75 ? 1 : 4;

            for (int i = k; i < point.Length; i += k) {
                _radian = Mathf.Atan2(point[i - k].y - point[i].y, point[i - k].x - point[i].x);
                Add(_radian);
            }

            float sum = 0f;
            foreach (var angle in derivate) {
                sum += Mathf.Abs(angle);
                if (Mathf.Abs(angle) < 3f && Mathf.Abs(angle) > 1f) {
                    factor++;
                }
            }
            // When the magnitudes of all entries sum below 4, factor is fixed at 4, which then
            // scales the Douglas–Peucker tolerance.
            factor = sum < 4f ? 4f : factor;
        }
    }

    /// <summary>
    /// Image point plus its index in data; the constructor's int.MaxValue values mark it as unset
    /// for MinAndMaxValues.
    /// </summary>
    public class EdgePoint : Image.Point {

        public EdgePoint() : base(int.MaxValue, int.MaxValue) {
            index = int.MaxValue;
        }

        public int index {
            get;
            set;
        }
    }



    /// <summary>
    /// Copies the points into an array. ID comes from a static counter shared by all shapes, and
    /// the extremes and Image start null so they are built on first read.
    /// </summary>
    public Shape(List<Image.Point> outData, TrailRenderer trail) {
        ID = IDcounter++;
        correspondingDraw = trail;
        data = outData.ToArray();
        xminData = null;
        xmaxData = null;
        yminData = null;
        ymaxData = null;
        matrix = null;
        ClearCalculatedData();
    }

    static uint IDcounter = 0;


    /// <summary>
    /// Resets each cached result to its unset value so the next read recomputes it. Setting
    /// Simplifyed to null makes the next simplification use the current tolerance. The extremes,
    /// AngleRaw, the Image, both tolerances and ID survive, which lets retry reuse them.
    /// </summary>
    public void ClearCalculatedData() {
        ShapeType = Type.NULL;
        startsToData = Direction.NULL;
        faceToData = Direction.NULL;
        isClosedShape = null;
        cross = null;
        outerAreaData = 0;
        areaRelativity = 0;
        areaData = 0;
        isSpiral = null;
        intersections = null;
        angleSimplified = null;
        centroidData = null;
        Simplifyed = null;
    }




    /// <summary>
    /// Classifies a closed stroke by its simplified point count. Because &amp;&amp; binds before
    /// ||, the first branch takes exactly 4 points, or 5 when the Y histogram has under 3 peaks and
    /// the corner counts fit. It yields TRIANGLE only if image.YWeight is UP and otherwise leaves
    /// the NONE set by IdentifyShape.
    /// </summary>
    void CheckClosedShape() {
        if (Simplifyed.Count == Triangle_Count - 1 ||
            Simplifyed.Count <= Triangle_Count &&
               image.HistogramY.PeaksCount < 3 &&
               (
                  (ReallySharpAngles.InRange(1f,2f) || (SharpAngles.InRange(2f,2f)))
               )) {
            if (image.YWeight == Direction.UP) {
                ShapeType = Type.TRIANGLE;
            }
            return;
        } else if (Simplifyed.Count.InRange(6f,8f)) {
            // Every angle under 60° is also under 105°, so ReallySharpAngles never exceeds
            // SharpAngles; both are recounted on each read.
            if (ReallySharpAngles.InRange(1f,2f) && SharpAngles.InRange (1f,2f)) {
                ShapeType = Type.TRIANGLE;
            } else if (image.HistogramX.PeaksCount.InRange(2f,3f) && image.HistogramY.PeaksCount.InRange(2f,3f)) {
                ShapeType = Type.ELLIPSE;
            } else if (image.PeaksTotal < 4 && IsEllipse()) {
                ShapeType = Type.ELLIPSE;
            }
            return;
        } else {
            if (IsSpiral) {
                ShapeType = Type.SPIRAL;
            } else if (IsEllipse()) {
                ShapeType = Type.ELLIPSE;
            }
            return;
        }
    }

    /// <summary>
    /// Runs on the first read of ShapeType. The &amp;&amp; short-circuits, so Area is read only for
    /// strokes under 3 raw points. A tolerance is computed only when none is set, which keeps one
    /// scaled by retry. Simplifyed is read after that because its first read fixes the point set
    /// with the tolerance in effect.
    /// </summary>
    void IdentifyShape() {
        ShapeType = Type.NONE;
        if ((data.Length < Triangle_Count - 2) && (Area < Triangle_Count)) {
            ShapeType = Type.DOT;
            return;
        }
        if (douglasPeuckerEpsilon == 0) {
            GetDynamicDouglasPeucer();
        }
        image.UseData(Simplifyed);

        // Open or short strokes: 2 or fewer simplified points give LINE and 3 give BENDING_LINE;
        // open strokes with more points become SPIRAL or BENDING_LINE.
        if (Simplifyed.Count <= Triangle_Count-2) {
            if (Simplifyed.Count <= Triangle_Count-3) {
                typeData = Type.LINE;
                return;
            }
            typeData = Type.BENDING_LINE;
            return;
        } else if (IsClosed) {
            CheckClosedShape();
            return;
        } else if (IsSpiral) {
            ShapeType = Type.SPIRAL;
            return;
        } else {
            ShapeType = Type.BENDING_LINE;
            return;
        }
    }


    private bool IsEllipse() {
        bool[] quadrantsPassed;
        return IsEllipse(out quadrantsPassed);
    }



    /// <summary>
    /// Checks that the stroke between each pair of neighbouring extreme points stays inside the
    /// triangle they form with the matching bounding-box corner. quadrantPassed[k] is set only
    /// when quadrant k passes, so on an early false the later entries stay false.
    /// </summary>
    bool IsEllipse(out bool[] quadrantPassed) {
        int start = 0, end = 0;
        bool profile = true;
        int pointIndex = 0;
        // Each quadrant tests only the middle of its index span, skipping a quarter of all points
        // at each end. Example: 100 points give offset 25, and a span from Ymax.index 10 to
        // Xmax.index 80 tests indices 35 to 54. A span of 50 or less tests nothing and passes.
        int offset = data.Length/4;
        quadrantPassed = new bool[4];

        // Each quadrant's triangle joins two neighbouring extremes through the box corner that
        // lies between them.
        Image.Point Xc0 = new Image.Point(Xmax.x,Ymax.y);
        Image.Point Yc0 = new Image.Point(Xmax.x,Ymin.y);
        Image.Point Xc1 = new Image.Point(Xmin.x,Ymax.y);
        Image.Point Yc1 = new Image.Point(Xmin.x,Ymin.y);

        // profile becomes false when the extremes' indices run in the cyclic order Ymin, Xmax,
        // Ymax, Xmin from any starting one; that swaps start and end in every quadrant below.
        if ((Ymin.index < Xmax.index && Xmax.index < Ymax.index && Ymax.index < Xmin.index)     ||
            (Xmax.index < Ymax.index && Ymax.index < Xmin.index && Xmin.index < Ymin.index)     ||
            (Ymax.index < Xmin.index && Xmin.index < Ymin.index && Ymin.index < Xmax.index)     ||
            (Xmin.index < Ymin.index && Ymin.index < Xmax.index && Xmax.index < Ymax.index)
            ) {
            profile = false;
        }
        if (profile) {
            start = Ymax.index;
            end = Xmax.index;
        } else {
            start = Xmax.index;
            end = Ymax.index;
        }

        for (pointIndex = start + offset; pointIndex < end - offset; pointIndex++) {
            // An index past the end jumps back to offset, while the loop bound stays end - offset.
            if (pointIndex > data.Length - 1) {
                pointIndex = offset;
            }

            // Points on the two lines through the corner, which carry two of the triangle's sides,
            // are not tested.
            if (data[pointIndex].x == Xc0.x || data[pointIndex].y == Xc0.y) {
                continue;
            }

            // The first point outside ends the whole test, so this quadrant's entry and all later
            // ones stay false.
            if (!MathFunc.PointInsideTriangle(data[pointIndex].AsVector, Ymax.AsVector, Xc0.AsVector, Xmax.AsVector)) {
                return false;
            }
        }
        quadrantPassed[0] = true;

        if (profile) {
            start = Xmax.index;
            end = Ymin.index;
        } else {
            start = Ymin.index;
            end = Xmax.index;
        }

        for (pointIndex = start + offset; pointIndex < end - offset; pointIndex++) {
            if (pointIndex > data.Length - 1) {
                pointIndex = offset;
            }

            if (data[pointIndex].x == Yc0.x || data[pointIndex].y == Ymin.y) {
                continue;
            }

            if (!MathFunc.PointInsideTriangle(data[pointIndex].AsVector, Xmax.AsVector, Yc0.AsVector, Ymin.AsVector)) {
                return false;
            }
        }
        quadrantPassed[1] = true;

        if (profile) {
            start = Ymin.index;
            end = Xmin.index;
        } else {
            start = Xmin.index;
            end = Ymin.index;
        }

        for (pointIndex = start + offset; pointIndex < end - offset; pointIndex++) {
            if (pointIndex > data.Length - 1) {
                pointIndex = offset;
            }

            if (data[pointIndex].x == Yc1.x || data[pointIndex].y == Yc1.y) {
                continue;
            }
            if (!MathFunc.PointInsideTriangle(data[pointIndex].AsVector, Ymin.AsVector, Yc1.AsVector, Xmin.AsVector)) {
                return false;
            }
        }
        quadrantPassed[2] = true;

        if (profile) {
            start = Xmin.index;
            end = Ymax.index;
        } else {
            start = Ymax.index;
            end = Xmin.index;
        }

        for (pointIndex = start + offset; pointIndex < end - offset; pointIndex++) {
            if (pointIndex > data.Length - 1) {
                pointIndex = offset;
            }

            if (data[pointIndex].x == Xc1.x || data[pointIndex].y == Xc1.y) {
                continue;
            }
            if (!MathFunc.PointInsideTriangle(data[pointIndex].AsVector, Ymax.AsVector, Xc1.AsVector, Xmin.AsVector)) {
                return false;
            }
        }
        quadrantPassed[3] = true;
        return true;
    }



    void IsClosedAlgorithm() {
        // Distance of the first point from the line through the last two points, so data needs at
        // least two points.
        float distance = MathFunc.DistancePointLine(data[0].AsVector, data[data.Length - 1].AsVector, data[data.Length - 2].AsVector);
        // The default is set only while isClosedDelta is 0, so a value scaled by retry keeps its
        // scale.
        if (isClosedDelta == 0) {
            isClosedDelta=isClosedDeltaSimple;
            // Example: the base is 15, and a truncated Area above shapeSizeBound gives 20. Area
            // here comes from the simplified points.
            if ((int) Area > shapeSizeBound) {
                isClosedDelta += closedBigAreaAddition;
            }
        }
        isClosedShape = distance < isClosedDelta;
    }

    /// <summary>
    /// A spiral needs at least 5 simplified points, Ymin no later than Xmin and Ymax no later than
    /// Xmax in drawing order, and the first three ellipse quadrants passing. It also needs an end
    /// point within the box's x or y span, some point near the box centre, and 1 or 2 crossings of
    /// the closing segment.
    /// </summary>
    bool SpiralAlgorithm() {
        if (Simplifyed.Count < Triangle_Count) {
            return false;
        }
        if (Ymin.index > Xmin.index || Ymax.index > Xmax.index) {
            return false;
        }

        bool[] quadrantsPassed;
        IsEllipse(out quadrantsPassed);
        // Only quadrantsPassed[3] is left unchecked, since the spiral's open end need not close the
        // last quadrant.
        if (!quadrantsPassed[0] || !quadrantsPassed[1] || !quadrantsPassed[2]) {
            return false;
        }

        // image_half_width and image_half_height hold the box centre, using integer division,
        // while image_width and image_height hold half the box size. Example: x from 0 to 100 and
        // y from 0 to 60 give centre (50,30), half sizes 50 and 30 and average_size 40, so some
        // point must fall within x 30..70 and y 10..50.
        float image_half_width  = (Xmax.x + Xmin.x)/2;
        float image_half_height = (Ymax.y + Ymin.y)/2;
        float image_width  = (Xmax.x - Xmin.x)/2f;
        float image_height = (Ymax.y - Ymin.y)/2f;
        float average_size = ((float) image_width + (float) image_height)/2f;

        // Fails only when the last point lies outside both the x span and the y span.
        if (!data[data.Length - 1].x.InRange(Xmin.x,Xmax.x) && !data[data.Length - 1].y.InRange(Ymin.y,Ymax.y)) {
            return false;
        }

        bool over = false;
        for (int i = 0; i < data.Length; i++) {
            if (data[i].x.InRange(image_half_width - (float)average_size/2,image_half_width + (float)average_size/2)
                && data[i].y.InRange(image_half_height - (float)average_size/2,image_half_height + (float)average_size/2)) {
                over = true;
                break;
            }
        }
        if (!over) {
            return false;
        }

        if (Intersections.InRange(1f,2f)) {
            return true;
        }
        return false;
    }





    /// <summary>
    /// Angle at center between p1 and p2 by the law of cosines on squared side lengths; sqrt(4ab)
    /// equals twice the product of the two side lengths from center. Example: center (0,0), p1
    /// (1,0) and p2 (0,1) give a=1, b=1, c=2 and cos 0, so π/2. If center equals p1 or p2 the
    /// result is NaN.
    /// </summary>
    float RadianBetweenPoints(Image.Point center, Image.Point p1, Image.Point p2) {
        float a = (float) (center.x - p1.x) * (float) (center.x - p1.x) + (center.y - p1.y) * (center.y - p1.y);
        float b = (float) (center.x - p2.x) * (float) (center.x - p2.x) + (center.y - p2.y) * (center.y - p2.y);
        float c = (float) (p2.x - p1.x) * (float) (p2.x - p1.x) + (p2.y - p1.y) * (p2.y - p1.y);

        return Mathf.Acos((a + b - c)/Mathf.Sqrt(4 * a * b));
    }



    /// <summary>
    /// Segment test on ab and cd using r along ab and s along cd; both within 0..1, endpoints
    /// included, means they meet. Example: a(0,0), b(2,2), c(0,2), d(2,0) give denominator −8 and
    /// numerators −4, so r = s = 0.5 and the result is true.
    /// </summary>
    bool LinesIntersect(Image.Point a, Image.Point b, Image.Point c, Image.Point d) {

        float denominator = ((b.x - a.x) * (d.y - c.y)) - ((b.y - a.y) * (d.x - c.x));
        float numerator1 = ((a.y - c.y) * (d.x - c.x)) - ((a.x - c.x) * (d.y - c.y));
        float numerator2 = ((a.y - c.y) * (b.x - a.x)) - ((a.x - c.x) * (b.y - a.y));

        // Detect coincident lines
        if (denominator == 0) {
            return numerator1 == 0 && numerator2 == 0;
        }

        var r = numerator1/denominator;
        var s = numerator2/denominator;

        return (r >= 0 && r <= 1) && (s >= 0 && s <= 1);
    }



    /// <summary>
    /// Reads the first entry of AngleSimplified.data. The ranges are tested in order, so the first
    /// match wins, and a value matching none falls through to UP.
    /// </summary>
    void GetStartDirection() {
        if (AngleSimplified.data[0].InRange(0.785f,5f,true)) {
            startsToData = Direction.RIGHT; // roateted -45°  RIGHT is correct
        } else if (AngleSimplified.data[0].InRange(4f,5f, false)) {
            startsToData = Direction.DOWN;
        } else if (AngleSimplified.data[0] > 2f) {
            startsToData = Direction.LEFT;
        } else {
            startsToData = Direction.UP;
        }
    }

    void GetFacingDirection() {
        // Starting at SEVERAL means the early returns, and types other than TRIANGLE, LINE and
        // BENDING_LINE, keep it. Reading ShapeType here may run IdentifyShape first.
        Facing = Direction.SEVERAL;
        if (ShapeType == Type.TRIANGLE) {
            // Example: Ymin.y 0, Ymax.y 100 and a rightmost point at y 90 give |−90| > |10|, so a
            // rightmost point near Ymax's row yields DOWN.
            float vertical = Ymin.y - Xmax.y;
            float height = Ymax.y - Xmax.y;
            if (Mathf.Abs(vertical) > Mathf.Abs(height)) {
                Facing = Direction.DOWN;
            } else {
                Facing = Direction.UP;
            }
            return;
        } else if (ShapeType == Type.LINE) {
            // Uses the atan2 from the last point to the first, so a stroke drawn to the left
            // comes out near 0 and is reported LEFT, as the labels here show.
            float linearity = Mathf.Atan2(Simplifyed[0].y - Simplifyed[Simplifyed.Count - 1].y,Simplifyed[0].x - Simplifyed[Simplifyed.Count - 1].x);
            // Angles within ±0.75 are LEFT and angles outside ±2.25 are RIGHT; the rest split by
            // sign, negative to UP and positive to DOWN.
            if (linearity.InRange(-facingDirectionLeftRotation,facingDirectionLeftRotation)) { // rotation left
                Facing = Direction.LEFT;
            } else if (!linearity.InRange(-facingDirectionRightRotation,facingDirectionRightRotation,true)) {   // rotation right
                Facing = Direction.RIGHT;
            } else if (linearity < 0) {
                Facing = Direction.UP;
            } else {
                Facing = Direction.DOWN;
            }
            return;
        } else if (ShapeType == Type.BENDING_LINE) {
            int up = 0;
            int down = 0;

            Vector2 start = Xmin.AsVector;
            // Only strokes with the leftmost point among the first 10 points and the rightmost
            // among the last 10 are judged; others stay SEVERAL.
            if (Xmin.index  > Triangle_Count * 2 || Xmax.index < data.Length - Triangle_Count * 2) {
                return;
            }

            // Each interior point is projected onto the chord Xmin–Ymax before the Ymax index, or
            // onto Ymax–Xmax after it. It counts as up when its y exceeds the projection's y. A
            // projection sharing x or y with the previous one is not counted.
            for (int i = Xmin.index + 1; i < Xmax.index - 1; i++) {
                Vector2 _start;
                Vector2 _end;
                if (i == Ymax.index) {
                    continue;
                } else if (i < Ymax.index) {
                    _start = Xmin.AsVector;
                    _end = Ymax.AsVector;
                } else  {
                    _start = Ymax.AsVector;
                    _end = Xmax.AsVector;
                }
                Vector2 projected = MathFunc.ProjectPointLine(data[i].AsVector, _start, _end);

                if (projected.x != start.x && projected.y != start.y) {
                    if (projected.y < data[i].y) {
                        up++;
                    } else {
                        down++;
                    }
                }
                start = projected;
            }
            // Only a unanimous count gives UP or DOWN; no counted points at all give SEVERAL.
            if (up > 0 && down == 0) {
                Facing = Direction.UP;
            } else if (down > 0 && up == 0) {
                Facing = Direction.DOWN;
            } else {
                Facing = Direction.SEVERAL;
            }
        }
    }

    /// <summary>
    /// Counts interior simplified vertices whose angle to their two neighbours is below
    /// angleSharpness. Endpoints are never counted, so fewer than 3 points give 0.
    /// </summary>
    int CalculateSharpAngles(float angleSharpness) {
        int sharpAngles = 0;
        for (int i = 1; i < Simplifyed.Count - 1; i++) {
            Vector2 left = Simplifyed[i + 1].AsVector;
            Vector2 current = Simplifyed[i].AsVector;
            Vector2 right = Simplifyed[i - 1].AsVector;
            if (MathFunc.AngleBetweenPoints(left,current,right) < angleSharpness) {
                sharpAngles++;
            }
        }
        return sharpAngles;
    }



    /// <summary>
    /// Shoelace formula over the simplified points as a closed polygon; the absolute value removes
    /// the drawing direction. Example: the square (0,0),(10,0),(10,10),(0,10) gives terms 0, 100,
    /// 100 and closing term 0, so half of 200 is 100. An empty list gives 0.
    /// </summary>
    void AreaAlgorithm() {
        int size = Simplifyed.Count;
        areaData = 0F;

        for (int i = 0; i < size - 1; i++) {
            areaData += Simplifyed[i].x * Simplifyed[i + 1].y - Simplifyed[i + 1].x * Simplifyed[i].y;
        }
        if (size > 0) {
            areaData += Simplifyed[size - 1].x * Simplifyed[0].y - Simplifyed[0].x * Simplifyed[size - 1].y;
            areaData *= .5f;
        }

        areaData = Mathf.Abs(areaData);
    }

    /// <summary>
    /// Bounding-box area from the four extremes, used for tolerance selection and AreaRelativity.
    /// </summary>
    void OuterAreaAlgorithm() {
        outerAreaData = (Xmax.x - Xmin.x) * (Ymax.y - Ymin.y);
    }

    /// <summary>
    /// Polygon centroid sums over the simplified points, including the closing edge, divided by
    /// 6×Area truncated to int. When Area is 0 the division is skipped and the raw sums remain.
    /// </summary>
    void CentroidAlgorithm() {
        int size = Simplifyed.Count;
        centroidData = new Image.Point(0, 0);

        for (int i = 0; i < size - 1; i++) {
            centroidData.x += (Simplifyed[i].x + Simplifyed[i + 1].x) * (Simplifyed[i].x * Simplifyed[i + 1].y - Simplifyed[i + 1].x * Simplifyed[i].y);
            centroidData.y += (Simplifyed[i].y + Simplifyed[i + 1].y) * (Simplifyed[i].x * Simplifyed[i + 1].y - Simplifyed[i + 1].x * Simplifyed[i].y);
        }
        centroidData.x += (Simplifyed[size - 1].x + Simplifyed[0].x) * (Simplifyed[size - 1].x * Simplifyed[0].y - Simplifyed[0].x * Simplifyed[size - 1].y);
        centroidData.y += (Simplifyed[size - 1].y + Simplifyed[0].y) * (Simplifyed[size - 1].x * Simplifyed[0].y - Simplifyed[0].x * Simplifyed[size - 1].y);

        if (Area != 0) {
            centroidData.x /= (int) (6f * Area);
            centroidData.y /= (int) (6f * Area);
        }
    }



    /// <summary>
    /// Iterative Douglas–Peucker with an explicit stack of index spans. Bits are offset by the
    /// first startIndex, kept in _secondIndex, and all start true. A span's interior is cleared
    /// when no still-valid point lies more than epsilon from its chord; otherwise the span splits
    /// at the farthest point. Span ends are never cleared, so the first and last points always
    /// survive. With epsilon 0, only points lying exactly on their span's chord are dropped.
    /// </summary>
    public BitArray DouglasPeucker(Image.Point[] points, int startIndex, int lastIndex, float epsilon) {
        Stack<KeyValuePair<int, int>> stack = new Stack<KeyValuePair<int, int>>();
        stack.Push(new KeyValuePair<int, int>(startIndex, lastIndex));
        float _new = 0;
        int _secondIndex = startIndex;
        BitArray _validPoints = new BitArray(lastIndex - startIndex + 1, true);

        while (stack.Count > 0) {
            startIndex = stack.Peek().Key;
            lastIndex = stack.Peek().Value;
            stack.Pop();

            float dmax = 0;
            int index = startIndex;

            for (int i = index + 1; i < lastIndex; i++) {
                if (_validPoints[i - _secondIndex]) {
                    _new = MathFunc.DistancePointLine(points[i].AsVector, points[startIndex].AsVector, points[lastIndex].AsVector);
                    if (_new > dmax) {
                        index = i;
                        dmax = _new;
                    }
                }
            }

            if (dmax > epsilon) {
                stack.Push(new KeyValuePair<int, int>(startIndex, index));
                stack.Push(new KeyValuePair<int, int>(index, lastIndex));
            } else {
                for (int i = startIndex + 1; i < lastIndex; i++) {
                    _validPoints[i - _secondIndex] = false;
                }
            }
        }
        return _validPoints;
    }



    /// <summary>
    /// Single pass with strict comparisons, so ties keep the earliest index, while the int.MaxValue
    /// checks let the first point fill all four. Empty data leaves all four at int.MaxValue.
    /// </summary>
    public void MinAndMaxValues() {
        xminData = new EdgePoint();
        xmaxData = new EdgePoint();
        yminData = new EdgePoint();
        ymaxData = new EdgePoint();

        for (int i = 0; i < data.Length; i++) {
            int p_x = data[i].x;
            int p_y = data[i].y;

            if (p_x < xminData.x || xminData.x == int.MaxValue) {
                xminData.x = p_x;
                xminData.y = p_y;
                xminData.index = i;
            }
            if (p_x > xmaxData.x || xmaxData.x == int.MaxValue) {
                xmaxData.x = p_x;
                xmaxData.y = p_y;
                xmaxData.index = i;
            }
            if (p_y < yminData.y || yminData.y == int.MaxValue) {
                yminData.y = p_y;
                yminData.x = p_x;
                yminData.index = i;
            }
            if (p_y > ymaxData.y || ymaxData.y == int.MaxValue) {
                ymaxData.y = p_y;
                ymaxData.x = p_x;
                ymaxData.index = i;
            }



        }
    }



    /// <summary>
    /// Picks the start tolerance and its cap by the truncated bounding-box area: above
    /// shapeSizeBound, above 3/4 of it, above 1/2 of it, or smaller. It then multiplies by
    /// AngleRaw.factor and clamps. Example: a large box with factor 5 gives 2.5×5 = 12.5 under a
    /// cap of 200, and the smallest class with factor 4 gives 0.625×4 = 2.5 under a cap of 50.
    /// </summary>
    void GetDynamicDouglasPeucer() {
        float heighest;
        if ((int) OuterArea > shapeSizeBound) {
            douglasPeuckerEpsilon = DP_StartEpsilon_high;
            heighest = DP_Epsilon_high_max;
        } else if ((int) OuterArea > shapeSizeBound * 0.75f) {
            douglasPeuckerEpsilon = DP_StartEpsilon_high * 0.75f;
            heighest = DP_Epsilon_high_max * 0.75f;
        } else if ((int) OuterArea > shapeSizeBound * 0.5f) {
            douglasPeuckerEpsilon = DP_StartEpsilon_high/2;
            heighest = DP_Epsilon_low_max;
        } else {
            douglasPeuckerEpsilon = DP_StartEpsilon_high/4;
            heighest = DP_Epsilon_low_max * 0.5f;
        }
        douglasPeuckerEpsilon *= AngleRaw.factor;
        douglasPeuckerEpsilon = douglasPeuckerEpsilon < heighest ? douglasPeuckerEpsilon : heighest;

    }











    #region misc
    public uint ID {
        get;
        private set;
    }

    public TrailRenderer correspondingDraw {
        get;
        set;
    }

    public Image.Point[] data {
        get;
        set;
    }

    /// <summary>
    /// 0 means unset; IdentifyShape computes it and retry rescales it.
    /// </summary>
    public float douglasPeuckerEpsilon {
        get;
        set;
    }

    /// <summary>
    /// 0 means unset; IsClosedAlgorithm fills the default and retry rescales it.
    /// </summary>
    public float isClosedDelta {
        get;
        set;
    }

    /// <summary>
    /// Computed as (box area² − Area²)/Area. Example: box area 100 and Area 50 give (10000−2500)/50
    /// = 150. An Area of 0 gives infinity, or NaN when the box area is also 0.
    /// </summary>
    public float AreaRelativity {
        get {
            if (areaRelativity == 0) {
                float area = (Xmax.x - Xmin.x) * (Ymax.y - Ymin.y);
                areaRelativity = (Mathf.Pow(area,2) - Mathf.Pow(Area,2))/Area;
            }
            return areaRelativity;
        }
        set {
            areaRelativity = value;
        }
    }

    /// <summary>
    /// Scales both tolerances from the current AreaRelativity, then clears the results so the
    /// next read uses the scaled tolerances.
    /// </summary>
    public void retry() {
        // Example: an epsilon of 10 becomes 13 when relativity exceeds 250 and 4.5 otherwise. The
        // shrink path floors epsilon at 1, so 2 and even 0 become 1, and NaN relativity takes that
        // path. An isClosedDelta of 0 stays 0 and gets its default again.
        if (!float.IsNaN(AreaRelativity) && AreaRelativity > relativeBig) {
            douglasPeuckerEpsilon *= 1.3f;
            isClosedDelta *= 1.3f;
        } else {
            douglasPeuckerEpsilon *= 0.45f;
            douglasPeuckerEpsilon = douglasPeuckerEpsilon < 1 ? 1 : douglasPeuckerEpsilon;
            isClosedDelta *= 0.5f;
        }
        ClearCalculatedData();
    }


    public ImageDebug<float> debug = new ImageDebug<float>();



    #endregion misc

    #region lazy
    /// <summary>
    /// Each property below computes on first read while its backing field holds the unset value.
    /// Numeric caches use 0 as unset, so a genuine zero is recomputed on every read.
    /// </summary>
    private Type typeData;
    public Type ShapeType {
        get {
            if (typeData == Type.NULL)
                IdentifyShape();
            return typeData;
        }
        private set {
            typeData = value;
        }
    }

    private Image matrix;
    /// <summary>
    /// Created on first use and reused across clears; IdentifyShape passes it the simplified points
    /// through UseData.
    /// </summary>
    public Image image {
        get {
            if (matrix == null)
                matrix = new Image();
            return matrix;
        }
        private set {
            matrix = value;
        }
    }

    private EdgePoint xminData;
    /// <summary>
    /// Reading any one extreme fills all four in a single pass.
    /// </summary>
    public EdgePoint Xmin {
        get {
            if (xminData == null)
                MinAndMaxValues();
            return xminData;
        }
        private set {
            xminData = value;
        }
    }

    private EdgePoint xmaxData;
    public EdgePoint Xmax {
        get {
            if (xmaxData == null)
                MinAndMaxValues();
            return xmaxData;
        }
        private set {
            xmaxData = value;
        }
    }

    private EdgePoint yminData;
    public EdgePoint Ymin {
        get {
            if (yminData == null)
                MinAndMaxValues();
            return yminData;
        }
        private set {
            yminData = value;
        }
    }

    private EdgePoint ymaxData;
    public EdgePoint Ymax {
        get {
            if (ymaxData == null)
                MinAndMaxValues();
            return ymaxData;
        }
        private set {
            ymaxData = value;
        }
    }

    private bool? cross;
    /// <summary>
    /// Tests pairs of raw segments at least two apart and stops at the first crossing. The first
    /// and last segments are not included.
    /// </summary>
    public bool LinesCross {
        get {
            if (!cross.HasValue) {
                cross = false;
                for (int i = 1; i < data.Length - 2; i++) {
                    for (int j = i + 2; j < data.Length - 2; j++) {
                        cross = LinesIntersect(data[i],data[i + 1],data[j],data[j + 1]);
                        if (cross.Value) {
                            break;
                        }
                    }
                    if (cross.Value) {
                        break;
                    }
                }
            }
            return cross.Value;
        }
        set {
            cross = value;
        }
    }

    private int? intersections;
    /// <summary>
    /// Counts simplified segments that cross the closing segment from the last point back to the
    /// first, leaving out the two segments touching it. Example: 6 points test (3,4), (2,3) and
    /// (1,2).
    /// </summary>
    public int Intersections {
        get {
            if (!intersections.HasValue) {
                intersections = 0;
                for (int i = Simplifyed.Count - 2; i > 1; i--) {
                    if (LinesIntersect(Simplifyed[Simplifyed.Count - 1],Simplifyed[0],Simplifyed[i],Simplifyed[i - 1])) {
                        intersections = intersections + 1;
                    }
                }
            }
            return intersections.Value;
        }
    }

    private float areaData;
    public float Area {
        get {
            if (areaData == 0) {
                AreaAlgorithm();
            }
            return areaData;
        }
    }

    private float outerAreaData;
    public float OuterArea {
        get {
            if (outerAreaData == 0) {
                OuterAreaAlgorithm();
            }
            return outerAreaData;
        }
    }

    private Image.Point centroidData;
    public Image.Point Centroid {
        get {
            if (centroidData == null) {
                CentroidAlgorithm();
            }
            return centroidData;
        }
    }

    private bool? isClosedShape;
    public bool IsClosed {
        get {
            if (!isClosedShape.HasValue) {
                IsClosedAlgorithm();
            }
            return isClosedShape.Value;
        }
        private set {
            isClosedShape = value;
        }
    }

    private bool? isSpiral;
    public bool IsSpiral {
        get {
            if (!isSpiral.HasValue) {
                isSpiral = SpiralAlgorithm();
            }
            return isSpiral.Value;
        }
        private set {
            isSpiral = value;
        }
    }

    private List<Image.Point> simpleData;
    /// <summary>
    /// The first read runs DouglasPeucker over all data with the tolerance current then; the call
    /// starts at 0, so bit i matches data[i].
    /// </summary>
    public List<Image.Point> Simplifyed {
        get {
            if (simpleData == null) {
                simpleData = new List<Image.Point>();
                var validPoints = DouglasPeucker(data, 0, data.Length - 1, douglasPeuckerEpsilon);
                for (int i = 0; i < validPoints.Count; i++) {
                    if (validPoints[i]) {
                        simpleData.Add(data[i]);
                    }
                }
            }
            return simpleData;
        }
        private set {
            simpleData = value;
        }
    }

    private Direction startsToData;
    public Direction StartDirection {
        get {
            if (startsToData == Direction.NULL) {
                GetStartDirection();
            }
            return startsToData;
        }
        private set {
            startsToData = value;
        }
    }

    private Direction faceToData;
    public Direction Facing {
        get {
            if (faceToData == Direction.NULL) {
                GetFacingDirection();
            }
            return faceToData;
        }
        private set {
            faceToData = value;
        }
    }

    private Angles angleRaw;
    /// <summary>
    /// Angles of the raw points; its factor feeds the tolerance and it survives
    /// ClearCalculatedData.
    /// </summary>
    public Angles AngleRaw {
        get {
            if (angleRaw == null) {
                angleRaw = new Angles();
                angleRaw.Calculate(data);
            }
            return angleRaw;
        }
        set {
            angleRaw = value;
        }
    }
    private Angles angleSimplified;
    /// <summary>
    /// Angles of the simplified points, rebuilt after each clear.
    /// </summary>
    public Angles AngleSimplified {
        get {
            if (angleSimplified == null) {
                angleSimplified = new Angles();
                angleSimplified.Calculate(Simplifyed.ToArray());
            }
            return angleSimplified;
        }
        set {
            angleSimplified = value;
        }
    }



    private int sharpAngles;
    /// <summary>
    /// Recounted from Simplifyed on every read with the 105° limit, so a value set here is replaced
    /// on the next read.
    /// </summary>
    public int SharpAngles {
        get {
            sharpAngles = CalculateSharpAngles(SharpAngle);
            return sharpAngles;
        }
        set {
            sharpAngles = value;
        }
    }



    private int reallySharpAngles;
    /// <summary>
    /// Same as SharpAngles but with the 60° limit.
    /// </summary>
    public int ReallySharpAngles {
        get {
            reallySharpAngles = CalculateSharpAngles(ReallySharpAngle);
            return reallySharpAngles;
        }
        set {
            reallySharpAngles = value;
        }
    }
    #endregion
}
