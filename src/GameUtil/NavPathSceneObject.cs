/*
 * Draws a navigation path as a Unity mesh strip with pulses of colour travelling along it. Each
 * render rebuilds vertex positions and colours from the path points: segments are cut at pulse
 * edges, each cut emitting two vertex pairs at one spot (bright start colour, then dim end colour)
 * for a hard edge, and corners are mitred by GetBorderOffset. update only advances the clock that
 * moves the pulses, while setAlpha and setColor scale and tint what render draws. Outside game
 * mode no Unity object or mesh is created.
 */
using System;
using System.Collections.Generic;
using Gfx;
using Math;
using Nav;
using Scene;
using UnityEngine;
using Util;

namespace GameUtil {
  public class NavPathSceneObject : SceneObject {
    public static readonly float LINE_WIDTH = 3.0f;
    public static readonly float PULSE_LENGTH = 200.0f;
    public static readonly float PULSE_DURATION = 3.0f;
    /// <summary>
    /// In the corner loop the spacing multiplier is picked by the type of the point a segment runs
    /// into; index 1 spaces pulses 15 times further apart.
    /// </summary>
    public static readonly float[] SPD_MODIFIERS = new float[] {1.0f, 15.0f};

    private readonly List<Vector2> vertPositions_ = new List<Vector2>();
    private readonly List<Color32> vertColors_ = new List<Color32>();
    /// <summary>
    /// Indexed by SIZE * first point type + second point type of a segment; end colours are the dim
    /// tails of pulses.
    /// </summary>
    private readonly Color[] startColors_ = 
        new Color[MathUtil.Square(NavPathPointType.SIZE)];
    private readonly Color[] endColors_ = 
        new Color[MathUtil.Square(NavPathPointType.SIZE)];

    private float currTime_;
    private float offsetRatio_;
    private float alpha_;
    private List<NavPathPoint> navPoints_;

    private GameObject gameObj_;
    private Mesh mesh_;

    public NavPathSceneObject(NavGridPath navPath, SceneType sceneType,
        float offsetRatio, Color pathColor) :
        base(sceneType) {
      if (EditorUtilWrapper.IN_GAME_MODE) {
        gameObj_ = new GameObject("NavPathSceneObject", typeof(MeshRenderer),
            typeof(MeshFilter));
        Renderer renderer = gameObj_.GetComponent<Renderer>();
        MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();

        mesh_ = meshFilter.mesh;

        renderer.sharedMaterial = VectorArt.WHITE_MATERIAL;
        renderer.shadowCastingMode =
            UnityEngine.Rendering.ShadowCastingMode.Off;
        renderer.receiveShadows = false;

        setGameObjRef(gameObj_);
      }

      offsetRatio_ = offsetRatio;
      navPoints_ = navPath.getPathPoints();

      setColor(pathColor);
    }

    private NavPathSceneObject(NavPathSceneObject o) : base(o) {
      currTime_ = o.currTime_;
      alpha_ = o.alpha_;
      offsetRatio_ = o.offsetRatio_;

      if (EditorUtilWrapper.IN_GAME_MODE) {
        gameObj_ = GameObject.Instantiate(o.gameObj_) as GameObject;
        MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();

        mesh_ = meshFilter.mesh;

        setGameObjRef(gameObj_);
      }
    }

    public static NavPathSceneObject DUMMY {
      get {
        return new NavPathSceneObject();
      }
    }

    private NavPathSceneObject() {
    }

