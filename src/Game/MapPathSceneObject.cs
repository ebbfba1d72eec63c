/*
 * Draws a path on the world map between two map buttons as a triangle mesh on its own Unity
 * GameObject. The constructor lays out a polyline of horizontal and vertical legs from the two
 * button positions. updateData then sets visibility and a solid colour from the buttons' playable
 * and won state. While both ends are playable and the end is not won, render rebuilds the mesh
 * with moving dashes whose phase comes from the time accumulated in update. Both vertex builders
 * fill the shared position and colour lists in runs of four per quad, which applyToMesh turns into
 * triangles.
 */
using System;
using System.Collections.Generic;
using Math;
using UnityEngine;
using Gfx;
using Util;


namespace Game {
  public class MapPathSceneObject : Scene.SceneObject {

    /// <summary>
    /// Seconds accumulated by update; read only for the dash phase in updateVerticesAnimated and
    /// copied by the copy constructor.
    /// </summary>
    private float currTime_;

    private MapButton startRef_;
    private MapButton endRef_;

    private GameObject gameObj_;
    private Mesh mesh_;

    /// <summary>
    /// Corner points of the path, start first and end last, three or four entries. Both vertex
    /// builders read points_[0] and points_[1] unconditionally.
    /// </summary>
    private List<Vector2> points_ = new List<Vector2>();
    /// <summary>
    /// Rebuilt from scratch by each vertex builder; positions and colours stay index-aligned, and
    /// their count is a multiple of four for applyToMesh.
    /// </summary>
    private List<Vector2> vertPositions_ = new List<Vector2>();
    private List<Color32> vertColors_ = new List<Color32>();


    public MapPathSceneObject(MapButton startRef, MapButton endRef
                                ) : base(Scene.SceneType.WORLD_MAP, Scene.ZGroup.DEFAULT, 0) {
      if (EditorUtilWrapper.IN_GAME_MODE) {
        gameObj_ = new GameObject("MapPathSceneObject", typeof(MeshRenderer), typeof(MeshFilter));
        Renderer renderer = gameObj_.GetComponent<Renderer>();
        MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();
        // Reading meshFilter.mesh gives this filter its own mesh instance, which free later
        // destroys.
        mesh_ = meshFilter.mesh;

        renderer.sharedMaterial = VectorArt.WHITE_MATERIAL;

        renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        renderer.receiveShadows = false;

        setGameObjRef(gameObj_);
      }

      currTime_ = 0.0f;
      startRef_ = startRef;
      endRef_ = endRef;

      Vector2 startPoint = startRef_.getPosition();
      Vector2 endPoint = endRef_.getPosition();
      Vector2 dir = endPoint - startPoint;
      Vector2 absDir = Vector2Util.AbsCopy(dir);
      points_.Add(startPoint);

      // A mostly horizontal path gets a horizontal, vertical, horizontal shape with the vertical
      // leg at a random fraction of the x span: start (0,0), end (10,2) and deltaStart 0.5 give
      // (0,0), (5,0), (5,2), (10,2).
      if (absDir.x > absDir.y) {
        float deltaStart = WorldMap.RandGenerator.randFloatBetween(0.4f, 0.6f);
        points_.Add(startPoint + new Vector2(dir.x * deltaStart, 0.0f));
        points_.Add(endPoint + new Vector2(-dir.x * (1.0f - deltaStart), 0.0f));
      }
      else {
        // Otherwise a single corner at the start's x and the end's y gives a vertical leg, then a
        // horizontal one.
        points_.Add(startPoint + new Vector2(0.0f, dir.y));
      }

      points_.Add(endPoint);
      updateData();
    }

    /// <summary>
    /// Makes its own GameObject and mesh but reuses the source's buttons, elapsed time and points,
    /// so the copy keeps the same random bend.
    /// </summary>
    public MapPathSceneObject(MapPathSceneObject o
                                ) : base(Scene.SceneType.WORLD_MAP, Scene.ZGroup.DEFAULT, 0) {
      if (EditorUtilWrapper.IN_GAME_MODE) {
        gameObj_ = new GameObject("MapPathSceneObject", typeof(MeshRenderer), typeof(MeshFilter));
        Renderer renderer = gameObj_.GetComponent<Renderer>();
        MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();
        mesh_ = meshFilter.mesh;

        renderer.sharedMaterial = VectorArt.WHITE_MATERIAL;

        renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        renderer.receiveShadows = false;

        setGameObjRef(gameObj_);
      }

      currTime_ = o.currTime_;
      startRef_ = o.startRef_;
      endRef_ = o.endRef_;

      points_.AddRange(o.points_);
      updateData();
    }

    /// <summary>
    /// Hidden unless the start is playable; half-alpha green when the end is playable and won, dark
    /// grey when the end is not playable. With both ends playable and the end not won, nothing is
    /// built here and render draws the animated path.
    /// </summary>
    public void updateData() {
      vertPositions_.Clear();
      vertColors_.Clear();

      bool isStartPlayable = startRef_.isPlayable();
      bool isEndPlayable = endRef_.isPlayable();

      if (isStartPlayable) {
        gameObj_.SetActive(true);
        if (isEndPlayable) {
          if (endRef_.hasWon()) {
            updateVerticesFullColor(Base.SHIELD_GREEN.CreateColor(0.5f));
          }
        }
        else {
          updateVerticesFullColor(ColorUtil.DARK_GREY);
        }
      }
      else {
        gameObj_.SetActive(false);
      }
    }

    /// <summary>
    /// Only accumulates time; the mesh is rebuilt in render.
    /// </summary>
    public override void update(float elapsedTime) {
      base.update(elapsedTime);
      currTime_ += elapsedTime;
    }

    /// <summary>
    /// In every other state the mesh built by updateData is left as it is.
    /// </summary>
    public override void render(int offsetX, int offsetY) {
      if (startRef_.isPlayable() && endRef_.isPlayable()) {
        if (!endRef_.hasWon()) {
          updateVerticesAnimated();
        }
      }
    }

    /// <summary>
    /// Builds a constant-colour stroke of LINE_WIDTH: one vertex pair at the start, two identical
    /// pairs at each interior point (closing one quad, opening the next) and one pair at the end.
    /// So n points give 4(n-1) vertices; four points give 12 vertices, three quads.
    /// </summary>
    private void updateVerticesFullColor(Color lineColor) {
      vertPositions_.Clear();
      vertColors_.Clear();

      float halfWidth = GameUtil.NavPathSceneObject.LINE_WIDTH * 0.5f;

      Vector2 prev = points_[0];
      Vector2 curr = points_[1];
      Vector2 next;
      Vector2 nextDir = curr - prev;
      nextDir.Normalize();
      Vector2 nextOffset;
      Vector2 currDir;

      // configure first line border
      Vector2 currOffset = Vector2Util.PerpCopy(nextDir);
      currOffset *= halfWidth;
      vertPositions_.Add(prev - currOffset);
      vertPositions_.Add(prev + currOffset);
      vertColors_.Add(lineColor);
      vertColors_.Add(lineColor);

      currDir = nextDir;

      // Both pairs at an interior point use the mitred offset from GetBorderOffset, so
      // neighbouring quads share their edge and the stroke keeps its width through the turn.
      for (int i = 2, length = points_.Count; i < length; ++i) {
        // parse next point info
        next = points_[i];
        nextDir = next - curr;
        float currDirMag = nextDir.magnitude;
        nextDir.Normalize();

        // generate line offset
        nextOffset = GetBorderOffset(currDir, nextDir, halfWidth);

        // configure curr - end of prev line
        vertPositions_.Add(curr - nextOffset);
        vertPositions_.Add(curr + nextOffset);
        vertColors_.Add(lineColor);
        vertColors_.Add(lineColor);

        // configure curr - start of curr line
        vertPositions_.Add(curr - nextOffset);
        vertPositions_.Add(curr + nextOffset);
        vertColors_.Add(lineColor);
        vertColors_.Add(lineColor);

        // point updates
        currOffset = nextOffset;
        prev = curr;
        curr = next;
        currDir = nextDir;
      }

      // The end is cut square to the last segment, using its plain perpendicular instead of a
      // mitre.
      currDir = curr - prev;
      currDir.Normalize();
      nextOffset = Vector2Util.PerpCopy(currDir);
      nextOffset *= halfWidth;

      vertPositions_.Add(curr - nextOffset);
      vertPositions_.Add(curr + nextOffset);
      vertColors_.Add(lineColor);
      vertColors_.Add(lineColor);

      applyToMesh();
    }