    /// <summary>
    /// The three pairings involving the normal type use the given colour at half alpha, and two
    /// portal-open points use lightened orange. The first four end colours are those start colours
    /// darkened and given alpha 0.0167, so each pulse fades to nearly clear.
    /// </summary>
    public void setColor(Color color) {
      int sizeSqrd = NavPathPointType.SIZE.val_;

      startColors_[sizeSqrd * (int) NavPathPointType.NORMAL +
          (int) NavPathPointType.NORMAL] =
          ColorUtil.CreateColor(color, 0.5f);
      startColors_[sizeSqrd * (int) NavPathPointType.NORMAL +
          (int) NavPathPointType.PORTAL_OPEN] =
          ColorUtil.CreateColor(color, 0.5f);
      startColors_[sizeSqrd * (int) NavPathPointType.PORTAL_OPEN +
          (int) NavPathPointType.NORMAL] =
          ColorUtil.CreateColor(color, 0.5f);
      startColors_[sizeSqrd * (int) NavPathPointType.PORTAL_OPEN +
          (int) NavPathPointType.PORTAL_OPEN] =
          ColorUtil.CreateColor(ColorUtil.LightenedCopy(
              ColorUtil.ORANGE, 0.15f), 0.5f);

      endColors_[0] = ColorUtil.CreateColor(
          ColorUtil.DarkenedCopy(startColors_[0], 0.67f), 0.0167f);
      endColors_[1] = ColorUtil.CreateColor(
          ColorUtil.DarkenedCopy(startColors_[1], 0.67f), 0.0167f);
      endColors_[2] = ColorUtil.CreateColor(
          ColorUtil.DarkenedCopy(startColors_[2], 0.67f), 0.0167f);
      endColors_[3] = ColorUtil.CreateColor(
          ColorUtil.DarkenedCopy(startColors_[3], 0.67f), 0.0167f);
    }

    public void setAlpha(float alpha) {
      alpha_ = UnityEngine.Mathf.Clamp01(alpha);
    }

    public float getAlpha() {
      return alpha_;
    }

    public override void update(float elapsedTime) {
      base.update(elapsedTime);

      currTime_ += elapsedTime;
    }

    public void applyNavPath(NavGridPath path) {
      navPoints_ = path.getPathPoints();
    }

    /// <summary>
    /// Vertices form independent quads of four, two pairs each; vertices 0-3 give triangles (2,3,1)
    /// and (2,0,1). updateVerts closes one quad and opens the next with two pairs at the same
    /// position, so its count is a multiple of four: two start vertices, four per cut or corner,
    /// two end vertices. UVs are the raw 2D positions.
    /// </summary>
    public override void render(int offsetX, int offsetY) {
      updateVerts();

      int vertCount = vertPositions_.Count;
      Vector2[] verts2D = vertPositions_.ToArray();
      Vector3[] verts3D = PolygonUtil.To3D(verts2D);
      Color32[] colors = vertColors_.ToArray();
      int[] triangles = new int[(vertCount / 4) * (3 * 2)];
      int index = -1;

      for (int i = 0; i < vertCount; i += 4) {
        triangles[++index] = i + 2;
        triangles[++index] = i + 3;
        triangles[++index] = i + 1;
        triangles[++index] = i + 2;
        triangles[++index] = i;
        triangles[++index] = i + 1;
      }

      mesh_.Clear();

      mesh_.vertices = verts3D;
      mesh_.triangles = triangles;
      mesh_.uv = verts2D;
      mesh_.colors32 = colors;
    }