    /// <summary>
    /// Builds the same stroke but splits segments at dash boundaries spaced PULSE_LENGTH apart
    /// along the whole path. Each boundary adds a bright pair and a faint pair at one spot, so the
    /// colour ramps faint to bright along each dash; as currTime_ grows the first boundary moves
    /// away from the start, so dashes travel toward the end.
    /// </summary>
    private void updateVerticesAnimated() {
      vertPositions_.Clear();
      vertColors_.Clear();

      // timeLeft is the phase within one pulse, in [0, 1); nextDashLength is the distance from the
      // start to the first boundary, e.g. a quarter of PULSE_LENGTH at a quarter phase.
      float timeLeft = currTime_ % GameUtil.NavPathSceneObject.PULSE_DURATION / GameUtil.NavPathSceneObject.PULSE_DURATION;
      float nextDashLength = GameUtil.NavPathSceneObject.PULSE_LENGTH * timeLeft % GameUtil.NavPathSceneObject.PULSE_LENGTH;

      Color brightColor = Base.SHIELD_GREEN;
      Color faintColor = Base.SHIELD_GREEN;
      brightColor.a = 0.5f;
      faintColor.a = 0.0167f;

      float halfWidth = GameUtil.NavPathSceneObject.LINE_WIDTH * 0.5f;

      Vector2 prev = points_[0];
      Vector2 curr = points_[1];
      Vector2 next;
      Vector2 dir = curr - prev;
      float currDirMag = dir.magnitude;
      dir.Normalize();
      Vector2 currOffset;
      Vector2 nextOffset;
      Vector2 lerpPoint;
      Vector2 pulsePoint;
      Vector2 nextDir;

      currOffset = Vector2Util.PerpCopy(dir);
      currOffset *= halfWidth;
      vertPositions_.Add(prev - currOffset);
      vertPositions_.Add(prev + currOffset);

      // The start colour reflects how much of the current dash lies behind it: with the boundary a
      // quarter of PULSE_LENGTH away, it is three quarters of the way from faint to bright.
      Color currColor = Util.ColorUtil.LerpColor(faintColor, brightColor, 1.0f - nextDashLength / GameUtil.NavPathSceneObject.PULSE_LENGTH);
      vertColors_.Add(currColor);
      vertColors_.Add(currColor);

      nextDir = dir;

      float prevDirMag;

      for (int i = 2, length = points_.Count; i < length; ++i) {
        next = points_[i];
        dir = next - curr;
        prevDirMag = dir.magnitude;
        dir.Normalize();

        nextOffset = GetBorderOffset(nextDir, dir, halfWidth);

        lerpPoint = prev;
        float totalDirMag = currDirMag;

        // update the active line
        for (; currDirMag > nextDashLength; nextDashLength = GameUtil.NavPathSceneObject.PULSE_LENGTH) {
          currDirMag -= nextDashLength;
          lerpPoint += nextDir * nextDashLength;

          // The offset is blended between the two joint offsets by the fraction of the segment
          // still remaining, so dash edges line up with the mitred edges at both ends.
          pulsePoint = Vector2Util.Lerp(nextOffset, currOffset, currDirMag / totalDirMag);

          vertPositions_.Add(lerpPoint - pulsePoint);
          vertPositions_.Add(lerpPoint + pulsePoint);
          vertColors_.Add(brightColor);
          vertColors_.Add(brightColor);

          vertPositions_.Add(lerpPoint - pulsePoint);
          vertPositions_.Add(lerpPoint + pulsePoint);
          vertColors_.Add(faintColor);
          vertColors_.Add(faintColor);
        }

        // Carries the unused part of the dash into the next segment, so spacing stays continuous
        // across corners.
        nextDashLength -= currDirMag;

        currColor = Util.ColorUtil.LerpColor(faintColor, brightColor, 1.0f - nextDashLength / GameUtil.NavPathSceneObject.PULSE_LENGTH);
        lerpPoint += nextDir * currDirMag;

        // Closes the last quad of this segment at the joint; the next pair, at the same place and
        // colour, opens the following segment without a visible seam.
        vertPositions_.Add(lerpPoint - nextOffset);
        vertPositions_.Add(lerpPoint + nextOffset);
        vertColors_.Add(currColor);
        vertColors_.Add(currColor);

        vertPositions_.Add(curr - nextOffset);
        vertPositions_.Add(curr + nextOffset);
        vertColors_.Add(currColor);
        vertColors_.Add(currColor);

        // value update
        currOffset = nextOffset;
        prev = curr;
        curr = next;
        currDirMag = prevDirMag;
        nextDir = dir;
      }

      // handle end of the path
      nextDir = curr - prev;
      currDirMag = nextDir.magnitude;
      nextDir.Normalize();

      nextOffset = Vector2Util.PerpCopy(nextDir);
      nextOffset *= halfWidth;

      float totalMag = currDirMag;
      lerpPoint = prev;

      // The last segment is dashed the same way, blending from the last joint offset to the square
      // end offset.
      for (; currDirMag > nextDashLength; nextDashLength = GameUtil.NavPathSceneObject.PULSE_LENGTH) {
        currDirMag -= nextDashLength;
        lerpPoint += nextDir * nextDashLength;

        pulsePoint = Vector2Util.Lerp(nextOffset, currOffset, currDirMag / totalMag);

        vertPositions_.Add(lerpPoint - pulsePoint);
        vertPositions_.Add(lerpPoint + pulsePoint);
        vertColors_.Add(brightColor);
        vertColors_.Add(brightColor);

        vertPositions_.Add(lerpPoint - pulsePoint);
        vertPositions_.Add(lerpPoint + pulsePoint);
        vertColors_.Add(faintColor);
        vertColors_.Add(faintColor);
      }
      vertPositions_.Add(curr - nextOffset);
      vertPositions_.Add(curr + nextOffset);
      // The end colour uses the distance still left to the next boundary beyond the end,
      // continuing the gradient of the last dash.
      vertColors_.Add(Util.ColorUtil.LerpColor(faintColor, brightColor, 1.0f - (nextDashLength - currDirMag) / GameUtil.NavPathSceneObject.PULSE_LENGTH));
      vertColors_.Add(vertColors_.Last());

      applyToMesh();
    }

    /// <summary>
    /// Returns the joint offset for two unit directions: perpendicular to their bisector,
    /// lengthened by 1/|dot| so both strokes keep halfWidth. Turning from (1,0) to (0,1) gives
    /// bisector (0.707, 0.707), dot 0.707 and an offset of about 1.414 × halfWidth.
    /// </summary>
    private static Vector2 GetBorderOffset(Vector2 prevDir, Vector2 nextDir, float halfWidth) {

      Vector2 dir = nextDir + prevDir;
      dir.Normalize();
      Vector2 outOffset = Vector2Util.PerpCopy(dir);
      float halfStrokeProj = Vector2Util.Dot(nextDir, dir);

      if (halfStrokeProj > 0.0f) {
        outOffset *= halfWidth / halfStrokeProj;
      }
      else if (halfStrokeProj < 0.0f) {
        outOffset *= halfWidth / -halfStrokeProj;
      }
      else {
        // Zero happens when the directions cancel and the bisector comes out zero; then the
        // perpendicular of nextDir is used at plain half width.
        if (outOffset == Vector2Util.ZERO) {
          outOffset = Vector2Util.PerpCopy(nextDir);
          outOffset.Normalize();
        }
        outOffset *= halfWidth;
      }
      return outOffset;
    }

    /// <summary>
    /// Each run of four vertices (start minus, start plus, end minus, end plus) becomes two
    /// triangles; the first quad gets 2,3,1 and 2,0,1. The 2D positions also serve as UVs.
    /// </summary>
    private void applyToMesh() {
      int vertCount = vertPositions_.Count;
      Vector2[] uvs = vertPositions_.ToArray();
      Vector3[] vertices = PolygonUtil.To3D(uvs);
      Color32[] colors = vertColors_.ToArray();

      int[] triIndices = new int[(vertCount / 4) * 6];

      int index = -1;
      for (int i = 0; i < vertCount; i += 4) {
        triIndices[++index] = i + 2;
        triIndices[++index] = i + 3;
        triIndices[++index] = i + 1;
        triIndices[++index] = i + 2;
        triIndices[++index] = i;
        triIndices[++index] = i + 1;
      }

      // Clearing first drops the old triangles, so a shorter vertex array cannot be left with
      // indices past its end.
      mesh_.Clear();
      mesh_.vertices = vertices;
      mesh_.triangles = triIndices;
      mesh_.uv = uvs;
      mesh_.colors32 = colors;
    }

    public override System.Object Clone() {
      MapPathSceneObject mapPath = new MapPathSceneObject(this);
      return mapPath;
    }

    /// <summary>
    /// In game mode destroys every mesh held by MeshFilters under the GameObject, including the
    /// constructor's mesh instance, then the GameObject itself.
    /// </summary>
    public override void free() {
      if (EditorUtilWrapper.IN_GAME_MODE) { 
        MeshFilter[] meshFilters = gameObj_.GetComponentsInChildren<MeshFilter>(true);
        foreach (var meshFilter in meshFilters) {
          if (meshFilter != null && meshFilter.sharedMesh != null) {
            UnityEngine.Object.Destroy(meshFilter.sharedMesh);
          }
        }
        UnityEngine.Object.Destroy(gameObj_);
      }
      base.free();
    }
  }
}