    /// <summary>
    /// Needs at least two path points, since points 0 and 1 are read directly.
    /// </summary>
    private void updateVerts() {
      vertPositions_.Clear();
      vertColors_.Clear();
      // pulseLength holds the distance to the next pulse edge: currTime_ 1.5 gives 200 * 1.5 / 3 =
      // 100, and offsetRatio_ 0.25 adds 50, leaving 150.
      float pulseLength = PULSE_LENGTH * (currTime_ % PULSE_DURATION) /
          PULSE_DURATION;
      pulseLength = (pulseLength + PULSE_LENGTH * offsetRatio_) %
          PULSE_LENGTH;

      float halfLineWidth = LINE_WIDTH * 0.5f;
      Vector2 a;
      Vector2 b;
      Vector2 c;
      Vector2 d;
      Vector2 entryOffset;
      Vector2 exitOffset;
      Vector2 aToB;
      float aToBDist;
      Vector2 bToC;
      bool prevWeird = false;
      bool wasWeird;
      NavPathPointType aType;
      NavPathPointType bType;

      a = navPoints_[0].getPosition();
      b = navPoints_[1].getPosition();

      bToC = a - b;
      bToC.Normalize();

      aToB = b - a;
      aToBDist = aToB.magnitude;
      aToB.Normalize();

      aType = navPoints_[0].getType();
      bType = navPoints_[1].getType();

      int colorIndex = NavPathPointType.SIZE * (int) aType + (int) bType;

      Color startColor = startColors_[colorIndex];
      Color endColor = endColors_[colorIndex];

      startColor.a *= alpha_;
      endColor.a *= alpha_;

      // The path start is cut square: its two vertices lie half the line width either side of
      // point 0, across the first segment.
      entryOffset = Vector2Util.PerpCopy(aToB);
      entryOffset *= halfLineWidth;

      vertPositions_.Add(a - entryOffset);
      vertPositions_.Add(a + entryOffset);

      // A vertex's colour depends on how far it sits past the last edge: with 150 still to go, t =
      // 1 - 150/200 = 0.25, a quarter of the way from end to start colour.
      Color c1 = ColorUtil.LerpColor(endColor, startColor,
          1.0f - pulseLength / PULSE_LENGTH);

      vertColors_.Add(c1);
      vertColors_.Add(vertColors_.Last());

      aType = bType;
      bToC = aToB;

      // Each pass handles corner b between segments a→b and b→c, emitting a→b's pulse cuts and b's
      // vertices before shifting a and b forward.
      for (int i = 2, len = navPoints_.Count; i < len; ++i) {
        bType = navPoints_[i].getType();
        c = navPoints_[i].getPosition();

        bToC = c - b;

        float bToCDist = bToC.magnitude;
        bToC.Normalize();

        BorderOffsetInfo borderOffsetInfo = GetBorderOffset(aToB, bToC,
            halfLineWidth);

        wasWeird = borderOffsetInfo.wasWeird_;
        exitOffset = borderOffsetInfo.offset_;

        Vector2 pos = a;
        float aToBDistRemaining = aToBDist;
        float spdModifier = SPD_MODIFIERS[(int) aType];

        // pulseLength is carried between segments in base units, scaled here by the current
        // modifier and unscaled after the cuts, so the phase survives corners; 100 left before a
        // modifier-15 segment becomes 1500.
        pulseLength *= spdModifier;

        // On a full reversal the mitre offset is flipped for b's vertices and flipped back below
        // before it becomes the next entry offset.
        if (aToB == -bToC) {
          exitOffset = -exitOffset;
        }

        if (prevWeird) {
          Vector2 temp = vertPositions_.Last();
          vertPositions_[vertPositions_.Count - 1] =
              vertPositions_[vertPositions_.Count - 2];
          vertPositions_[vertPositions_.Count - 2] = temp;
        }

        // Each cut moves pos on by pulseLength and blends the offset from the entry offset toward
        // the corner's exit offset by distance covered, tapering the strip into the mitre.
        while (aToBDist > pulseLength) {
          aToBDist -= pulseLength;
          pos += aToB * pulseLength;

          d = Vector2Util.Lerp(exitOffset, entryOffset,
              aToBDist / aToBDistRemaining);

          vertPositions_.Add(pos - d);
          vertPositions_.Add(pos + d);

          vertColors_.Add(startColor);
          vertColors_.Add(startColor);

          vertPositions_.Add(pos - d);
          vertPositions_.Add(pos + d);      

          vertColors_.Add(endColor);
          vertColors_.Add(endColor);

          pulseLength = PULSE_LENGTH * SPD_MODIFIERS[(int) aType];
        }

        pulseLength -= aToBDist;
        pulseLength /= SPD_MODIFIERS[(int) aType];

        c1 = ColorUtil.LerpColor(endColor, startColor,
            1.0f - pulseLength / PULSE_LENGTH);
        
        pos += aToB * aToBDist;

        // Two pairs sit at b: the first closes a→b in its colours, the second opens b→c in the
        // colours for b's and c's types.
        vertPositions_.Add(b - exitOffset);
        vertPositions_.Add(b + exitOffset);

        vertColors_.Add(c1);
        vertColors_.Add(c1);

        colorIndex = NavPathPointType.SIZE * (int) aType + (int) bType;
        startColor = startColors_[colorIndex];
        endColor = endColors_[colorIndex];

        startColor.a *= alpha_;
        endColor.a *= alpha_;

        c1 = ColorUtil.LerpColor(endColor, startColor,
            1.0f - pulseLength / PULSE_LENGTH);

        vertPositions_.Add(b - exitOffset);
        vertPositions_.Add(b + exitOffset);

        vertColors_.Add(c1);
        vertColors_.Add(c1);

        if (aToB == -bToC) {
          exitOffset = -exitOffset;
        }

        // Update for next iteration
        entryOffset = exitOffset;
        prevWeird = wasWeird;

        a = b;
        b = c;
        aToBDist = bToCDist;
        aToB = bToC;
        aType = bType;
      }

      colorIndex = NavPathPointType.SIZE * (int) aType + (int) bType;
      startColor = startColors_[colorIndex];
      endColor = endColors_[colorIndex];

      startColor.a *= alpha_;
      endColor.a *= alpha_;

      // Now add the last point vertices;
      aToB = b - a;
      aToBDist = aToB.magnitude;
      aToB.Normalize();

      exitOffset = Vector2Util.PerpCopy(aToB);
      exitOffset *= halfLineWidth;

      Vector2 temp2;
      Vector2 pos2 = a;
      float aToBDistRemaining2 = aToBDist;

      while (aToBDist > pulseLength) {
        aToBDist -= pulseLength;
        pos2 += aToB * pulseLength;

        temp2 = Vector2Util.Lerp(exitOffset, entryOffset,
            aToBDist / aToBDistRemaining2);

        vertPositions_.Add(pos2 - temp2);
        vertPositions_.Add(pos2 + temp2);

        vertColors_.Add(startColor);
        vertColors_.Add(startColor);

        vertPositions_.Add(pos2 - temp2);
        vertPositions_.Add(pos2 + temp2);

        vertColors_.Add(endColor);
        vertColors_.Add(endColor);

        pulseLength = PULSE_LENGTH;
      }

      vertPositions_.Add(b - exitOffset);
      vertPositions_.Add(b + exitOffset);

      // The end point lies pulseLength - aToBDist before the next edge, which gives the same
      // colour ramp as the other vertices.
      c1 = ColorUtil.LerpColor(endColor, startColor,
          1.0f - (pulseLength - aToBDist) / PULSE_LENGTH);

      vertColors_.Add(c1);
      vertColors_.Add(vertColors_.Last());
    }

    /// <summary>
    /// Returns the mitre offset at a corner: perpendicular to the bisector of the two directions,
    /// stretched by 1/|cos| of the angle between bisector and outgoing direction so the strip keeps
    /// halfWidth. Going straight, cos is 1 and the offset is halfWidth; at a right-angle turn cos
    /// is about 0.707, giving about 1.41 × halfWidth.
    /// </summary>
    private static BorderOffsetInfo GetBorderOffset(
        Vector2 prevDir, Vector2 nextDir, float halfWidth) {

      bool weird = false;
      Vector2 offset = nextDir + prevDir;
      offset.Normalize();

      Vector2 perp = Vector2Util.PerpCopy(offset);
      float dot = Vector2Util.Dot(nextDir, offset);

      if (dot > 0) {
        perp *= halfWidth / dot;
      } else if (dot < 0) {
        perp *= halfWidth / -dot;
      } else {
        // A full reversal sums the directions to zero, which Unity's Normalize leaves as zero, so
        // dot and perp are zero; the outgoing perpendicular at halfWidth is used instead and the
        // corner is flagged weird.
        if (perp == Vector2Util.ZERO) {
          weird = true;
          perp = Vector2Util.PerpCopy(nextDir);
          perp.Normalize();
        }
        perp *= halfWidth;
      }

      return new BorderOffsetInfo(perp, weird);
    }

    public override object Clone() {
      NavPathSceneObject o = new NavPathSceneObject(this);

      return o;
    }

    /// <summary>
    /// Destroys the meshes of the object and its children before the object itself, since
    /// destroying a GameObject leaves runtime meshes alive.
    /// </summary>
    public override void free() {
      if (EditorUtilWrapper.IN_GAME_MODE) {
        MeshFilter[] meshFilters = gameObj_.GetComponentsInChildren
            <MeshFilter>(true);

        foreach (MeshFilter mf in meshFilters) {
          if (mf != null && mf.sharedMesh != null) {
            GameObject.Destroy(mf.sharedMesh);
          }
        }

        GameObject.Destroy(gameObj_);
      }

      base.free();
    }
  }
}
